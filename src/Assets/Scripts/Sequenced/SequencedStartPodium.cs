using UnityEngine;
using System;

public class SequencedStartPodium : LevelSequence {

    public static Action onEndPodiumSequenceStarted;

	private SequencedStartPodium () {

        onSequenceStart += StartPodiumSequence;
	}

	public void StartPodiumSequence ( LevelSequence sequence ) {

        // clear any menus that may be stacked up
        UIMenuManager.GetInstance().ClearMenuStack( true );

        // get rid of the transition for the purpose of animating
        UIMenuManager.GetInstance().PopTransitionMenu();

      
        
        GameModeController.TransitionEndOfLevelPodiumState();

        if ( onEndPodiumSequenceStarted != null ) {
            onEndPodiumSequenceStarted();
        }
        
        EndSequence();

	}

	private void OnDrawGizmos ()
	{

		
		if (Application.isPlaying) {
			return;
		}
		
		
		string name = gameObject.name;
        
		
		name = "SequencedStartPodium";
		
		if (gameObject.name != name) {
			gameObject.name = name;
		}
		
	}

}
