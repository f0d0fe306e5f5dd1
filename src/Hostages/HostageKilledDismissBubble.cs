/*
 * Dismisses the attached speech bubble when the linked hostage reports that it was killed. It
 * subscribes to the hostage's progress events in Awake and unsubscribes in OnDestroy.
 */
using UnityEngine;

public class HostageKilledDismissBubble : MonoBehaviour 
{
	public SequencedHostage hostage;
	SequencedSpeechBubble bubble;

	void Awake ()
	{
		if (hostage != null)
		{
			hostage.onProgress += OnProgress;
		}
		bubble = GetComponent<SequencedSpeechBubble> ();
	}

	void OnDestroy ()
	{
		if (hostage != null)
		{
			hostage.onProgress -= OnProgress;
		}
	}

	void OnProgress (SequencedHostage.ProgressionEvent progressEvent)
	{
		if (progressEvent == SequencedHostage.ProgressionEvent.OnKilled)
		{
			bubble.ManualDismiss ();
		}
	}
}
