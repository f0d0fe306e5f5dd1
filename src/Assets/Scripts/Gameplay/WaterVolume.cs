/*
 * Spawns splash effects where colliders enter, and also where they exit when effectOnStay is set.
 * A horizontal volume places the splash at surface height, and any other volume uses the nearest
 * point on its bounds. An entering non-kinematic body has its x velocity pulled toward the global
 * movement. If it is falling, it also gets an upward bounce.
 */
using UnityEngine;

public class WaterVolume : MonoBehaviour
{
    public GameObject splashEffect;
    public Vector3 splashEffectOffset;
    public Collider waterVolume;
    public MinMaxValue waterBounceSpeed = new MinMaxValue(5, 20);
    public float waterBounceMax = 0.75f;
    public float waterDragSpeed = 0.5f;
    public bool horizontalWaterVolume = true;
    public bool effectOnStay;

    /// <summary>
    /// Stays false until the first Update, so entries before the first frame make no splash.
    /// </summary>
    private bool canTrigger;

    private void Update()
    {
        canTrigger = true;
    }

    public void OnTriggerExit(Collider other)
    {
        if (effectOnStay)
        {
            Vector3 splashPosition = other.bounds.center;

            if (horizontalWaterVolume)
            {
                splashPosition.y = waterVolume.bounds.max.y;
            }
            else
            {
                splashPosition = waterVolume.bounds.ClosestPoint(splashPosition);
            }

            EffectManager.SpawnEffect(splashEffect, splashPosition + splashEffectOffset, Quaternion.identity, null);
        }
    }

    public void OnTriggerEnter(Collider other)
    {
        if (!canTrigger)
        {
            return;
        }

        Vector3 splashPosition = other.bounds.center;

        if (horizontalWaterVolume)
        {
            splashPosition.y = waterVolume.bounds.max.y;
        }
        else
        {
            splashPosition = waterVolume.bounds.ClosestPoint(splashPosition);
        }

        EffectManager.SpawnEffect(splashEffect, splashPosition + splashEffectOffset, Quaternion.identity, null);

        if (other.attachedRigidbody != null && other.attachedRigidbody.isKinematic == false)
        {
            Vector3 velocity = other.attachedRigidbody.velocity;
            // Only the x component is kept for the drag comparison.
            velocity.y = 0;
            velocity.z = 0;

            float dragForce = waterDragSpeed;
            // Example: drag 0.5, global movement (10, 0, 0) and body x velocity 4 adds 3 to x,
            // giving 7.
            other.attachedRigidbody.AddForceAtPosition((GlobalSettings.GlobalMovement - velocity) * dragForce, splashPosition, ForceMode.VelocityChange);

            velocity = other.attachedRigidbody.velocity;
            velocity.y = 0;
            velocity.z = 0;

            Vector3 exitSpeed = other.attachedRigidbody.velocity;
            if (exitSpeed.y < 0)
            {
                // The bounce factor comes from waterBounceSpeed.GetT of the horizontal speed gap
                // that is left.
                float speed = waterBounceSpeed.GetT((GlobalSettings.GlobalMovement - velocity).magnitude);
                // Example: falling at 4 with factor 0.5 and waterBounceMax 0.75 adds 4 * 2 * 0.5 *
                // 0.75 = 3, so y goes from -4 to -1.
                other.attachedRigidbody.AddForce(Vector3.up * Mathf.Abs(exitSpeed.y) * 2f * speed * waterBounceMax, ForceMode.VelocityChange);
            }
        }
    }
}
