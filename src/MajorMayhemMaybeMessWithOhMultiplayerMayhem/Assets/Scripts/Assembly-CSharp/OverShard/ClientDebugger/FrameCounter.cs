/*
 * Destroys itself outside debug builds. Otherwise, while enabled, it shows the lowest frame rate
 * seen in each second of unscaled time on a TextMeshPro label, coloured red below 30, white below
 * 50 and green otherwise.
 */
using TMPro;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FrameCounter : MonoBehaviour
{
	private void Awake()
	{
		if (!DebugMajorMayhem.IsDebugBuild)
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}

	private void OnEnable()
	{
		this.text.text = "...";
		// Disabling only the component does not end its coroutines, so any earlier loop is stopped
		// before a new one starts.
		base.StopAllCoroutines();
		base.StartCoroutine(this.UpdateFrameCounter());
	}

	private IEnumerator UpdateFrameCounter()
	{
		for (;;)
		{
			float frameRate = 1f / Time.unscaledDeltaTime;
			float delay = 1f;
			while (delay > 0f)
			{
				delay -= Time.unscaledDeltaTime;
				if (Time.unscaledDeltaTime > 0f)
				{
					frameRate = Mathf.Min(frameRate, 1f / Time.unscaledDeltaTime);
				}
				yield return null;
			}
			while (Time.unscaledDeltaTime <= 0f)
			{
				yield return null;
			}
			this.text.SetText("{0}", frameRate);
			this.text.color = Color.green;
			if (frameRate < 30f)
			{
				this.text.color = Color.red;
			}
			else if (frameRate < 50f)
			{
				this.text.color = Color.white;
			}
		}
	}

	public TextMeshPro text;
}
