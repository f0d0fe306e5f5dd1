/*
 * Records the last frame on which the main camera was about to render this object; -1 means never.
 */
using UnityEngine;

public class WillRenderTracker : MonoBehaviour
{
	public int LastVisibleFrame { get; private set; }

	private void OnWillRenderObject()
	{
		if (Camera.current == Camera.main)
		{
			LastVisibleFrame = Time.frameCount;
		}
	}

	private void Awake()
	{
		LastVisibleFrame = -1;
	}
}
