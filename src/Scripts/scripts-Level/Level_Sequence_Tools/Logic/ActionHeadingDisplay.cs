/*
 * Level sequence that, when started, only logs the selected heading name to the console and then
 * ends.
 */
using UnityEngine;

public class ActionHeadingDisplay : LevelSequence
{
	public enum Headings
	{
		ID_ACTION,
		ID_RESCUE,
		ID_RUN_N_GUN
	}

	[Header("ActionHeadingDisplay")]
	public ActionHeadingDisplay.Headings heading;

	public ActionHeadingDisplay ()
	{
		onSequenceStart += ShowHeading;
	}

	private void ShowHeading (LevelSequence sequence)
	{
		Debug.Log(heading.ToString());
		EndSequence ();
	}
}
