/*
 * Shows the pause menu's abort button except during an unfinished tutorial level. It rechecks at
 * every level start and once in Awake for a level already running.
 */
using UnityEngine;

public class AbortMissionButton : MonoBehaviour
{
    private void Awake()
    {
        LevelController.onLevelStart += new System.Action(OnStartLevel);
        OnStartLevel();
    }

    private void OnDestroy()
    {
        LevelController.onLevelStart -= new System.Action(OnStartLevel);
    }

    private void OnStartLevel()
    {
        if (LevelController.CurrentLevel == null)
            return;
        gameObject.SetActive(LevelController.CurrentLevel.levelType != LevelType.Tutorial || LevelController.CurrentLevel.IsComplete);
    }
}
