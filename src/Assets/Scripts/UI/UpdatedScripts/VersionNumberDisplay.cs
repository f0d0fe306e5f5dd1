/*
 * Writes a fixed version label into the text field when the object wakes.
 */
using TMPro;
using UnityEngine;

public class VersionNumberDisplay : MonoBehaviour
{
    public TextMeshPro versionText;

    private void Awake()
    {
        versionText.text = "v1.0.0";
    }
}
