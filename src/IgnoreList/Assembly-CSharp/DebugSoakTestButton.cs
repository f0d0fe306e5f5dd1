/*
 * Maintains the static targets list that DebugSoakTest samples for tap points. A button stays
 * listed while its GameObject is active in the hierarchy and its UIElement is not Disabled. Awake
 * subscribes to state changes, OnEnable resolves the camera and re-evaluates membership, and
 * OnDisable removes the entry.
 */
using System.Collections.Generic;
using UnityEngine;

public class DebugSoakTestButton : MonoBehaviour {

	[Range( 0f, 1f )] 
	public float clickChance = 1f;
	
	public string cameraTag = "UICamera";
	public Camera cam;

	public Collider Collider { get; set; }

	public UIElement Element { get; set; }

	public static List<DebugSoakTestButton> targets = new List<DebugSoakTestButton>();

	private void Awake() {
		Element = GetComponent<UIElement>();
		Element.onStateChanged += OnStateChanged;
		Collider = GetComponent<Collider>();
	}

	private void OnEnable() {
		// An assigned cam is kept; the tag lookup runs only when no camera is set.
		if ( cam == null && !string.IsNullOrEmpty( cameraTag ) ) {
			cam = CachedUniqueTagObjectMap.GetObject( cameraTag ).GetComponent<Camera>();
		}
		OnStateChanged( Element );
	}

	private void OnDisable() {
		if ( targets.Contains( this ) ) {
			targets.Remove( this );
		}
	}

	private void OnStateChanged(UIElement element) {
		if ( gameObject.activeInHierarchy && element.State != UIElement.UIElementState.Disabled ) {
			if ( !targets.Contains( this ) ) {
				targets.Add( this );
			}
		} else {
			if ( targets.Contains( this ) ) {
				targets.Remove( this );
			}
		}
	}

}
