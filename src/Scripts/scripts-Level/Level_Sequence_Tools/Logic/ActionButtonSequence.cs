/*
 * Level sequence that ends as soon as it starts and does nothing else. In the editor, its gizmo
 * pass renames its object to mark it obsolete.
 */
using UnityEngine;

// Obsolete: there is no action button.
public class ActionButtonSequence : LevelSequence
{
	private ActionButtonSequence ()
	{
		onSequenceStart += SetActionButtonState;
	}

	public void SetActionButtonState (LevelSequence sequence)
	{
		EndSequence ();
	}

	private void OnDrawGizmos()
	{
		// Skipping play mode keeps runtime object names unchanged.
		if (Application.isPlaying)
		{
			return;
		}

		string sequenceName = "ActionButtonSequence - Obsolete";
		if (gameObject.name != sequenceName)
		{
			gameObject.name = sequenceName;
		}
	}
}
