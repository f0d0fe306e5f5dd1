using UnityEngine;

public class EnemyBulletInterceptor : MonoBehaviour
{

    public void OnTriggerEnter(Collider collider)
    {
        EnemyBullet enemyBullet = collider.gameObject.GetComponent<EnemyBullet>();
        if (enemyBullet != null)
        {
            enemyBullet.Detonate();
        }
    }

    //this does nothing, but needs to be defined to allow for proper functionality of the RJSoftCollider, can't do message(DONTREQUIRE) on calling from soft collider due to this expecting to recieve a message
    public void TriggerFXCollision(ImpactInfo info)
    {

    }
}
