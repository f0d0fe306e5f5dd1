/*
 * Opens and closes the panel with crossfaded clips, and closes it on the first unprocessed input
 * while it is open.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemSelectPanel : MonoBehaviour
{
	public Animator Animator;

	public AnimationClip activateClip;

	public AnimationClip deactivateClip;

	private bool activated;

	private void OnEnable()
	{
		// Jumping to the end of the deactivate clip and updating with zero delta applies the
		// closed pose at once, so every enable starts closed without playing the close animation.
		Animator.Play(deactivateClip.name, 0, 1f);
		Animator.Update(0f);
		activated = false;
	}

	public void Activate()
	{
		activated = true;
		Animator.CrossFadeInFixedTime(activateClip.name, 0.1f);
	}

	public void Deactivate()
	{
		activated = false;
		Animator.CrossFadeInFixedTime(deactivateClip.name, 0.1f);
	}

	private void Update()
	{
		if (activated)
		{
			List<InputData> list = InputManager.inputData;
			// Only the first queued input is checked, and only if it has not already been
			// processed.
			if (list.Count > 0 && !list[0].processed)
			{
				Deactivate();
			}
		}
	}
}
