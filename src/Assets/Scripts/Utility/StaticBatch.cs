/*
 * In Awake, combines the meshes under this object for static batching.
 */
using UnityEngine;

public class StaticBatch : MonoBehaviour
{
    void Awake()
    {
        StaticBatchingUtility.Combine(this.gameObject);
    }
}
