/*
 * Shows the energy stat with the free-energy cap appended, and refreshes it whenever the energy
 * manager reports a change.
 */
using UnityEngine;

public class EnergyCounterDisplay : StatDisplay
{
    bool registered;
    public override void Initialise()
    {
        // Initialise runs on every text update, so the flag stops the static event from gaining
        // duplicate handlers. OnDestroy removes the handler so the event no longer calls a
        // destroyed display.
        if(!registered) {
            registered = true;
            EnergyManager.onEnergyManagerUpdated += Refresh;
        }
        additionalText = "[INSERT]" + "<sub>" + "/" + EnergyManager.MaxFreeEnergy + "</sub>";
        base.Initialise();
    }

    void OnDestroy()
    {
        if(registered) {
            registered = false;
            EnergyManager.onEnergyManagerUpdated -= Refresh;
        }        
    }

    public override void UpdateText(float newValue, float previousValue, float targetValue)
    {
        Initialise();       
        base.UpdateText(newValue, previousValue, targetValue);
    }

    void Refresh() {
        StatCounter stats = StatCounter.GetStatCounter(displayStat);
        UpdateText(StatCounter.GetStatCounter(displayStat), stats.FloatValue, stats.FloatValue);
    }
}
