/*
 * Spawns impactEffect at the reported hit point, using this object's rotation.
 */
using UnityEngine;

public class TransperantFXCollision : MonoBehaviour
{
    public GameObject impactEffect;
    public void TriggerFXCollision(ImpactInfo hitInfo)
    {
        EffectManager.SpawnEffect(impactEffect, hitInfo.point, transform.rotation, null);
    }
}
