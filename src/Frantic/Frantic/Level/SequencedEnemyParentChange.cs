using UnityEngine;

[ExecuteInEditMode]
public class SequencedEnemyParentChange : LevelSequence {

	public SequencedEnemy	enemy;
	public Transform		newParent;

	SequencedEnemyParentChange() {
		onSequenceStart				+= ChangeParnet;
	}

	public void ChangeParnet( LevelSequence sequence ) {
		enemy.SwapInstanceParent( newParent );
		EndSequence();
	}

	#if UNITY_EDITOR
	void OnDrawGizmos() {
		if ( Application.isPlaying ) {
			return;
		}

		string objectName = gameObject.name;
		if ( enemy != null ) {
			objectName = "SequencSequencedEnemyParentChangeedAnimation - " + enemy.name;
		} else {
			objectName = "SequencSequencedEnemyParentChangeedAnimation - Null enemy";
		}

		if ( gameObject.name != objectName ) {
			gameObject.name = objectName;
		}

	}
	#endif
}
