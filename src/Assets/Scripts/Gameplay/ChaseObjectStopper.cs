/*
 * Stops any ChaseObject found on or above the colliding object when it hits this collider.
 */
using UnityEngine;

public class ChaseObjectStopper : MonoBehaviour
{
    void OnCollisionEnter(Collision collision)
    {
        ChaseObject chaseObject = collision.gameObject.GetComponentInParents<ChaseObject>(true);
        if (chaseObject)
        {
            chaseObject.StopChase();
        }
    }
}
