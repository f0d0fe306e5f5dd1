/*
 * Activates hideObject when its sequence starts and then ends the sequence; despite the field
 * name, it only ever sets the object active.
 */
using UnityEngine;

public class SequencedShowObject : LevelSequence
{
	public GameObject hideObject;

	private SequencedShowObject()
	{
		onSequenceStart += Show;
	}

	public void Show(LevelSequence sequence)
	{

		if (hideObject != null) {
			hideObject.SetActive (true);
		} else {

			// A missing object is logged only in the editor, builds skip it silently, and the
			// sequence still ends.
			if (Application.isEditor) {

				Debug.LogError ("hide object is null", this);

			}

		}

		EndSequence();
	}

	private void OnDrawGizmos()
	{

		if (Application.isPlaying) {
			return;
		}

		string name = gameObject.name;

		if (hideObject != null) {
			name = "SequencedShowObject - " + hideObject.name;
		} else {
			name = "SequencedShowObject - Null Object";
		}

		if (gameObject.name != name) {
			gameObject.name = name;
		}

	}
}
