/*
 * Turns the start and completion of a level into named objective events, reading the equipped
 * weapon, the current level and per-level stat counters. It subscribes to the level controller's
 * static events in Awake and removes those subscriptions in OnDestroy, so only live instances
 * receive the events.
 */
using UnityEngine;

public class LevelObjectivesHelper : MonoBehaviour
{
    private void Awake()
    {
        LevelController.onLevelComplete += OnMissionComplete;
        LevelController.onLevelStart += OnMissionStart;
    }

    private void OnDestroy()
    {
        LevelController.onLevelComplete -= OnMissionComplete;
        LevelController.onLevelStart -= OnMissionStart;
    }

    private void OnMissionStart()
    {
        // Passes the weapon's item level as the event value rather than 1.
        Objective.TriggerObjectiveEvent("UseWeaponLevel", LoadoutManager.EquippedWeapon.ItemLevel);

        if (LoadoutManager.EquippedWeapon.IsMaxLevel)
        {
            Objective.TriggerObjectiveEvent("UseWeaponLevelMax", 1f);
        }

        if (LevelController.CurrentLevel != null && LevelController.CurrentLevel.levelType == LevelType.Mission)
        {
            Objective.TriggerObjectiveEvent("MissionStart", 1f);
        }

        // Mission scenes whose index is at or past Rocketbase08 also count toward Astronaut.
        if (LevelController.CurrentLevel != null && LevelController.CurrentLevel.levelType == LevelType.Mission && LevelController.CurrentLevel.sceneIndex >= SceneHelper.Index(Scene.Rocketbase08))
        {
            Objective.TriggerObjectiveEvent("Astronaut", 1f);
        }
    }

    private void OnMissionComplete()
    {
        // Each "all of" check needs a nonzero total first, so a level with no henchmen, hats or
        // hostages does not trigger it.
        if (StatCounter.GetStatCounter(StatID.LevelHenchman).IntValue > 0 && StatCounter.GetStatCounter(StatID.LevelHenchmanKills).IntValue >= StatCounter.GetStatCounter(StatID.LevelHenchman).IntValue)
        {
            Objective.TriggerObjectiveEvent("KilledAllHenchmen", 1f);
        }

        if (StatCounter.GetStatCounter(StatID.LevelHats).IntValue > 0 && StatCounter.GetStatCounter(StatID.LevelHatsHit).IntValue >= StatCounter.GetStatCounter(StatID.LevelHats).IntValue)
        {
            Objective.TriggerObjectiveEvent("RemovedAllHats", 1f);
        }

        if (StatCounter.GetStatCounter(StatID.LevelHostages).IntValue > 0 && StatCounter.GetStatCounter(StatID.LevelRescuedHostages).IntValue >= StatCounter.GetStatCounter(StatID.LevelHostages).IntValue)
        {
            Objective.TriggerObjectiveEvent("RescueAllHostages", 1f);
        }

        // Compared against the same hostage total as the rescue check, so rescued and killed
        // hostages are counted separately.
        if (StatCounter.GetStatCounter(StatID.LevelHostages).IntValue > 0 && StatCounter.GetStatCounter(StatID.LevelHostageKills).IntValue >= StatCounter.GetStatCounter(StatID.LevelHostages).IntValue)
        {
            Objective.TriggerObjectiveEvent("KilledAllHostages", 1f);
        }

        // Zero hero damage over the whole level counts as finishing unharmed.
        if (StatCounter.GetStatCounter(StatID.LevelHeroDamage).IntValue == 0)
        {
            Objective.TriggerObjectiveEvent("FinishedUnharmed", 1f);
        }

        // This check has no nonzero guard: with no bonus henchmen, 0 >= 0 holds and the event
        // fires.
        if (StatCounter.GetStatCounter(StatID.LevelBonusHenchmenKilled).IntValue >= StatCounter.GetStatCounter(StatID.LevelBonusHenchmen).IntValue)
        {
            Objective.TriggerObjectiveEvent("KillAllBonusHenchmen", 1f);
        }

        if (LevelController.CurrentLevel != null && LevelController.CurrentLevel.levelType == LevelType.Mission)
        {
            Objective.TriggerObjectiveEvent("MissionComplete", 1f);
        }

        if (LevelController.CurrentLevel != null && LevelController.CurrentLevel.levelType == LevelType.Briefing)
        {
            Objective.TriggerObjectiveEvent("BriefingComplete", 1f);
        }

        // Matches on scene index alone, whatever the level type.
        if (LevelController.CurrentLevel != null && LevelController.CurrentLevel.sceneIndex == SceneHelper.Index(Scene.MoonBriefing01))
        {
            Objective.TriggerObjectiveEvent("CrashVehicle", 1f);
        }
    }
}
