/*
 * Holds a list of clips and returns one picked by GetRandomElement, or null when the list is
 * empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class ProxySoundClips : MonoBehaviour
{
	public List<AudioClip> clips = new List<AudioClip>();

	public AudioClip GetRandomClip()
	{
		if (clips.Count <= 0)
		{
			return null;
		}
		return clips.GetRandomElement();
	}
}
