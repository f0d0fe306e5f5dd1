/*
 * When its sequence starts, asks PodiumMenuBackground to spawn the armoury lights and ends the
 * sequence in the same call; in edit mode the GameObject gets a fixed name.
 */
using UnityEngine;

public class SequencedPodiumLights : LevelSequence
{
	private SequencedPodiumLights () {

		onSequenceStart += StartPodiumSequence;
	}
	
	public void StartPodiumSequence ( LevelSequence sequence ) {
			
		PodiumMenuBackground.SpawnArmouryLights();
		
		EndSequence();		
	}
    
    
    private void OnDrawGizmos ()
    {
        
        if (Application.isPlaying) {
            return;
        }
        
        
        string name = gameObject.name;
        
        
        name = "SequencedPodiumLights";
        
        if (gameObject.name != name) {
            gameObject.name = name;
        }

    }
}
