/*
 * Forwards pause requests to TimeController's static methods. When pauseWhenEnabled is set, it
 * requests a pause on enable and releases it on disable.
 */
using UnityEngine;

public class TimeControllerHelper : MonoBehaviour
{
    public bool pauseWhenEnabled;
    public bool pauseSoundAsWell;

    public void Pause(bool pause, bool pauseSound)
    {
        TimeController.PauseStatic(pause, pauseSound);
    }

    public void Pause()
    {
        TimeController.PauseStatic(this.pauseSoundAsWell);
    }

    public void Pause(bool pauseSound)
    {
        TimeController.PauseStatic(pauseSound);
    }

    public void Unpause()
    {
        TimeController.UnpauseStatic(this.pauseSoundAsWell);
    }

    public void OnEnable()
    {
        if (this.pauseWhenEnabled)
        {
            // pauseWhenEnabled is true inside this branch, so this call requests a pause.
            Pause(this.pauseWhenEnabled, this.pauseSoundAsWell);
        }
    }

    public void OnDisable()
    {
        if (this.pauseWhenEnabled)
        {
            Pause(false, this.pauseSoundAsWell);
        }
    }
}
