/*
 * Stores a serialized float range for random picks and for interpolating between min and max.
 */
using System;
using UnityEngine;

[Serializable]
public class MinMaxValue
{
	[SerializeField]
	private float min;

	[SerializeField]
	private float max;

	public MinMaxValue()
	{
	}

	public MinMaxValue(float min, float max)
	{
		this.min = min;
		this.max = max;
	}

	public float Min => min;

	public float Max => max;

	public int MaxInt => Mathf.RoundToInt(max);

	public void SetMinMax(float min, float max)
	{
		this.min = min;
		this.max = max;
	}

	public float RandomRange()
	{
		return UnityEngine.Random.Range(min, max);
	}

	// Inclusive of both ends, so (1, 3) gives 1, 2 or 3.
	public int RandomRangeInt()
	{
		// The float-based max + 1 bound is exclusive, so the rounded max is included.
		return UnityEngine.Random.Range(Mathf.RoundToInt(min), Mathf.RoundToInt(max) + 1);
	}

	public float Lerp(float t)
	{
		return Mathf.Lerp(min, max, t);
	}

	public float GetT(float value)
	{
		return Mathf.InverseLerp(min, max, value);
	}

	/// <summary>
	/// Maps sin(t) from -1..1 onto the range, so t 0 gives the midpoint and t π/2 gives max.
	/// </summary>
	public float Sin(float t)
	{
		return Mathf.Lerp(min, max, (Mathf.Sin(t) + 1f) * 0.5f);
	}
}
