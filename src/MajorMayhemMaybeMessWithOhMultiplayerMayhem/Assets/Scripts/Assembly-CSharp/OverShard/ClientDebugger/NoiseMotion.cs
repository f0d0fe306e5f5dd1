/*
 * Offsets the local position from where it was at Awake by Perlin noise times amplitude. The noise
 * advances on unscaled time, so changing timeScale does not freeze it.
 */
using UnityEngine;

public class NoiseMotion : MonoBehaviour
{
	private void Awake()
	{
		this.initialPosition = base.transform.localPosition;
	}

	private Vector3 Noise()
	{
		return PerlinNoise.NoiseVector3D(this.time) * this.amplitude;
	}

	private void Update()
	{
		this.time += Time.unscaledDeltaTime * this.frequency;
		base.transform.localPosition = this.initialPosition + this.Noise();
	}

	public float amplitude;

	public float frequency;

	private Vector3 initialPosition;

	private float time;
}
