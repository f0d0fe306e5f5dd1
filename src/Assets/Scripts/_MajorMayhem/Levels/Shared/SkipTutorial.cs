/*
 * Debug-only control for skipping the tutorial. In non-debug builds it destroys its own object. In
 * debug builds it hides itself at the start of any non-tutorial level. Skip and SkipStatic mark
 * the opening levels as played and move on to Ocean01.
 */
using UnityEngine;

public class SkipTutorial : MonoBehaviour
{
    private void Awake()
    {
        if (!DebugMajorMayhem.IsDebugBuild)
        {
            Destroy(gameObject);
        }
        else
        {
            // OnDestroy can remove this handler because delegates compare equal by target and
            // method, even though a new one is built there.
            LevelController.onLevelStart += new System.Action(OnStartLevel);
        }
    }

    private void OnDestroy()
    {
        LevelController.onLevelStart -= new System.Action(OnStartLevel);
    }

    private void OnStartLevel()
    {
        if (!DebugMajorMayhem.IsDebugBuild || !(LevelController.CurrentLevel != null) || LevelController.CurrentLevel.levelType == LevelType.Tutorial)
        {
            return;
        }
        gameObject.SetActive(false);
    }

    public void Skip()
    {
        if (DebugSoakTest.IsEnabled)
        {
            return;
        }
        SkipStatic();
        UIFlowController.ShowMainMenu();
    }

    /// <summary>
    /// Outside the editor, saving is enabled first. Beach01 and OceanBriefing01 end up unlocked and
    /// complete, Ocean01 only unlocked, and Ocean01 is selected unless setLevel is false.
    /// </summary>
    public static void SkipStatic(bool setLevel = true)
    {
        if (!Application.isEditor)
            LoadSaveManager.EnableAllLoadAndSave();
        UnlockablesManager.Unlock("TUTORIAL_LEVEL");
        LevelDefinition levelDefinition1 = LevelController.GetLevelDefinition(SceneHelper.Name(Scene.Beach01));
        levelDefinition1.Unlock();
        levelDefinition1.MarkAsComplete();
        LevelDefinition levelDefinition2 = LevelController.GetLevelDefinition(SceneHelper.Name(Scene.OceanBriefing01));
        levelDefinition2.Unlock();
        levelDefinition2.MarkAsComplete();
        LevelDefinition levelDefinition3 = LevelController.GetLevelDefinition(SceneHelper.Name(Scene.Ocean01));
        levelDefinition3.Unlock();
        if (!setLevel)
            return;
        LevelController.SetSelectedLevel(levelDefinition3);
    }
}
