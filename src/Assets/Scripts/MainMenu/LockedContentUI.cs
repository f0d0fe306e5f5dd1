/*
 * Shows either a locked or an unlocked object, depending on whether the unlock id is already set
 * or the player has earned enough medals. The check runs again whenever the component is enabled
 * and after every save load.
 */
using UnityEngine;

public class LockedContentUI : MonoBehaviour
{
    public GameObject locked;
    public GameObject unlocked;

    public string unlockId;
    public int requiredStars;

    public string lockedPopupHeadingId;
    public string lockedPopupMessageId;

    public void OnLockedClick()
    {
        // Debug shortcut: holding left shift in a debug build unlocks at once and refreshes the
        // display.
        if (DebugMajorMayhem.IsDebugBuild && Input.GetKey(KeyCode.LeftShift))
        {
            UnlockablesManager.Unlock(unlockId);
            CheckUnlock();
        }
        else
        {
            // Show unlock requirements
            string translatedMessage = LocalisationManager.GetLocalisedString(lockedPopupMessageId, requiredStars.ToString());
            GenericPopup.GetInstance().ShowLocalisedWithNoOptions(translatedMessage, true, lockedPopupHeadingId);
        }
    }

    void CheckUnlock()
    {
        bool isUnlocked = UnlockablesManager.IsUnlocked(unlockId);

        // Check achievements
        if (!isUnlocked)
        {
            int achievements = LevelController.GetMedalEarnedCount();
            // Reaching the medal requirement records the unlock, so later checks pass on the
            // unlock id alone.
            if (achievements >= requiredStars)
            {
                isUnlocked = true;
                UnlockablesManager.Unlock(unlockId);
            }
        }

        SetActiveObjects(isUnlocked);
    }

    void OnEnable()
    {
        // The subscription lasts only while enabled and is removed in OnDisable, so a later load
        // refreshes only active instances.
        LoadSaveManager.onPostLoad += CheckUnlock;
        CheckUnlock();
    }

    void OnDisable()
    {
        LoadSaveManager.onPostLoad -= CheckUnlock;
    }

    void SetActiveObjects(bool isUnlocked)
    {
        unlocked.SetActive(isUnlocked);
        locked.SetActive(!isUnlocked);
    }
}
