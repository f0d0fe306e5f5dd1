/*
 * Coroutine that plays the end-of-run survival summary on a SurvivalProgressPanel. It waits for
 * any menu transition to finish, lays out the level row, and then, for each completed level, fills
 * its connector and plays its completion. It waits out each returned delay using
 * TimeController.deltaTime. Finally it plays death or completion on the current level, shows the
 * matching title, and holds for about a second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SurvivalProgressTally : MonoBehaviour
{
    public SurvivalProgressPanel survivalProgressPanel;

    public IEnumerator DisplayLevels()
    {
        float delay;
        survivalProgressPanel.HideLevels();

        while(UIMenuManager.GetInstance().Transitioning)
        {
            yield return null;
        }

        // The layout delay returned here is not waited on; the connector animations start right
        // away.
        survivalProgressPanel.DisplayLevels(GameModeController.GetSurvivalLevelCount(), 0);
        delay = 0;

        
        int completedLevels = GameModeController.GetSurvivalLevelIndex();
        bool died = LevelController.FailedMission;
        for (int i = 0; i < completedLevels; ++i)
        {
            delay = survivalProgressPanel.FillConnector(i);
            while(delay > 0)
            {
                delay -= TimeController.deltaTime;
                yield return null;
            }
            delay = survivalProgressPanel.LevelComplete(i);
            while (delay > 0)
            {
                delay -= TimeController.deltaTime;
                yield return null;
            }
        }


        // Index completedLevels is the level that was being played when the run ended. If it is
        // past the last displayed node, the panel logs a warning and returns 0.
        delay = survivalProgressPanel.FillConnector(completedLevels);
        while (delay > 0)
        {
            delay -= TimeController.deltaTime;
            yield return null;
        }

        if (died)
        {
            delay = survivalProgressPanel.LevelDeath(completedLevels);
        }
        else
        {
            delay = survivalProgressPanel.LevelComplete(completedLevels);
        }
        

        while (delay > 0)
        {
            delay -= TimeController.deltaTime;
            yield return null;
        }

        survivalProgressPanel.ShowTitle(!died);

        delay = 0.2f;
        while (delay > 0)
        {
            delay -= TimeController.deltaTime;
            yield return null;
        }
        if(!died)
        {
            Hero.GetHero().Excitement();
        }

        bool sped = false;
        delay = 1.0f;
        while (delay > 0)
        {
            // Only the first input subtracts an extra 0.5 seconds, so pressing input shortens the
            // hold to about half a second.
            if (!sped && InputManager.inputData.Count > 0)
            {
                sped = true;
                delay -= 0.5f;
            }
            delay -= TimeController.deltaTime;
            yield return null;
        }
    }
}
