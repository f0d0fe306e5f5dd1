/*
 * Each physics step sets the rigidbody's velocity to a looping sine and cosine pattern of time
 * since level load, scaled per axis by scalar.
 */
using UnityEngine;

public class DebugMovingTarget : MonoBehaviour
{

    public Rigidbody Rigidbody;

    public Vector3 scalar = Vector3.one;

    void FixedUpdate()
    {
        Vector3 newPos = new Vector3(Mathf.Sin(Time.timeSinceLevelLoad * 3), (Mathf.Cos(Time.timeSinceLevelLoad)) * 0.5f, Mathf.Sin(Time.timeSinceLevelLoad) * 4f) * 3f;

        newPos = Vector3.Scale(newPos, scalar);

        Rigidbody.velocity = newPos;
    }
}
