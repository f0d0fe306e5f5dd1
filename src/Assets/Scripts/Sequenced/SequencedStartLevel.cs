/*
 * Switches the UI to HUDMenu when its sequence starts in a Mission level, then ends the sequence.
 * In edit mode it fixes the GameObject name and draws two magenta spheres above it.
 */
using UnityEngine;

public class SequencedStartLevel : LevelSequence
{


	private SequencedStartLevel () {

		onSequenceStart += StartLevel;
	}

	
	public void StartLevel ( LevelSequence sequence ) {

        // While loading, it returns without calling EndSequence, so the sequence stays running.
        if ( LoadingController.IsLoading ) {
            return;
        }



		if ( LevelController.CurrentLevel.levelType == LevelType.Mission ) {
            
            // the simple HUD is only for the early tutorial
			// slightly hacky
			if ( UIMenuManager.GetInstance().IsCurrentMenu( "HUDSimpleMenu" ) ) {
				UIMenuManager.GetInstance().TransitionToMenu("HUDMenu", 
                                                             UIMenuManager.TransitionType.ForwardAlternative,
                                                             UIMenuManager.StackOptions.Pop );
			} else {
				UIMenuManager.GetInstance().TransitionToMenu("HUDMenu", 
                                                             UIMenuManager.TransitionType.Forward,
                                                             UIMenuManager.StackOptions.Pop );
			}
                

      	}
          

		EndSequence();

	}


    private void OnDrawGizmos ()
    {
        
        
        if (Application.isPlaying) {
            return;
        }
        
        
        string name = "SequencedStartLevel";
        
        if (gameObject.name != name) {
            gameObject.name = name;
        }



        Gizmos.color = Color.magenta;


        // Spheres of radius 0.5 at 4 and 5 units above the object mark it in the Scene view.
        Gizmos.DrawSphere (transform.position + Vector3.up * 4f, 0.5f );
        Gizmos.DrawSphere (transform.position + Vector3.up * 5f, 0.5f );
        
        
    }

}
