/*
 * Pushes every rigidbody touching this object, at each contact point on collision enter and on
 * every stay, so the body is dragged along with the global movement and pressed back along the
 * contact normal.
 */
using UnityEngine;

public class EnvironmentTileCollision : MonoBehaviour 
{
    void OnCollisionStay(Collision collision)
    {
        Collide(collision);
    }
    void OnCollisionEnter(Collision collision)
    {
        Collide(collision);
    }

    void Collide(Collision collision)
    {
        for(int i = 0; i < collision.contacts.Length; i++)
        {
            if(collision.contacts[i].otherCollider.attachedRigidbody != null)
            {
                // The push is the gap between global movement and the body's velocity, plus a
                // shove against the normal scaled by global speed. It is applied as a velocity
                // change scaled by deltaTime times 6, so the body closes the gap over several
                // frames.
                Vector3 dir = GlobalSettings.GlobalMovement - collision.contacts[i].otherCollider.attachedRigidbody.velocity;
                dir += -collision.contacts[i].normal * GlobalSettings.GlobalMovement.magnitude;

                collision.contacts[i].otherCollider.attachedRigidbody.AddForceAtPosition(dir * Time.deltaTime * 6f, collision.contacts[i].point, ForceMode.VelocityChange);
            }
        }
    }
}
