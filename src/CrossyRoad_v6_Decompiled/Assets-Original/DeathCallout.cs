/*
 * When the linked Health dies, spawns a pooled callout at spawnTransform (or this object's own
 * transform) shifted by offest.
 */
using UnityEngine;

public class DeathCallout : MonoBehaviour
{
	public Vector3 offest = Vector3.zero;

	public Callout callout;

	public Health health;

	public Transform spawnTransform;

	private void Awake()
	{
		if (spawnTransform == null)
		{
			spawnTransform = base.transform;
		}
		health.onDeath += OnDeath;
	}

	private void OnDeath()
	{
		ObjectPoolManager.InstantiatePooled(callout, spawnTransform.position + offest, Quaternion.identity);
	}
}
