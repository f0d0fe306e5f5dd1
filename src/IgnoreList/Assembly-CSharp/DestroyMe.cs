/*
 * Destroys its GameObject in Awake in player builds, so the object exists only in the editor.
 */
using UnityEngine;

public class DestroyMe : MonoBehaviour {
    private void Awake() {
		if ( !Application.isEditor ) {
			DestroyImmediate( gameObject );
		}
    }
}
