/*
 * Passes Unity's OnCollisionEnter on this object to the onCollisionEnter delegate, when a handler
 * is set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RigidbodyEvents : MonoBehaviour
{
	public Action<Collision> onCollisionEnter;

	private void OnCollisionEnter(Collision collision)
	{
		if (onCollisionEnter != null)
		{
			onCollisionEnter(collision);
		}
	}
}
