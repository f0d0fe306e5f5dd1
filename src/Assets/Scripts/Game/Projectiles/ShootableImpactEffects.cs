/*
 * Picks the visual effect for a hit by impact type and spawns it at the impact point, facing along
 * the surface normal.
 */
using UnityEngine;

public class ShootableImpactEffects : MonoBehaviour
{
	public GameObject genericImpactEffect;

	public GameObject bulletImpactEffect;

	public GameObject explosionImpactEffect;

	public GameObject plasmaImpactEffect;

	public GameObject lightningImpactEffect;

	public GameObject flameImpactEffect;

	public GameObject projectileImpactEffect;

	public EffectDefinition genericImpact;

	public EffectDefinition bulletImpact;

	public EffectDefinition explosionImpact;

	public EffectDefinition plasmaImpact;

	public EffectDefinition lightningImpact;

	public EffectDefinition flameImpact;

	public EffectDefinition projectileImpact;

	/// <summary>
	/// An EffectDefinition is preferred over a prefab when both are set for a type. Types with
	/// neither, including any type not listed in the switch, fall back to the generic pair, again
	/// definition first. Flame never spawns anything.
	/// </summary>
	public void SpawnImpactEffect(ImpactInfo impactInfo)
	{
		GameObject effect = null;
		EffectDefinition effect2 = null;
		switch (impactInfo.type)
		{
		case ImpactType.Bullet:
		{
			effect = bulletImpactEffect;
			effect2 = bulletImpact;
			break;
		}
		case ImpactType.Explosion:
		{
			effect = explosionImpactEffect;
			effect2 = explosionImpact;
			break;
		}
		case ImpactType.Plasma:
		{
			effect = plasmaImpactEffect;
			effect2 = plasmaImpact;
			break;
		}
		case ImpactType.Lightning:
		{
			effect = lightningImpactEffect;
			effect2 = lightningImpact;
			break;
		}
		case ImpactType.Flame:
		{
			effect = null;
			effect2 = null;
			break;
		}
		case ImpactType.Pin:
		{
			effect = projectileImpactEffect;
			effect2 = projectileImpact;
			break;
		}
		}
		if (effect2 == null && effect == null && impactInfo.type != ImpactType.Flame)
		{
			effect2 = genericImpact;
		}
		// This is checked again so the generic prefab is used only when there is no generic
		// definition.
		if (effect2 == null && effect == null && impactInfo.type != ImpactType.Flame)
		{
			effect = genericImpactEffect;
		}
		if (effect2 != null)
		{
			// LookRotation points the effect's forward axis along the surface normal.
			InstantiateEffect(effect2, impactInfo.point, Quaternion.LookRotation(impactInfo.surfaceNormal));
		}
		else if ((bool)effect)
		{
			InstantiateEffect(effect, impactInfo.point, Quaternion.LookRotation(impactInfo.surfaceNormal));
		}
	}

	/// <summary>
	/// Both overloads skip null, so a missing entry spawns nothing.
	/// </summary>
	private void InstantiateEffect(EffectDefinition impactEffect, Vector3 position, Quaternion rotation)
	{
		if (impactEffect != null)
		{
			EffectManager.SpawnEffect(impactEffect, position, rotation);
		}
	}

	private void InstantiateEffect(GameObject impactEffect, Vector3 position, Quaternion rotation)
	{
		if (impactEffect != null)
		{
			EffectManager.SpawnEffect(impactEffect, position, rotation);
		}
	}
}
