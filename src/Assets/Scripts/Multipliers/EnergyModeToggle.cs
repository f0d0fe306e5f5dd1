/*
 * Keeps the object active only while the energy mode matches the required one. It listens from
 * Awake to OnDestroy, so it can reactivate itself while inactive.
 */
using UnityEngine;

public class EnergyModeToggle : MonoBehaviour
{
    public EnergyMode requiredMode;

    int defaultLayer;

    void Awake()
    {
        defaultLayer = gameObject.layer;

        EnergyManager.onEnergyModeChanged += SetActive;
    }

    void OnDestroy()
    {
        EnergyManager.onEnergyModeChanged -= SetActive;
    }

    void OnEnable()
    {
        SetActive();
    }

    void SetActive()
    {
        if (EnergyManager.EnergyMode == requiredMode)
        {
            gameObject.SetActive(true);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
