/*
 * Drives the reload layer: it fades the layer weight over the clip, calls CompleteReload once
 * after reloadCompletePercent, and ends the reload animation on exit.
 */
using UnityEngine;

public class ReloadAnimationState : StateMachineBehaviour
{
	public static float reloadCompletePercent = 0.55f;

	private Hero hero;

	private bool reloadFinished;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if (hero == null)
		{
			hero = animator.GetComponentInParent<HeroAnimator>().Hero;
		}
		hero.ReloadStateFrame = Time.frameCount;
		reloadFinished = false;
	}

	public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		hero.ReloadStateFrame = Time.frameCount;
		if (hero.IsReloading)
		{
			float value = stateInfo.normalizedTime * stateInfo.length;
			// The weight ramps up over the first 0.15 s and down between 0.2 s and 0.05 s before
			// the end. For a 1 s clip at 0.1 s, the result is min(0.67, 1) = 0.67.
			float num = Mathf.Min(Mathf.InverseLerp(0f, 0.15f, value), Mathf.InverseLerp(stateInfo.length - 0.05f, stateInfo.length - 0.2f, value));
			if (!hero.CanReload)
			{
				num = 0f;
			}
			animator.SetLayerWeight(layerIndex, num);
			if (!reloadFinished && stateInfo.normalizedTime > reloadCompletePercent)
			{
				reloadFinished = true;
				hero.CompleteReload();
			}
		}
	}

	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		hero.EndReloadAniamtion();
	}
}
