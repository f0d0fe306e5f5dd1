/*
 * Gives easing curves for progress t from 0 to 1. Each one returns 0 at t 0 and 1 at t 1; for
 * example, Quadratic.Out(0.5) is 0.75.
 */
using UnityEngine;

namespace Easing
{
	public static class Sinusoidal
	{
		public static float In(float t)
		{
			return 1f - Mathf.Cos(t * Mathf.PI * 0.5f);
		}

		public static float Out(float t)
		{
			return Mathf.Sin(t * Mathf.PI * 0.5f);
		}

		public static float InOut(float t)
		{
			return 0.5f * (1f - Mathf.Cos(Mathf.PI * t));
		}
	}

	public static class Quadratic
	{
		public static float Out(float t)
		{
			return t * (2f - t);
		}
	}

	public static class Quartic
	{
		public static float In(float t)
		{
			return t * t * t * t;
		}
	}
}
