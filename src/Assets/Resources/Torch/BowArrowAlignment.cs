/*
 * Turns the arrow to face the bow's position each frame while the arrow is active.
 */
using UnityEngine;

public class BowArrowAlignment : MonoBehaviour
{
    public Transform arrow, bow;

    private void LateUpdate()
    {
        if (arrow.gameObject.activeSelf)
            arrow.LookAt(bow.position);
    }
}
