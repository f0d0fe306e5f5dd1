/*
 * On each state update, writes the fraction of baseClip's cycle that has elapsed since level load
 * into an animator float.
 */
using UnityEngine;

public class GlobalSync : StateMachineBehaviour
{
	public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if (this.baseClip != null)
		{
			// Example: a 2-second clip at 5 seconds gives 2.5 % 1 = 0.5.
			float num = Time.timeSinceLevelLoad / this.baseClip.length % 1f;
			animator.SetFloat(this.cycleOffstParameter, num);
		}
	}

	private string cycleOffstParameter = "GlobalCycleOffset";

	public AnimationClip baseClip;
}
