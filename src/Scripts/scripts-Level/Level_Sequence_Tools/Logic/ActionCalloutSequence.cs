/*
 * Level sequence that shows the chosen action callout text when started, then ends it at once with
 * an end delay of 0.8 to 0.8. In edit mode, its gizmo pass snaps the object to its parent's
 * origin, names the object after the callout and draws two magenta spheres above it.
 */
using UnityEngine;

public class ActionCalloutSequence : LevelSequence
{
	public ActionCalloutText calloutTextId = ActionCalloutText.Action;
	private ActionCalloutSequence ()
	{
		onSequenceStart += DisplayCallout;
		endDelay = new MinMaxValue(0.8f, 0.8f);
	}

	public void DisplayCallout (LevelSequence sequence)
	{
		ActionCallout.DisplayText(calloutTextId, 0f);
		EndSequence ();
	}

	private void OnDrawGizmos()
	{
		if (Application.isPlaying)
		{
			return;
		}

		// Runs on every editor gizmo pass, so any offset given to this object is undone.
		transform.localPosition = Vector3.zero;

		string sequenceName = "ActionCalloutSequence: " + calloutTextId.ToString();
		if (gameObject.name != sequenceName)
		{
			gameObject.name = sequenceName;
		}

		Gizmos.color = Color.magenta;
		Gizmos.DrawSphere(transform.position + (Vector3.up * 4f), 0.5f);
		Gizmos.DrawSphere(transform.position + (Vector3.up * 5f), 0.5f);
	}
}
