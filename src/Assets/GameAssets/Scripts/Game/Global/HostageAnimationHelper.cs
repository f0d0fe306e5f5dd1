/*
 * Maps hostage animation states to Animator hashes of their enum names, built once in the static
 * constructor so lookups never hash strings again; Int casts a layer to its integer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class HostageAnimationHelper
{
	private static Dictionary<HostageAnimationState, int> hostageAnimationStateHash = new Dictionary<HostageAnimationState, int>();

	static HostageAnimationHelper()
	{
		// Only enum values 0 to 3 get entries, so Hash on any other state throws
		// KeyNotFoundException.
		for (int i = 0; i < 4; i++)
		{
			HostageAnimationState hostageAnimationState = (HostageAnimationState)i;
			hostageAnimationStateHash.Add(hostageAnimationState, Animator.StringToHash(hostageAnimationState.ToString()));
		}
	}

	public static int Hash(this HostageAnimationState state)
	{
		return hostageAnimationStateHash[state];
	}

	public static int Int(this HostageAnimationLayer layer)
	{
		return (int)layer;
	}
}
