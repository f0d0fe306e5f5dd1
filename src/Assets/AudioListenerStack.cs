using System.Collections.Generic;
using UnityEngine;

public class AudioListenerStack : MonoBehaviour
{
	private static List<AudioListenerStack> listeners = new List<AudioListenerStack>();

	public int stackPriority;

	public AudioListener listener;

	public Camera[] disableCameras;

	private bool start;

	private static void UpdateListenerStack()
	{
		for (int num = listeners.Count - 1; num >= 0; num--)
		{
			if (listeners[num] == null)
			{
				listeners.RemoveAt(num);
			}
		}
		listeners.Sort((AudioListenerStack x, AudioListenerStack y) => x.stackPriority.CompareTo(y.stackPriority));
		for (int num2 = listeners.Count - 1; num2 >= 0; num2--)
		{
			if (listeners[num2] != null)
			{
				listeners[num2].listener.enabled = num2 == listeners.Count - 1;
			}
			if (listeners[num2].disableCameras == null)
			{
				continue;
			}
			for (int i = 0; i < listeners[num2].disableCameras.Length; i++)
			{
				if (listeners[num2].disableCameras[i] != null)
				{
					listeners[num2].disableCameras[i].enabled = num2 == listeners.Count - 1;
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
		if (listeners.Contains(this))
		{
			listeners.Remove(this);
		}
		UpdateListenerStack();
	}
}
