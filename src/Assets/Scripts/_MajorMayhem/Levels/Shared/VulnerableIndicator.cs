/*
 * Publishes its GameObject through a static field, then starts hidden.
 */
using UnityEngine;

public class VulnerableIndicator : MonoBehaviour
{
    public static GameObject instance = null;

    private void Awake()
    {
        instance = gameObject;
        gameObject.SetActive(false);
    }
}
