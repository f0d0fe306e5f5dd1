/*
 * Fades a white overlay in and out using real time, so Time.timeScale does not affect it. The
 * blend state is static and shared by every instance. BlendOn and BlendOff start a linear ramp
 * toward 1 or 0. Update advances that ramp, maps it through blendCurve to the alpha, and disables
 * the renderer at or below 0.0001.
 */
using UnityEngine;

public class FlashToWhiteUI : MonoBehaviour
{
	public Renderer Renderer;

	public AnimationCurve blendCurve;

	private Color white = Color.white;

	private static float blendStartTime = 0f;

	private static float blendEndTime = 0f;

	private static float targetValue = 0f;

	private static float startValue = 0f;

	private static float currentValue = 0f;

	public static void BlendOn(float duration)
	{
		// Starting from currentValue lets a blend that is reversed midway continue smoothly. For
		// example, BlendOff called at 0.6 ramps from 0.6 down to 0.
		startValue = currentValue;
		targetValue = 1f;
		blendStartTime = Time.realtimeSinceStartup;
		blendEndTime = blendStartTime + duration;
	}

	public static void BlendOff(float duration)
	{
		startValue = currentValue;
		targetValue = 0f;
		blendStartTime = Time.realtimeSinceStartup;
		blendEndTime = blendStartTime + duration;
	}

	private void Update()
	{
		float time = Mathf.InverseLerp(blendStartTime, blendEndTime, Time.realtimeSinceStartup);
		currentValue = Mathf.Lerp(startValue, targetValue, time);
		float num = blendCurve.Evaluate(currentValue);
		bool enabled = num > 0.0001f;
		Renderer.enabled = enabled;
		if (enabled)
		{
			white.a = num;
			Renderer.material.SetColor(Constants.ShaderProperties.ColourId, white);
		}
	}
}
