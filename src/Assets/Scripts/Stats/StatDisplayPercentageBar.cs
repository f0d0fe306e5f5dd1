using UnityEngine;

public class StatDisplayPercentageBar : StatDisplayBase 
{
	public StatID max;
	public Renderer scale;
	public float blendTime = 1.0f;

	float displayedValue = float.NaN;
	float displayedValue2 = float.NaN;

	float startBlend;
	float targetValue;
	float previousValue;

	override public void UpdateText(float newValue, float previousValue, float targetValue)
	{
		float max = StatCounter.GetStatCounter(this.max).FloatValue;

		// Get text.
		if (!float.IsNaN(displayedValue) && displayedValue == newValue && !float.IsNaN(displayedValue2) && displayedValue2 == max)
			return;		// displayValue could be NaN from a manual stat counter change without notification to the display event.

		displayedValue = newValue;
		displayedValue2 = max;
		float percent = displayedValue / displayedValue2;

		scale.transform.localScale = new Vector3(percent, 1, 1);

		OnDisplayChanged(newValue, previousValue, targetValue);
	}
	
	override public void SetText(float newValue)
	{
		targetValue = newValue;
		previousValue = newValue;

		UpdateText(targetValue, previousValue, targetValue);
	}

	override public void UpdateText(StatCounter statCounter, float oldValue, float newValue)
	{
		targetValue = newValue;

		// I store the previous blend start value so I don't keep recalculating this and losing massive advances in counting thanks to a fast
		// timer and insignificant value changes.
		if (!float.IsNaN(displayedValue))
			previousValue = displayedValue;
		else
			previousValue = targetValue;

		// Check for instant.
		if (blendTime == 0)
		{
			UpdateText(targetValue, previousValue, targetValue);
			return;
		}

		// Start blend.
		startBlend = Time.realtimeSinceStartup;
	}

	void Update()
	{
		float useT = Mathf.InverseLerp(startBlend, startBlend + blendTime, Time.realtimeSinceStartup);

		if (blendTime <= 0)
			useT = 1;

		UpdateText(Mathf.Lerp(previousValue, targetValue, Easing.Sinusoidal.Out(useT)), previousValue, targetValue);
	}
}
