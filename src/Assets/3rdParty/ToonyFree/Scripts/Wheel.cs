/*
 * Spins this object about its local X axis as if it were a wheel rolling over the distance moved
 * since last frame, plus the scaled global movement vector.
 */
using UnityEngine;

public class Wheel : MonoBehaviour
{
    public float radius = 1f;
    float inverseWheelLength = 1f;
    Vector3 lastPosition = Vector3.zero;

    void Start()
    {
        lastPosition = transform.position;
    }

    void Update()
    {
        // Angle per unit distance is 360 over the circumference: with radius 1, moving 0.5 units
        // turns about 28.6 degrees.
        inverseWheelLength = 1f / (radius * Mathf.PI * 2f);

        Vector3 forward = lastPosition - transform.position + GlobalSettings.GlobalMovement * Time.deltaTime;
        // Motion along the axle (right) is scaled down by one minus its alignment, so sideways
        // sliding adds little spin.
        float rotateDelta = ((1f - Vector3.Dot(transform.right, forward.normalized)) * forward).magnitude;

        float degrees = 360f * rotateDelta * inverseWheelLength;
        // The sign is taken from the horizontal direction perpendicular to the axle.
        degrees *= -Mathf.Sign(Vector3.Dot(forward.normalized, Vector3.Cross(transform.right, Vector3.up)));

        transform.Rotate(new Vector3(degrees, 0, 0), Space.Self);

        lastPosition = transform.position;
    }
}
