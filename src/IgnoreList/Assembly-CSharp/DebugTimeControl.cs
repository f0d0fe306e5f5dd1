/*
 * In the editor only, keypad plus and minus change TimeController.DebugTimeControl by 0.1 without
 * letting it fall below 0, and keypad multiply resets it to 1. Each new value is logged.
 */
using UnityEngine;

public class DebugTimeControl : MonoBehaviour {

	void Update () {
		if ( !Application.isEditor ) {
			return;
		}
		if ( Input.GetKeyDown( KeyCode.KeypadPlus ) ) {
			TimeController.DebugTimeControl = TimeController.DebugTimeControl + 0.1f;
			Debug.Log( "Debug Time Scale = " + TimeController.DebugTimeControl );
		}
		if ( Input.GetKeyDown( KeyCode.KeypadMinus ) ) {
			TimeController.DebugTimeControl = Mathf.Max( 0, TimeController.DebugTimeControl - 0.1f );
			Debug.Log( "Debug Time Scale = " + TimeController.DebugTimeControl );
		}
		if ( Input.GetKeyDown( KeyCode.KeypadMultiply ) ) {
			TimeController.DebugTimeControl = 1;
			Debug.Log( "Debug Time Scale = " + TimeController.DebugTimeControl );
		}
	}
}
