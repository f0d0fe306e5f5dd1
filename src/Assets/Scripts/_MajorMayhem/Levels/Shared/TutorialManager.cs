/*
 * Holds static tutorial state, records tutorial flags as unlocks, and decides from mission index,
 * hero state and death count whether enemy fire may hit or kill the hero. The static constructor
 * hooks level start so the section flag clears at every level start. DangerShotLaunched sets the
 * cooldown that ShouldShootDangerBullet checks, and unarmoured heroes are passed on to
 * ShouldHeroBeKilled.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

public class TutorialManager
{
    /// <summary>
    /// Mission-index thresholds: below 5 the hero cannot be killed, and the limit rises by 3 or 5
    /// once one or two level deaths have been counted.
    /// </summary>
    private static int invincibleMissionCount = 5;
    private static int maxOneDeathMissionCountModifier = 3;
    private static int maxTwoDeathMissionCountModifier = 5;
    private static int runNGunKillableMissionCountModifier = 3;
    private static int harmableMissionCount = 0;
    private static int runNGunHarmableMissionCountModifier = 4;
    private static StatCounter levelHeroDeaths = StatCounter.GetStatCounter(StatID.LevelHeroDeaths);
    private static Scene tutorialScene = Scene.Beach01;
    public static bool testTutorials = false;
    private static float runNGunDangerShotInterval = 0.7f;
    private static float nextRunNGunDangerShotTime = 0.0f;

    public static bool TutorialSectionActive { get; set; }

    public static bool TutorialLevelActive
    {
        get
        {
            if (!TutorialSectionActive)
                return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == tutorialScene.ToString();
            return true;
        }
    }

    static TutorialManager()
    {
        LevelController.onLevelStart += new System.Action(ResetTutorialSection);
    }

    public static void MarkTutorialStart(string tutorialFlag)
    {
    }

    public static void MarkTutorialStep(string tutorialFlag, int stepIndex)
    {
    }

    public static void MarkTutorialComplete(string tutorialFlag)
    {
        UnlockablesManager.Unlock(tutorialFlag);
    }

    public static void MarkTutorialSkip(string tutorialFlag)
    {
        UnlockablesManager.Unlock(tutorialFlag);
    }

    private static void ResetTutorialSection()
    {
        TutorialSectionActive = false;
    }

    public static void DangerShotLaunched(float time)
    {
        // Example: a random 1.0 from [0.7, 1.4) with a scalar of 0.5 schedules the next shot 0.5
        // seconds after Time.time.
        nextRunNGunDangerShotTime = Random.Range(runNGunDangerShotInterval, runNGunDangerShotInterval * 2f);
        nextRunNGunDangerShotTime *= GameModeController.GetSelectedGameModeDefinition().runNGunDangerShotTimeScalar;
        nextRunNGunDangerShotTime += Time.time;
    }

    public static bool ShouldShootDangerBullet(Hero hero)
    {
        if (LevelController.CurrentLevel == null)
            return true;
        if (hero == null)
            return true;
        if (LevelController.CurrentLevel.IsComplete)
            return true;
        int a = LevelController.CurrentLevel.LevelIndex;
        // A run-and-gun hero who can jump or roll waits out the cooldown and counts as four
        // missions earlier, so level index 2 becomes -2 and gets no shot.
        if (hero.GamePlayState == HeroGamePlayState.RunNGun && (hero.CanJump || hero.CanRoll))
        {
            if (Time.time < nextRunNGunDangerShotTime)
                return false;
            a -= runNGunHarmableMissionCountModifier;
        }
        if (a < harmableMissionCount)
            return false;
        if (!hero.ArmourController.HasArmour)
            return ShouldHeroBeKilled(hero);
        return true;
    }

    private static bool ShouldHeroBeKilled(Hero hero)
    {
        int a = levelHeroDeaths.IntValue;
        int b = LevelController.CurrentLevel.LevelIndex;
        if (hero.GamePlayState == HeroGamePlayState.RunNGun && (hero.CanJump || hero.CanRoll))
            b -= runNGunKillableMissionCountModifier;
        // Example: at index 7 with no deaths the kill is allowed, but one death makes 5+3=8 exceed
        // 7 and spares the hero. Two deaths protect up to index 9.
        if (invincibleMissionCount > b)
            return false;
        if (a >= 1 && invincibleMissionCount + maxOneDeathMissionCountModifier > b)
            return false;
        if (a >= 2 && invincibleMissionCount + maxTwoDeathMissionCountModifier > b)
            return false;
        return true;
    }

    public static void SkipTutorials()
    {
        if (testTutorials)
            return;
        Constants.TutorialFlags tutorialFlags = new Constants.TutorialFlags();
        // GetValue ignores the instance for static fields, and each public static field's string
        // form is unlocked as a flag.
        FieldInfo[] fields = tutorialFlags.GetType().GetFields(BindingFlags.Static | BindingFlags.Public);
        for (int index = 0; index < fields.Length; ++index)
            UnlockablesManager.Unlock(fields[index].GetValue(tutorialFlags).ToString());
    }
}
