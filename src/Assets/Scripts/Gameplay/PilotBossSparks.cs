/*
 * Each late update turns the object to face where it was on the previous frame, so its forward
 * axis points opposite to its motion.
 */
using UnityEngine;

public class PilotBossSparks : MonoBehaviour
{
    public float speedRate = 1f;

    Vector3 lastPosition;
    public ParticleSystem particles;

    void Start()
    {
        lastPosition = transform.position;
    }

    void LateUpdate()
    {
        transform.LookAt(lastPosition);
        lastPosition = transform.position;
    }
}
