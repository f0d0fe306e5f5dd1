using UnityEngine;

public class SequencedHideObject : LevelSequence {

	public GameObject	hideObject;

	SequencedHideObject() {
		onSequenceStart				+= Hide;
	}

	public void Hide( LevelSequence sequence ) {
		if ( hideObject != null ) {
			hideObject.SetActive( false );
		} else {
			if ( Application.isEditor ) {
				Debug.LogError( "hideObject is null", this );
			}
		}
		EndSequence();
	}

	#if UNITY_EDITOR
	void OnDrawGizmos() {
		if ( Application.isPlaying ) {
			return;
		}

		string objectName = gameObject.name;
		if ( hideObject != null ) {
			objectName = "SequencedHideObject - " + hideObject.name;
		} else {
			objectName = "SequencedHideObject - Null Object";
		}

		if ( gameObject.name != objectName ) {
			gameObject.name = objectName;
		}

	}
	#endif
}
