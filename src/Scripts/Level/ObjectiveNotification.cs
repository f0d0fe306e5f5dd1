/*
 * Fills the notification's prize label with a literal 25 in the localised XP string, writes the
 * objective's briefing into both text fields, and restarts the Show animation from time zero.
 */
using UnityEngine;
using TMPro;

public class ObjectiveNotification : MonoBehaviour
{
	public bool isShowing;
	public Animator animator;
	public TextMeshPro objectiveText;
	public TextMeshPro completedObjectiveText;
	public TextMeshPro prize;

	public void Show(Objective show)
	{
		prize.SetText(LocalisationManager.GetLocalisedString("ID_OBJECTIVE_XP", 25.ToString()));
		objectiveText.SetText(show.GetBriefingString());
		completedObjectiveText.SetText(show.GetBriefingString());
		animator.Play("Show", 0, 0f);
	}
}
