/*
 * Holds serializable spawn settings for a hostage, plus its runtime parent placement. Each preview
 * rebuilds the hostage's own SpawnParameters from its defaultParameters, with this set's non-null
 * clips laid over them, then samples a pose onto the model. All the copy methods go through
 * CopyNonAnimationParametersFrom, which takes the prefab, facing and parent fields
 * unconditionally.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class HostageSpawnParameters
{
	public Hostage hostagePrefab;

	public bool faceHero;

	public AnimationClip spawnAnimation;

	public AnimationClip idleLoopAnimation;

	public AnimationClip rescuedAniamtion;

	public AnimationClip defaultPosition;

	/// <summary>
	/// Covers three phases: 0 to 1 scrubs the spawn clip, 1 to 2 the idle loop, and 2 to 3 the
	/// rescued clip with the rescued renderer shown instead.
	/// </summary>
	[Range(0f, 3f)]
	public float animationPreview = 1f;

	public Transform parentTransform { get; set; }

	public Vector3 parentOffsetPosition { get; set; }

	public Quaternion parentOffsetRotation { get; set; }

	public void PreviewAnimation(Hostage hostage)
	{
		hostage.SpawnParameters.CopyFrom(hostage.defaultParameters);
		hostage.SpawnParameters.CopyNonNullFrom(this);
		hostage.rescuedRenderer.enabled = false;
		hostage.hostageRenderer.enabled = true;
		AnimationClip animationClip = hostage.SpawnParameters.spawnAnimation;
		// Takes the fraction within the current phase; for example, 1.25 gives 0.25, so the idle
		// clip is sampled at a quarter of its length.
		float time = Mathf.Repeat(animationPreview, 1f);
		if (animationPreview >= 2f)
		{
			hostage.rescuedRenderer.enabled = true;
			hostage.hostageRenderer.enabled = false;
			animationClip = hostage.SpawnParameters.rescuedAniamtion;
		}
		else if (animationPreview >= 1f)
		{
			animationClip = hostage.SpawnParameters.idleLoopAnimation;
		}
		// The default pose is sampled first, so any property the chosen clip does not key takes
		// the default pose's value rather than whatever was sampled before.
		hostage.SpawnParameters.defaultPosition.SampleAnimation(hostage.Animator.gameObject, time * animationClip.length);
		animationClip.SampleAnimation(hostage.Animator.gameObject, time * animationClip.length);
	}

	/// <summary>
	/// Treats time as seconds through the spawn, idle and rescued clips played back to back; with a
	/// 2 s spawn clip and a 3 s idle clip, time 4 samples the idle clip at 2 s.
	/// </summary>
	public void PreviewAnimation(Hostage hostage, float time)
	{
		hostage.SpawnParameters.CopyFrom(hostage.defaultParameters);
		hostage.SpawnParameters.CopyNonNullFrom(this);
		AnimationClip animationClip = hostage.SpawnParameters.spawnAnimation;
		if (time > animationClip.length)
		{
			time -= animationClip.length;
			animationClip = hostage.SpawnParameters.idleLoopAnimation;
			if (time > animationClip.length)
			{
				time -= animationClip.length;
				animationClip = hostage.SpawnParameters.rescuedAniamtion;
			}
		}
		hostage.SpawnParameters.defaultPosition.SampleAnimation(hostage.gameObject, time);
		animationClip.SampleAnimation(hostage.gameObject, time);
	}

	public void CopyNonAnimationParametersFrom(HostageSpawnParameters other)
	{
		hostagePrefab = other.hostagePrefab;
		faceHero = other.faceHero;
		parentTransform = other.parentTransform;
		parentOffsetPosition = other.parentOffsetPosition;
		parentOffsetRotation = other.parentOffsetRotation;
	}

	public void CopyFrom(HostageSpawnParameters other)
	{
		CopyNonAnimationParametersFrom(other);
		spawnAnimation = other.spawnAnimation;
		idleLoopAnimation = other.idleLoopAnimation;
		rescuedAniamtion = other.rescuedAniamtion;
		defaultPosition = other.defaultPosition;
	}

	/// <summary>
	/// Unlike CopyFrom, clips that are null in other keep their current value, so a partial set
	/// only replaces the clips it assigns.
	/// </summary>
	public void CopyNonNullFrom(HostageSpawnParameters other)
	{
		CopyNonAnimationParametersFrom(other);
		if (other.spawnAnimation != null)
		{
			spawnAnimation = other.spawnAnimation;
		}
		if (other.idleLoopAnimation != null)
		{
			idleLoopAnimation = other.idleLoopAnimation;
		}
		if (other.rescuedAniamtion != null)
		{
			rescuedAniamtion = other.rescuedAniamtion;
		}
		if (other.defaultPosition != null)
		{
			defaultPosition = other.defaultPosition;
		}
	}
}
