/*
 * Starts the hero camera's podium sequence and ends its own sequence at once. One second later it
 * tells PodiumMenuBackground to end its podium sequence.
 */
using UnityEngine;

public class SequencedPodiumCamera : LevelSequence
{
	private SequencedPodiumCamera () {
		
		onSequenceStart += StartPodiumSequence;
	}
	
	public void StartPodiumSequence ( LevelSequence sequence ) {

        HeroCamera.StartPodiumSequence();
        EndSequence();
        // Invoke finds the method by its name string, so renaming EndPodiumSequence silently
        // breaks the delayed call.
        Invoke( "EndPodiumSequence", 1f );

	}

    public void EndPodiumSequence () {
        
        PodiumMenuBackground.EndPodiumSequence();
        
    }
      
    
    private void OnDrawGizmos ()
    {

        if (Application.isPlaying) {
            return;
        }
        
        
        string name = gameObject.name;
        
        
        name = "SequencedStartCamera";
        
        if (gameObject.name != name) {
            gameObject.name = name;
        }
    }
}
