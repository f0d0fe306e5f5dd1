/*
 * Tracks whether rewards are doubled, which holds while the REWARD_DOUBLER unlockable is unlocked
 * or a one-time activation is on. The one-time calls fire the static events only when that
 * combined state actually changes.
 */
using UnityEngine;

public class RewardDoublerManager : MonoBehaviour 
{

    public static System.Action onRewardDoublerEnabled;
    public static System.Action onRewardDoublerDisabled;
    private static bool oneTimeActivationEnabled = false;

    private static string unlockId = "REWARD_DOUBLER";
    public static bool IsUnlocked
    {
        get
        {
            return UnlockablesManager.IsUnlocked(unlockId);
        }
    }

    public static void Unlock()
    {
        UnlockablesManager.Unlock(unlockId);
    }

    public static void Lock()
    {
        UnlockablesManager.Lock(unlockId, false);
    }

    public static bool RewardDoublerEnabled
    {
        get
        {
            return IsUnlocked || oneTimeActivationEnabled;
        }
    }

    public static void ActivateOneTimeRewardDoubler()
    {
        bool wasEnabled = RewardDoublerEnabled;
        oneTimeActivationEnabled = true;
        // Activating while the permanent unlock is already set changes nothing visible, so no
        // event fires.
        if (!wasEnabled && onRewardDoublerEnabled != null)
        {
            onRewardDoublerEnabled();
        }
    }

    public static void SuspendOneTimeRewardDoubler()
    {
        bool wasEnabled = RewardDoublerEnabled;
        oneTimeActivationEnabled = false;
        // Both checks are needed: if the permanent unlock is still set, clearing the one-time flag
        // leaves the doubler enabled and no disabled event fires.
        if (wasEnabled && !RewardDoublerEnabled && onRewardDoublerDisabled != null)
        {
            onRewardDoublerDisabled();
        }
    }
}
