/*
 * Fills the pause screen's title and subtitle for the current run. It redraws when the object is
 * enabled and whenever the level-start event fires. Survival mode shows a mission number out of a
 * total. Other modes show the current level's localised name and subtext, or blank text if no
 * level is loaded.
 */
using UnityEngine;
using TMPro;

public class PauseMissionHeading : MonoBehaviour
{
	public TextMeshPro textMeshPro;
	public TextMeshPro subtitleText;

	void Awake ()
	{
		LevelController.onLevelStart2 += ShowLevelTitle;
	}

	void OnEnable()
	{
		ShowLevelTitle ();
	}

	void ShowLevelTitle()
	{
		if (GameModeController.SelectedMode == GameMode.Survival)
		{
			// The index is zero-based, so it is shown plus one: index 0 of 10 reads as mission 1
			// of 10.
			textMeshPro.text = LocalisationManager.GetLocalisedString("ID_SURVIVAL_MISSION_TEXT", (GameModeController.GetSurvivalLevelIndex() + 1).ToStringLookup(), GameModeController.GetSurvivalLevelCount().ToStringLookup());
			subtitleText.text = LocalisationManager.GetLocalisedString("ID_SURVIVAL_MISSION_MODE_NAME");
			return;
		}

		string levelName = "";
		string subtext = "";

		if (LevelController.CurrentLevel != null)
		{
			levelName = LevelController.CurrentLevel.GetLocalisedLevelName();
			subtext = LevelController.CurrentLevel.GetLocalisedSubText();
		}
		
		textMeshPro.text = levelName;
		subtitleText.text = subtext;
	}
}
