/*
 * Stores its GameObject in a static field, then hides it at startup.
 */
using UnityEngine;

public class SafeIndicator : MonoBehaviour
{
    public static GameObject instance = null;

    private void Awake()
    {
        instance = gameObject;
        gameObject.SetActive(false);
    }
}
