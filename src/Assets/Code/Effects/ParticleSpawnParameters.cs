/*
 * Serialized settings for one burst from a shared particle system: an offset, a rotation and an
 * emit count that is one by default.
 */
using System;
using UnityEngine;

[Serializable]
public class ParticleSpawnParameters
{
	public ParticleSystem sharedParticleSystem;

	public Vector3 offsetPosition;

	public Vector3 offsetRotation;

	public MinMaxValue emitCount = new MinMaxValue(1f, 1f);
}
