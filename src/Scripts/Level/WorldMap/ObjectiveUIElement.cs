/*
 * Shows one objective row: its active or completed text, tick, XP prize label and hint marker.
 * DisplayObjective fills the row from an objective and sets pendingCompleteAnimation for goals
 * that are complete but not yet shown. MapObjectives' sequence later plays that pending state
 * through DisplayCompleted, which marks the objective CompleteAndShown.
 */
using UnityEngine;
using TMPro;

public class ObjectiveUIElement : MonoBehaviour
{
	public TextMeshPro goalText;
	public TextMeshPro goalTextComplete;
	public Renderer tick;
	public TextMeshPro prize;
	public Animator animator;
	public bool showUnshownAsComplete;
	public GameObject hintOn;
	public GameObject hintOff;
	public bool pendingCompleteAnimation;
	public Transform xpSpawn;

	Objective displayedObjective;

	public Objective DisplayedObjective
	{
		get { return displayedObjective; }
	}

	public void DisplayObjective(Objective objective)
	{
		ActivateHint(false);

		displayedObjective = objective;
		// A null objective hides the row; the hint is already cleared and the stored objective set
		// to null.
		if (objective == null)
		{
			gameObject.SetActive(false);
			return;
		}

		gameObject.SetActive(true);

		// Only this path sets the flag, and only DisplayCompleted clears it. With
		// showUnshownAsComplete set, completed goals appear ticked at once and never become
		// pending.
		if (!showUnshownAsComplete &&
			!objective.CompleteAndShown &&
			objective.IsComplete)
		{
			// if we want to say hey tick off, then wait similar to showing an achievement
			pendingCompleteAnimation = true;
		}

		// Example: a goal that is complete but not CompleteAndShown, with the flag off, keeps its
		// normal text and prize until DisplayCompleted runs.
		bool shownAsComplete = (showUnshownAsComplete || objective.CompleteAndShown) && objective.IsComplete;
		goalText.SetText(objective.GetBrifingAndProgressStringByDisplayType());
		goalTextComplete.SetText(objective.GetBrifingAndProgressStringByDisplayType());
		goalText.gameObject.SetActive(!shownAsComplete);
		goalTextComplete.gameObject.SetActive(shownAsComplete);
		if (prize != null)
		{
			prize.SetText(LocalisationManager.GetLocalisedString("ID_OBJECTIVE_XP", DefaultHeroRatingGoalXp.ToString()));
			prize.gameObject.SetActive(!shownAsComplete);
		}
		tick.enabled = shownAsComplete;
	}

	const int DefaultHeroRatingGoalXp = 25;

	public void DisplayCompleted()
	{
		ActivateHint(false);
		if (displayedObjective != null)
		{
			displayedObjective.CompleteAndShown = true;
		}
		pendingCompleteAnimation = false;
		goalText.gameObject.SetActive(false);
		goalTextComplete.gameObject.SetActive(true);
		tick.enabled = true;
		if (prize != null)
		{
			prize.gameObject.SetActive(false);
		}
		animator.Play("Pop");
	}

	/// <summary>
	/// The hint is forced off for an empty row or a completed goal, and hintOff always shows the
	/// opposite of hintOn.
	/// </summary>
	public void ActivateHint(bool activate)
	{
		if (displayedObjective == null || displayedObjective.IsComplete)
		{
			activate = false;
		}
		if (hintOn != null)
		{
			hintOn.SetActive(activate);
		}
		if (hintOff != null)
		{
			hintOff.SetActive(!activate);
		}
	}
}
