/*
 * When its sequence starts, reports a tutorial start, step or completion to TutorialManager under
 * the enum name of tutorialId, then ends the sequence at once. In edit mode the gizmo pass renames
 * the GameObject to show the id, log type and step index.
 */
using UnityEngine;

public class SequencedLogTutorialEvent : LevelSequence {

	
	private SequencedLogTutorialEvent () {

		onSequenceStart += LogEvent;
	}
	
	public TutorialLogType logType;
	
	public int stepIndex;
	
	public TutorialIds tutorialId = TutorialIds.NONE;

	public void LogEvent ( LevelSequence sequence ) {

        // A NONE id logs an error against this GameObject instead of reporting, but the sequence
        // still ends below.
        if ( tutorialId != TutorialIds.NONE ) {

            switch ( logType ) {

            case TutorialLogType.Start:
                TutorialManager.MarkTutorialStart( tutorialId.ToString() );
                break;

            case TutorialLogType.Step:
                TutorialManager.MarkTutorialStep( tutorialId.ToString(), stepIndex );
                break;

            case TutorialLogType.Complete:
                TutorialManager.MarkTutorialComplete( tutorialId.ToString() );
                break;

            }
            
            
            
            
        } else {

            Debug.LogError( "No tutorialId set", gameObject );

        }

        EndSequence();

	}

    private void OnDrawGizmos () {
		
		if (Application.isPlaying) {
			return;
		}

        string name = gameObject.name;
		
		name = "SequencedLogTutorialEvent - " + tutorialId.ToString() + " " + logType.ToString() + " " + stepIndex;
        
        if ( gameObject.name != name ) {
            gameObject.name = name;
        }
		
	}

}
