using UnityEngine;
public class CollisionEffect : MonoBehaviour
{
  public GameObject collisionEffect;

  public void OnCollisionEnter(Collision collision)
  {
    EffectManager.SpawnEffect(collisionEffect, transform.position, Quaternion.identity);
  }
}
