/*
 * When its sequence starts, calls StartEngine on the assigned EngineAudio and ends the sequence in
 * the same call; in edit mode the GameObject is renamed after the engine.
 */
using UnityEngine;

public class SequencedStartEngine : LevelSequence
{


	private SequencedStartEngine () {

		onSequenceStart += StartEngine;
	}

	public EngineAudio engine;
	
	public void StartEngine ( LevelSequence sequence ) {

		engine.StartEngine();

		EndSequence();

	}

	private void OnDrawGizmos ()
	{

		
		if (Application.isPlaying) {
			return;
		}
		
		
		string name = gameObject.name;
		
		
		
		if ( engine != null ) {
			name = "SequencedStartEngine - " + engine.name;
		} else {
			name = "SequencedStartEngine - Null engine";
		}
		
		
		if (gameObject.name != name) {
			gameObject.name = name;
		}
		
		
		
	}



}
