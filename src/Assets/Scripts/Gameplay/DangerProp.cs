/*
 * While dangerIndicatorActive is set, shows the danger indicator every frame at indicatorLocator,
 * or at this object if none is set. It does so only while no parent Health was found or that
 * Health is alive.
 */
using UnityEngine;

public class DangerProp : MonoBehaviour
{
    public bool dangerIndicatorActive;
    public Transform indicatorLocator;
    public Health health;

    void Awake()
    {
        // Overwrites any Health assigned in the inspector.
        health = gameObject.GetComponentInParents<Health>(true);
    }

    void LateUpdate()
    {
        if (dangerIndicatorActive)
        {
            if (health == null || health.IsAlive)
            {
                DangerIndicator.Show(indicatorLocator != null ? indicatorLocator.position : transform.position);
            }
        }
    }
}
