/*
 * Shows the attached Renderer only when iPhoneXHelper reports iPhone X mode. It rechecks on enable
 * and on every gizmo draw in the editor.
 */
using UnityEngine;


[ExecuteInEditMode]
public class iPhoneXOnly : MonoBehaviour 
{
	private Renderer Renderer;

	void OnEnable()
	{
		if( Renderer == null )
		{
			Renderer = this.GetComponent<Renderer>();
		}
		
		if( Renderer != null )
		{
			Renderer.enabled = iPhoneXHelper.iPhoneXModeEnabled();
		}
	}

	void OnDrawGizmos()
	{
		OnEnable();
	}
}
