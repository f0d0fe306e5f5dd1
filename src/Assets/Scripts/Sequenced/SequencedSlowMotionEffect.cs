/*
 * Blends the time scale down to timeScale when its sequence starts. It blends back to 1 after
 * realTimeSlowMotionDuration runs out on the timer, or when the end event fires first.
 * slowMotionActive makes the restore run once, even when both paths arrive. The sequence is ended
 * right after slow motion starts.
 */
using UnityEngine;
using System.Collections;

public class SequencedSlowMotionEffect : LevelSequence
{


	private SequencedSlowMotionEffect () {

		onSequenceStart += StartSlowMotion;
		onSequenceEnd += EndSlowMotion;

	}


	[Header("Optional")]
	public Transform spawnTransform;
	
	private bool slowMotionActive = false;
	
	public float timeScale = 0.5f;

	public float blendSpeed = 0.3f;

	public float realTimeSlowMotionDuration = 0.5f;

	private bool endSequenceImmediately = true;

	public void StartSlowMotion ( LevelSequence sequence ) {


		// Clears any timer left from an earlier start, so a restart counts the full duration
		// again.
		StopAllCoroutines();
		slowMotionActive = true;

		TimeController.BlendToTimeScale(timeScale, blendSpeed);


		StartCoroutine( SlowMotionTimer (sequence, realTimeSlowMotionDuration ) );

        
        if ( endSequenceImmediately ) {
            EndSequence();
        }

		
	}

	private IEnumerator SlowMotionTimer ( LevelSequence sequence, float duration ) {

		// Subtracts deltaRealtime each frame until nothing is left; e.g. 0.5 with 0.2 per frame
		// goes 0.3, 0.1, -0.1 and finishes on the third frame.
		while ( duration > 0 ) {
			
			duration -= TimeController.deltaRealtime;
			
			yield return null;
			
		}

		EndSlowMotion( sequence );

	}

	private void EndSlowMotion ( LevelSequence sequence ) {

		if ( slowMotionActive ) {
			
			// Also stops the timer when the end event arrives first.
			StopAllCoroutines();
			
			slowMotionActive =false;
			
			TimeController.BlendToTimeScale(1.0f, 0.3f);
		}


        // if we did not end immediately at start, end now at the end
        if ( !ParentSequence.Ended && !endSequenceImmediately ) {
            EndSequence();
        }


	}
	
	private void OnDrawGizmos () {

		
		if (Application.isPlaying) {
			return;
		}
		
		string name = gameObject.name;
		
		name = "SequencedSlowMotionEffect";
		
		if ( gameObject.name != name ) {
			gameObject.name = name;
		}
		
	}
	
}
