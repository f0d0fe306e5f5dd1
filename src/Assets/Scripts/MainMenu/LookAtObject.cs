/*
 * Turns the object to face a target, found by tag when none is assigned. It runs every frame in
 * play mode and on each gizmo draw in the editor.
 */
using UnityEngine;

public class LookAtObject : MonoBehaviour
{
    public string targetTag = "UICamera";
    public GameObject target;
    public bool reverse;

    public void Awake()
    {
        if (!Application.isPlaying)
        {
            return;
        }

        if (target == null && targetTag != "")
        {
            target = CachedUniqueTagObjectMap.GetObject(targetTag);
        }

        Update();
    }

    void OnEnable()
    {
    }

    void OnDrawGizmos()
    {
        if (!Application.isPlaying)
        {
            Update();
        }
    }

    public void Update()
    {
        if (!enabled || target == null)
        {
            return;
        }

        if (reverse)
        {
            // Looks at the point mirrored through this object's position, so forward points
            // straight away from the target.
            transform.LookAt(transform.position - (target.transform.position - transform.position));
        }
        else
        {
            transform.LookAt(target.transform);
        }
    }
}
