/*
 * Returns a curve's duration as its last key's time, or 0 when it has no keys.
 */
using UnityEngine;

public static class AnimationCurveExtensions
{
	public static float Duration(this AnimationCurve curve)
	{
		if (curve.length == 0)
		{
			return 0f;
		}
		return curve[curve.length - 1].time;
	}
}
