/*
 * Describes one wearable hero part: its material, mesh, avatar, wig slot, audio, attach point,
 * renderers and effects. Attach parents the piece to a bone and resets its local transform.
 * SpawnFlyOffEffect first fires the optional objective event, then spawns a pooled copy of the
 * fly-off prefab, sets its physics and optionally swaps its mesh and material. The Hero overload
 * works out the spawn point and launch velocity from the hero.
 */
using UnityEngine;

public class ArmourPiece : MonoBehaviour
{
	[Header("Visuals")]
	public Material material;

	public Mesh heroMesh;

	public HeroAvatar heroAvatar;

	public WigId wigId;

	[Header("Audio")]
	public HeroAudio heroAudio;

	[Header("Attach Point")]
	public HeroAttachPointId attachPoint;

	public Renderer[] renderers;

	[Header("Effects")]
	public GameObject impactEffect;

	public GameObject flyOffEffect;

	public Mesh customFlyOffMesh;

	public Material customFlyOffMaterial;

	public HeroAttachPointId flyFromSpawnPoint;

	public string flyOffObjective = "";

	public void Attach(Transform attachTransform)
	{
		Attach(attachTransform, Vector3.zero);
	}

	public void Attach(Transform attachTransform, Vector3 localPosition)
	{
		// Scale and rotation are reset after reparenting, so the piece takes on the parent's scale
		// and orientation rather than keeping its own.
		base.transform.parent = attachTransform;
		base.transform.localScale = Vector3.one;
		base.transform.localRotation = Quaternion.identity;
		base.transform.localPosition = localPosition;
	}

	public void ShowAttachment(bool show)
	{
		base.gameObject.SetActive(show);
	}

	public GameObject SpawnFlyOffEffect(Transform spawn, Vector3 velocity, bool isKinematic)
	{
		// The objective event fires with value 1 even when there is no fly-off prefab and the
		// method returns null.
		if (!string.IsNullOrEmpty(flyOffObjective))
		{
			Objective.TriggerObjectiveEvent(flyOffObjective, 1f);
		}
		if (flyOffEffect != null)
		{
			GameObject gameObject = ObjectPoolManager.InstantiatePooled(flyOffEffect, spawn.position, spawn.rotation);
			Rigidbody body = gameObject.GetComponent<Rigidbody>();
			if (body != null)
			{
				body.isKinematic = isKinematic;
				if (!isKinematic)
				{
					// VelocityChange adds the vector directly as velocity and ignores the body's
					// mass.
					body.AddForce(velocity, ForceMode.VelocityChange);
					// Adds a random spin of 10 radians per second around a random axis.
					body.angularVelocity = Random.onUnitSphere * 10f;
				}
			}
			if (customFlyOffMesh != null)
			{
				MeshFilter meshFilter = gameObject.GetComponent<MeshFilter>();
				if (meshFilter != null)
				{
					meshFilter.mesh = customFlyOffMesh;
				}
				MeshCollider meshCollider = gameObject.GetComponent<MeshCollider>();
				if (meshCollider != null)
				{
					// The collider is given the shared mesh, so physics matches the swapped visual
					// mesh.
					meshCollider.sharedMesh = customFlyOffMesh;
				}
			}
			if (customFlyOffMaterial != null)
			{
				Renderer effectRenderer = gameObject.GetComponent<Renderer>();
				if (effectRenderer != null)
				{
					effectRenderer.sharedMaterial = customFlyOffMaterial;
				}
			}
			return gameObject;
		}
		return null;
	}

	public void SpawnFlyOffEffect(Hero hero)
	{
		// The launch goes up and away from the hero's facing. With forward (0,0,1), the velocity
		// is (0,3,-3), about 4.24 units per second.
		SpawnFlyOffEffect(hero.GetAttachPoint(flyFromSpawnPoint), (Vector3.up - hero.transform.forward) * 3f, isKinematic: false);
	}
}
