/*
 * Attribute holding minimum and maximum limits, with optional labels for each end, for a property
 * drawer to read; the two-argument constructor leaves both labels null.
 */
using UnityEngine;

public class AdvancedRangeAttribute : PropertyAttribute {

	public float minLimit;
	public float maxLimit;

	public string minLabel;
	public string maxLabel;

	public AdvancedRangeAttribute(float minLimit, float maxLimit, string minLabel, string maxLabel) {
		
		this.minLimit = minLimit;
		this.maxLimit = maxLimit;
		
		this.minLabel = minLabel;
		this.maxLabel = maxLabel;
	}

	public AdvancedRangeAttribute(float minLimit, float maxLimit) {
		
		this.minLimit = minLimit;
		this.maxLimit = maxLimit;
	}
}
