using UnityEngine;

public class SequencedGlobalMovement : LevelSequence {

	[Header( "GlobalMovement" )]
	public Vector3	globalMovement			= Vector3.zero;

	public float	blendTime				= 1.0f;

	SequencedGlobalMovement() {
		onSequenceStart						+= StartChangeBlend;
	}

	public void StartChangeBlend( LevelSequence sequence ) {
		GlobalSettings.BlendGlobalMovement( globalMovement, blendTime );
		EndSequence();
	}

	#if UNITY_EDITOR
	void OnDrawGizmos() {
		if ( Application.isPlaying ) {
			return;
		}

		string objectName = "SequencedGlobalMovement - " + globalMovement.ToString();

		if ( gameObject.name != objectName ) {
			gameObject.name = objectName;
		}

	}
	#endif
}
