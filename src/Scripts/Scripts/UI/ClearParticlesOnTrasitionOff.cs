/*
 * Hooks the sibling UIMenu's transition-off event, when that component exists, so every transition
 * off clears all particles through SharedParticleManager.
 */
using UnityEngine;


public class ClearParticlesOnTrasitionOff : MonoBehaviour
{
	void Awake()
	{
		UIMenu menu = this.GetComponent<UIMenu> ();
		if( menu != null ) 
		{
			menu.onTransitionOff += OnTransitionOff;
		}
	}

	public void OnTransitionOff( UIMenuManager.TransitionType transitionType )
	{
		SharedParticleManager.ClearParticles ();
	}
}
