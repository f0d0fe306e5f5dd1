/*
 * At start, zeroes the rigidbody's velocity and puts it to sleep. If none is assigned, it falls
 * back, with a warning, to a Rigidbody on the same object.
 */
using UnityEngine;

public class RigidbodySleep : MonoBehaviour
{
    public Rigidbody Rigidbody;

    void Start()
    {
        if (Rigidbody == null)
        {
            Debug.LogWarning(gameObject.name + " GetComponent<Rigidbody>()", gameObject);
            Rigidbody = GetComponent<Rigidbody>();
        }

        if (Rigidbody != null)
        {
            Rigidbody.velocity = Vector3.zero;
            Rigidbody.Sleep();
        }
    }
}
