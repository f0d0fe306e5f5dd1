/*
 * Debug panel of UI hooks. Awake destroys the object unless DebugMajorMayhem.IsDebugBuild is set,
 * so these handlers exist only in debug builds. Each public method forwards to a manager: forcing
 * objectives, skipping a level, resetting the game, toggling cinematic mode, starting the new-user
 * flow, unlocking levels, granting a case, exercising ads and scheduling a test notification. The
 * rewarded-video test reports reward, cancel or error through a popup.
 */
using System.Collections.Generic;
using UnityEngine;

public class SkipLevel : MonoBehaviour
{
    private void Awake()
    {
        if (DebugMajorMayhem.IsDebugBuild)
            return;
        Destroy(gameObject);
    }

    public void CompleteObjective()
    {
        MissionObjectivesManager.ForceCompleteObjective();
    }

    public void Skip()
    {
        // Pops the transition menu before asking for the skip.
        UIMenuManager.GetInstance().PopTransitionMenu();
        DebugMajorMayhem.SkipLevel();
    }

    public void ResetGame()
    {
        DebugMajorMayhem.ResetGame();
    }

    public void ToggleCinematicMode()
    {
        DebugMajorMayhem.ToggleCinematicMode();
    }

    public void StartNewUserFlow()
    {
        DebugMajorMayhem.StartNewUserFlow();
    }

    public void UnlockAllLevels()
    {
        List<LevelDefinition> levelDefinitions = LevelController.LevelDefinitions;
        // Unlocks each level's unlockId, then survival mode.
        for (int index = 0; index < levelDefinitions.Count; ++index)
            UnlockablesManager.Unlock(levelDefinitions[index].unlockId);
        UnlockablesManager.Unlock("UNLOCK_SURVIVAL_MODE");
    }

    public void EarnCase()
    {
        RewardCaseManager.CaseEarned();
    }

    public void TestInterstital()
    {
        // Turns the interstitial check off only for this request; the ValueCheck variant leaves it
        // as it is.
        AdManager.SetInterstialCheck(false);
        AdManager.RequestInterstitial("testing");
        AdManager.SetInterstialCheck(true);
    }

    public void TestInterstitalWithValueCheck()
    {
        AdManager.RequestInterstitial("testing");
    }

    public void EnableDefaultAdProvider()
    {
        AdManager.EnableDefaultAdProvider();
    }

    public void DisableDefaultAdProvider()
    {
        AdManager.DisableDefaultAdProvider();
    }

    public void TestRewardedVideo()
    {
        AdManager.ShowRewardedVideo("testRewarded", RewardAction, CancelAction, ErrorAction);
    }

    private static void RewardAction()
    {
        GenericPopup.GetInstance(UIMenuManager.StackOptions.Pop).Show("Reward Granted!", "", null, "OK", null, false, "");
    }

    private static void CancelAction()
    {
        GenericPopup.GetInstance(UIMenuManager.StackOptions.Pop).Show("Rewarded Video Canceled!", "", null, "OK", null, false, "");
    }

    private static void ErrorAction()
    {
        GenericPopup.GetInstance(UIMenuManager.StackOptions.Pop).Show("Rewarded Video Has an error!", "", null, "OK", null, false, "");
    }

    public void TestNotificiation()
    {
        // Schedules a local notification five seconds from now.
        UIPushNotificationsToggle.ScheduleLocalNotification("testing", System.DateTime.Now.AddSeconds(5d), 1);
    }
}
