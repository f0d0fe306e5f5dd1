using UnityEngine;

// A white full-screen flash in front of the hero camera; its opacity follows the curve.
public class ScreenFlashVignette : MonoBehaviour
{
	public Renderer Renderer;

	public AnimationCurve animationCurve;

	Color white = Color.white;

	float startTime;

	public void StartEffect()
	{
		enabled = true;
		Renderer.enabled = true;
		startTime = Time.time;
		Update();
	}

	void Awake()
	{
		Renderer.enabled = false;
		enabled = false;
	}

	void Update()
	{
		if (Renderer.enabled)
		{
			float time = Time.time - startTime;
			if (time < animationCurve.Duration())
			{
				white.a = animationCurve.Evaluate(time);
				Renderer.material.SetColor(Constants.ShaderProperties.ColourId, white);
			}
			else
			{
				Renderer.enabled = false;
				enabled = false;
			}
		}
	}
}
