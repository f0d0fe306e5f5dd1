/*
 * Makes the sibling AudioSource ignore AudioListener pausing, then disables this component.
 */
using UnityEngine;

public class PausedSoundListener : MonoBehaviour {
	
	void Awake()
	{
		Debug.LogWarning("no longer needed?", gameObject);
		GetComponent<AudioSource>().ignoreListenerPause = true;
		enabled = false;
	}
}
