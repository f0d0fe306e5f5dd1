/*
 * Outcome of Shootable.Impact: the damage and force dealt, the triggering ImpactInfo, and the
 * victim's life state.
 */
using UnityEngine;

public struct ImpactResult
{
	public float damage;

	public float force;

	public ImpactInfo impactInfo;

	public bool wasKilled;

	public bool isAlive;

	public VictomType victomType;

	/// <summary>
	/// Stays false for results that Impact returns early.
	/// </summary>
	public bool IsValid => victomType != VictomType.None;

	public ImpactResult(ImpactInfo impact)
	{
		victomType = VictomType.None;
		isAlive = false;
		wasKilled = false;
		impactInfo = impact;
		damage = 0f;
		force = 0f;
	}
}
