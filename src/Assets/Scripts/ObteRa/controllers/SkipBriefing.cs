/*
 * Shows a skip control at each level start when allowed; skipping selects the next level and opens
 * the armoury.
 */
using UnityEngine;

public class SkipBriefing : MonoBehaviour
{
    void Awake()
    {
        LevelController.onLevelStart += OnStartLevel;
    }

    void OnDestroy()
    {
        LevelController.onLevelStart -= OnStartLevel;
    }

    void OnStartLevel()
    {
        bool levelHasSkip = LevelController.CurrentLevel.levelType == LevelType.Normal || LevelController.CurrentLevel.levelType == LevelType.FinalCutScene;
        // The handler stays subscribed while this object is hidden, so a later level start can
        // show it again.
        gameObject.SetActive(levelHasSkip && LevelController.CurrentLevel.IsComplete);
    }

    public void Skip()
    {
        GameModeController.SelectNextLevel();

        UIFlowController.ShowArmoury();
    }
}
