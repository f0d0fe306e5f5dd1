/*
 * Sizes a flat box collider to the linked menu element's bounds and follows later size changes.
 */
using UnityEngine;

public class ScrollingMenuElementColliderBounds : MonoBehaviour
{

    public Vector3 padding = Vector3.zero;
    public BoxCollider boundsCollider;
    public ScrollingMenuElement menuElement;

    void Start()
    {
        // Subscribing before the first resize keeps the collider in sync from the start; z stays
        // thin, at 0.1 plus padding.z.
        menuElement.onDimensionsChanged += ResizeCollider;
        ResizeCollider(menuElement);
    }

    private void ResizeCollider(ScrollingMenuElement item)
    {
        Vector3 s = menuElement.GetDimensions();
        s.z = 0.1f;
        boundsCollider.size = s + padding;
        boundsCollider.center = menuElement.GetCenter();
    }
}
