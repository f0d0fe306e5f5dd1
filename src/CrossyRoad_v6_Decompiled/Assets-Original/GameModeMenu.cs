/*
 * Disables the button for the currently selected game mode and enables the other one. Shows the
 * survival hint only while the hint objective requires Survival mode. Awake subscribes to both
 * change events and then runs both handlers once, so the menu matches the current state from the
 * start.
 */
using UnityEngine;

public class GameModeMenu : MonoBehaviour
{
	public UIElement storyModeButton;

	public UIElement survivalModeButton;

	public GameObject survivalObjectiveHint;

	private void Awake()
	{
		GameModeController.onGameModeChanged += OnGameModeChanged;
		MapObjectives.onHintObjectiveChanged += OnHintObjectiveChanged;
		OnHintObjectiveChanged(MapObjectives.hintObjective);
		OnGameModeChanged();
	}

	private void OnGameModeChanged()
	{
		if (GameModeController.SelectedMode == GameMode.Story)
		{
			storyModeButton.Disable();
		}
		else
		{
			storyModeButton.Enable();
		}
		if (GameModeController.SelectedMode == GameMode.Survival)
		{
			survivalModeButton.Disable();
		}
		else
		{
			survivalModeButton.Enable();
		}
	}

	private void OnHintObjectiveChanged(Objective newObjective)
	{
		survivalObjectiveHint.SetActive(newObjective != null && newObjective.RequiresMode(GameMode.Survival));
	}
}
