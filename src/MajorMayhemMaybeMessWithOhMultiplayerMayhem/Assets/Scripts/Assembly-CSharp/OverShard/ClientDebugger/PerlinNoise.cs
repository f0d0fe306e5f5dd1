/*
 * Wraps Mathf.PerlinNoise to build vectors whose components each lie roughly between 0 and 1. Each
 * axis samples a different line of the noise plane, so the components vary independently.
 */
using UnityEngine;

public static class PerlinNoise
{
	public static Vector3 NoiseVector3D(float sample)
	{
		return PerlinNoise.NoiseVector3D(Vector3.one * sample);
	}

	public static Vector3 NoiseVector3D(Vector3 sample)
	{
		Vector3 one = Vector3.one;
		one.x *= Mathf.PerlinNoise(sample.x, 0f);
		one.y *= Mathf.PerlinNoise(0f, sample.y);
		one.z *= Mathf.PerlinNoise(sample.z, sample.z);
		return one;
	}

	public static Vector3 NoiseVector2D(float sample)
	{
		// The Vector2 widens to a Vector3 with z set to 0, so this call goes through the 3D
		// overload.
		return PerlinNoise.NoiseVector3D(Vector2.one * sample);
	}

	public static Vector2 NoiseVector2D(Vector2 sample)
	{
		Vector2 one = Vector2.one;
		one.x *= Mathf.PerlinNoise(sample.x, 0f);
		one.y *= Mathf.PerlinNoise(0f, sample.y);
		return one;
	}

	public static float Noise(float sample)
	{
		return Mathf.PerlinNoise(sample, 0f);
	}
}
