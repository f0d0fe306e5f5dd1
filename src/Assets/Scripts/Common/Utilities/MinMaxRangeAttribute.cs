/*
 * A property attribute that only stores the two limits passed to it.
 */
using UnityEngine;

public class MinMaxRangeAttribute : PropertyAttribute
{
	public float minLimit;

	public float maxLimit;

	public MinMaxRangeAttribute(float minLimit, float maxLimit)
	{
		this.minLimit = minLimit;
		this.maxLimit = maxLimit;
	}
}
