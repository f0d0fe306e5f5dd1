/*
 * Keeps a shared, priority-ordered registry of active components. Only the top entry keeps its
 * AudioListener and listed cameras enabled, and the rest are switched off. Components join the
 * registry on enable and leave it on disable, and each change rebuilds the enabled state.
 */
using System.Collections.Generic;
using UnityEngine;

public class AudioListenerStack : MonoBehaviour
{
	private static List<AudioListenerStack> listeners = new List<AudioListenerStack>();

	public int stackPriority;

	public AudioListener listener;

	public Camera[] disableCameras;

	private bool start;

	/// <summary>
	/// Destroyed entries are removed first. The list is then sorted ascending by stackPriority, so
	/// the last entry, which has the highest priority, wins. Equal priorities leave the order
	/// unspecified.
	/// </summary>
	private static void UpdateListenerStack()
	{
		for (int listenerIndex = listeners.Count - 1; listenerIndex >= 0; listenerIndex--)
		{
			if (listeners[listenerIndex] == null)
			{
				listeners.RemoveAt(listenerIndex);
			}
		}
		listeners.Sort((AudioListenerStack x, AudioListenerStack y) => x.stackPriority.CompareTo(y.stackPriority));
		for (int listenerIndex = listeners.Count - 1; listenerIndex >= 0; listenerIndex--)
		{
			if (listeners[listenerIndex] != null)
			{
				listeners[listenerIndex].listener.enabled = listenerIndex == listeners.Count - 1;
			}
			if (listeners[listenerIndex].disableCameras == null)
			{
				continue;
			}
			for (int i = 0; i < listeners[listenerIndex].disableCameras.Length; i++)
			{
				if (listeners[listenerIndex].disableCameras[i] != null)
				{
					listeners[listenerIndex].disableCameras[i].enabled = listenerIndex == listeners.Count - 1;
				}
			}
		}
	}

	public void Awake()
	{
		if (listener == null)
		{
			listener = GetComponent<AudioListener>();
		}
	}

	private void Start()
	{
		// Unity calls OnEnable before Start, and that first call is ignored because of this flag.
		// Calling OnEnable here performs the first registration once the object has started.
		start = true;
		OnEnable();
	}

	public void OnEnable()
	{
		if (start)
		{
			listeners.Add(this);
			UpdateListenerStack();
		}
	}

	public void OnDisable()
	{
		// Removal tolerates components that were never registered, for example ones disabled
		// before Start ran.
		if (listeners.Contains(this))
		{
			listeners.Remove(this);
		}
		UpdateListenerStack();
	}
}
