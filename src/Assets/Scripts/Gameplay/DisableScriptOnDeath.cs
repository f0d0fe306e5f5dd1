/*
 * Disables every listed script when the Health dies; nothing here enables them again.
 */
using UnityEngine;

public class DisableScriptOnDeath : MonoBehaviour
{
    public Health health;
    public MonoBehaviour[] disableScripts;

    void Start()
    {
        health.onDeath += OnDeath;
    }

    void OnDeath()
    {
        for (int i = 0; i < disableScripts.Length; i++)
        {
            disableScripts[i].enabled = false;
        }
    }
}
