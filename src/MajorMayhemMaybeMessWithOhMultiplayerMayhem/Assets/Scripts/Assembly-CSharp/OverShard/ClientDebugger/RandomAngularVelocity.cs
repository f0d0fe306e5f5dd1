/*
 * On start, changes the Rigidbody's angular velocity by a random vector of length up to
 * maxVelocity.
 */
using System;
using UnityEngine;

public class RandomAngularVelocity : MonoBehaviour
{
	private void Start()
	{
		base.GetComponent<Rigidbody>().AddTorque(UnityEngine.Random.insideUnitSphere * this.maxVelocity, ForceMode.VelocityChange);
	}

	private float maxVelocity = 1f;
}
