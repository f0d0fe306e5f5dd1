/*
 * Hidden and disabled from Awake until StartEffect. While running, it sets its local z from the
 * curve at the elapsed time. When the curve's duration has passed, it hides the renderer, disables
 * itself and returns to zero.
 */
using UnityEngine;

public class DamageVignette : MonoBehaviour
{
	public Renderer Renderer;

	public AnimationCurve animationCurve;

	float startTime;


	public void StartEffect()
	{
		enabled = true;
		Renderer.enabled = true;
		startTime = Time.time;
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
			Vector3 move = Vector3.zero;
			if (Time.time - startTime < animationCurve.Duration())
			{
				move.z = animationCurve.Evaluate(Time.time - startTime);
				transform.localPosition = move;

			}
			else
			{
				Renderer.enabled = false;
				enabled = false;
			}

			transform.localPosition = move;
		}
	}
}
