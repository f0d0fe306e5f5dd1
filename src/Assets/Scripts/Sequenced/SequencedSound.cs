/*
 * Plays soundDefinition through SoundEffectManager from a source GameObject when its sequence
 * starts, then ends the sequence without waiting for the sound. The source is sourceObject if set,
 * else the legacy AudioSource's GameObject, else this GameObject. FormerlySerializedAs keeps data
 * saved under the old clip field.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class SequencedSound : LevelSequence {

	private SequencedSound () {

		onSequenceStart += StartSound;

	}


    [SoundDefinition]
    [FormerlySerializedAs( "clip" )]
	public Object soundDefinition;

	[HideInInspector]
	[SerializeField]
	public AudioSource AudioSource;

	[Header("Sound Effect Settings")]

    [Space]
    public GameObject sourceObject;


	public void StartSound ( LevelSequence sequence ) {

        if ( sourceObject == null && AudioSource != null ) {
            // obsolete
            Debug.LogWarning( "obsolete. set sourceObject directly", gameObject );
            // Writing the fallback back into sourceObject means the warning shows only on the
            // first start.
            sourceObject = AudioSource.gameObject;
        }

        // set fallback
        if ( sourceObject == null ) {
            
            sourceObject = gameObject;
        
        }


        SoundEffectManager.Play( soundDefinition, sourceObject );
			
		EndSequence();
	}

	private void OnDrawGizmos () {

		
		if (Application.isPlaying) {
			return;
		}

		string name = gameObject.name;

		if ( soundDefinition != null ) {
			name = "SequencedSound - " + soundDefinition.name;
		} else {
			name = "SequencedSound - No sound definition";
		}

		if ( gameObject.name != name ) {
			gameObject.name = name;
		}

	}
}
