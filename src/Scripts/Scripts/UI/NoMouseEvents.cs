/*
 * Clears the attached Camera's eventMask on Awake, so this camera sends mouse events to no layers.
 */
using UnityEngine;


public class NoMouseEvents : MonoBehaviour 
{
	void Awake()
	{
		this.GetComponent<Camera> ().eventMask = 0;
	}
}
