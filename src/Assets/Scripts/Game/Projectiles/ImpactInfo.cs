/*
 * Describes one hit: its impact type, point, direction, force and surface normal, plus the firing
 * weapon's projectile data. Shootable.Impact and ShootableImpactEffects read it.
 */
using UnityEngine;

public struct ImpactInfo
{
	public ImpactType type;

	public Vector3 direction;

	public float force;

	public Vector3 surfaceNormal;

	public Vector3 point;

	public float impactTime;

	public int hitDepth;

	public WeaponProjectileInfo weaponProjectileInfo;

	public static ImpactInfo GetDefault()
	{
		ImpactInfo result = default(ImpactInfo);
		result.type = ImpactType.Bullet;
		result.direction = Vector3.forward;
		result.force = 0f;
		result.surfaceNormal = Vector3.up;
		result.point = Vector3.zero;
		result.impactTime = 0f;
		result.hitDepth = 0;
		result.weaponProjectileInfo = default(WeaponProjectileInfo);
		result.weaponProjectileInfo.Initialise();
		return result;
	}

	/// <summary>
	/// Restores GetDefault's values in place so an existing instance can be reused;
	/// weaponProjectileInfo is re-initialised rather than replaced.
	/// </summary>
	public void Reset()
	{
		type = ImpactType.Bullet;
		direction = Vector3.forward;
		force = 0f;
		surfaceNormal = Vector3.up;
		point = Vector3.zero;
		impactTime = 0f;
		hitDepth = 0;
		weaponProjectileInfo.Initialise();
	}
}
