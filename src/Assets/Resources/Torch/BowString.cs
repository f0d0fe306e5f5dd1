/*
 * Stretches the bow string toward the arrow end while the trigger is held, or toward a rest point
 * otherwise, by aiming the string there and setting its local Z scale.
 */
using UnityEngine;

public class BowString : MonoBehaviour
{
    public Transform bowString, arrorEnd, defaultPoint;

    public Weapon bow;

    private void LateUpdate()
    {
        Transform endPoint = defaultPoint;
        if (bow.TriggerAction != TriggerAction.Released)
        {
            endPoint = arrorEnd;
        }

        var scale = bowString.parent.lossyScale;
        if (Mathf.Abs(scale.x) < Mathf.Epsilon)
            return;

        // Divides world distance by the parent's X scale to get local units: 0.5 units at scale
        // 0.25 gives a Z scale of 2.
        float distance = Vector3.Distance(bowString.position, endPoint.position) / Mathf.Abs(scale.x);
        if (distance < Mathf.Epsilon)
            return;

        bowString.LookAt(endPoint.position);
        bowString.localScale = new Vector3(1f, 1f, distance);
    }
}
