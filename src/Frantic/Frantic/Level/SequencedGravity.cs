using UnityEngine;

public class SequencedGravity : LevelSequence {

	[Header( "Gravity" )]
	public Vector3	gravity					= Vector3.zero;

	SequencedGravity() {
		onSequenceStart						+= ChangeGravity;
	}

	public void ChangeGravity( LevelSequence sequence ) {
		PhysicsManager.SetGravity( gravity, false );
		EndSequence();
	}

	#if UNITY_EDITOR
	void OnDrawGizmos() {
		if ( Application.isPlaying ) {
			return;
		}

		string objectName = "SequencedGravity - " + gravity.ToString();

		if ( gameObject.name != objectName ) {
			gameObject.name = objectName;
		}

	}
	#endif
}
