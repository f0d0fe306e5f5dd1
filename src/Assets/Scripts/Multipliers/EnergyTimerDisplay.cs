/*
 * Shows the countdown to the next energy charge, refreshed once a second on unscaled time. It
 * hides its renderers while energy is full and opens a help popup when pressed.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class EnergyTimerDisplay : MonoBehaviour
{
    public TextMeshPro timerText;

    bool visible = true;
    Renderer[] renderers;

    void Awake()
    {
        renderers = GetComponentsInChildren<Renderer>();
    }

    void OnEnable()
    {
        // Prevents a second timer loop if an earlier one is still running when the component is
        // re-enabled.
        StopAllCoroutines();
        StartCoroutine(TimerUpdate());
    }

    IEnumerator TimerUpdate()
    {
        //update the timer
        while (true)
        {
            //update visibility
            if (visible && EnergyManager.IsEnergyFull())
            {
                // Switches the renderers instead of the GameObject, so this coroutine keeps
                // running and can show the timer again once energy drops.
                SetVisible(false);
            }
            else if (!visible && !EnergyManager.IsEnergyFull())
            {
                SetVisible(true);
            }

            // don't show the timer when at max free energy
            timerText.text = EnergyManager.IsEnergyFull() ? "" : LocalisationManager.GetTimerString(EnergyManager.GetTimeUntilNextEnergyWrapped(), 2, 2, true);

            float delay = 1f;
            while (delay > 0)
            {
                delay -= Time.unscaledDeltaTime;
                yield return null;
            }
        }
    }

    void SetVisible(bool newVisibility)
    {
        if (EnergyManager.EnergyMode == EnergyMode.NoEnergy)
        {
            // No-energy mode keeps the timer hidden whatever state is requested.
            newVisibility = false;
        }

        visible = newVisibility;

        for (int i = 0; i < renderers.Length; i++)
        {
            renderers[i].enabled = visible;
        }
    }

    public void OnPressed()
    {
        if (EnergyManager.EnergyMode == EnergyMode.NoEnergy)
        {
            return;
        }

        // Fills the message with the recharge minutes and the free-energy cap.
        string helpMessage = LocalisationManager.GetLocalisedString("ID_ENERGY_HELP", EnergyManager.energyRechargeMinutes.ToString(), EnergyManager.MaxFreeEnergy.ToString());
        GenericPopup.GetInstance(UIMenuManager.StackOptions.Push).ShowPopupAndTranslate(helpMessage, "", null, "", null, true);
    }
}
