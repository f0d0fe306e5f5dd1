/*
 * Lays out a list of elements inside a drag-scroll area, one after another along the scroll axis.
 * Elements marked canStack are grouped into centred rows up to maxWidth. Initialise subscribes to
 * each element's focus and size events. Size changes set a flag, and LateUpdate lays everything
 * out again once. Each layout pass also hands the scroller its scroll limits and, optionally, one
 * landing point per row. Focus changes unfocus the old element, lay out again, and can scroll the
 * new element into view. LateUpdate also moves an optional scrollbar to match the scroll position.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScrollingMenu : MonoBehaviour
{
    public float maxWidth = 10f;
    public bool setItemsAsAnchorPoints = true;

    List<ScrollingMenuElement> elements = new List<ScrollingMenuElement>();
    List<ScrollingMenuElement> rowElements = new List<ScrollingMenuElement>();
    List<Vector3> rowSpacing = new List<Vector3>();

    public UIDragScroll dragScroll;

    public bool centerOnFocusedElement = false;

    public MinMaxValue scrollBarLimits;
    public Transform scrollBar;

    /// <summary>
    /// Handlers are removed before destroying, so removed elements can no longer reach this menu.
    /// DeleteElements destroys the objects, while HideElements only deactivates them and keeps
    /// them.
    /// </summary>
    public void DeleteElements()
    {
        for (int i = 0; i < elements.Count; i++)
        {
            elements[i].onDimensionsChanged -= OnElememtDimensionsChanged;
            elements[i].onFocus -= OnElementFocused;
            Destroy(elements[i].gameObject);
        }

        elements.Clear();
        focusedElement = null;
    }

    public void HideElements()
    {
        for (int i = 0; i < elements.Count; i++)
        {
            elements[i].onDimensionsChanged -= OnElememtDimensionsChanged;
            elements[i].onFocus -= OnElementFocused;
            elements[i].gameObject.SetActive(false);
        }

        elements.Clear();
        focusedElement = null;
    }

    public Vector3 GetDimentions(ScrollingMenuElement element)
    {
        return element.GetDimensions(); ;
    }

    /// <summary>
    /// Gives the pivot offset that puts the element's minimum corner at the layout position.
    /// Example: dimensions (4,2,0) with centre (1,0,0) give (-2,-1,0) - (1,0,0) = (-3,-1,0).
    /// GetEndOffset gives the matching offset for the maximum corner.
    /// </summary>
    public Vector3 GetStartOffset(ScrollingMenuElement element)
    {
        Vector3 offsetFromPivot = Vector3.zero;

        offsetFromPivot = element.GetCenter();

        Vector3 startingOffsetTemp = GetDimentions(element) * -0.5f - offsetFromPivot;

        return startingOffsetTemp;
    }

    public Vector3 GetEndOffset(ScrollingMenuElement element)
    {
        Vector3 offsetFromPivot = Vector3.zero;

        offsetFromPivot = element.GetCenter();

        Vector3 startingOffsetTemp = GetDimentions(element) * 0.5f - offsetFromPivot;

        return startingOffsetTemp;
    }

    public void Initialise(ScrollingMenuElement[] newElements)
    {
        elements.AddRange(newElements);
        CompleteInitialisation();
    }

    public void Initialise(List<ScrollingMenuElement> newElements)
    {
        elements.AddRange(newElements);
        CompleteInitialisation();
    }

    /// <summary>
    /// Handlers are removed before being added again, so an element passed in twice, or initialised
    /// again, is still subscribed only once.
    /// </summary>
    void CompleteInitialisation()
    {
        for (int i = 0; i < elements.Count; i++)
        {
            elements[i].parentMenu = this;

            elements[i].onDimensionsChanged -= OnElememtDimensionsChanged;
            elements[i].onFocus -= OnElementFocused;

            elements[i].onDimensionsChanged += OnElememtDimensionsChanged;
            elements[i].onFocus += OnElementFocused;
        }

        UpdateElementPositions();
    }

    /// <summary>
    /// Works out the element's upper edge, localPosition - start offset, and compares it in
    /// contents space with the visible area's upper edge. Subtracting contents.localPosition moves
    /// the visible area into that space. A buffer of 0.5 widens the extents by half.
    /// </summary>
    public bool IsOffTheTop(ScrollingMenuElement element, float buffer = 0)
    {
        return (element.transform.localPosition - GetStartOffset(element)).y >  (- dragScroll.contents.localPosition + dragScroll.visiableArea.center + dragScroll.visiableArea.extents * (1 + buffer)).y;
    }

    public bool IsOffTheBottom(ScrollingMenuElement element, float buffer = 0)
    {
        return (element.transform.localPosition - GetEndOffset(element)).y < (-dragScroll.contents.localPosition + dragScroll.visiableArea.center - dragScroll.visiableArea.extents * (1 + buffer)).y;
    }

    /// <summary>
    /// Both tests are made before any blending, so the element only moves the scroller when it lies
    /// outside the visible area.
    /// </summary>
    public void CenterOnElement(ScrollingMenuElement element)
    {
        bool offTop = IsOffTheTop(element);
        bool offBottom = IsOffTheBottom(element);

        if (offTop)
        {
            dragScroll.BlendToPosition(-(element.transform.localPosition - GetStartOffset(element)));
        }

        if (offBottom)
        {
            dragScroll.BlendToPosition(-element.transform.localPosition - GetEndOffset(element) - dragScroll.visiableArea.extents);
        }
    }

    ScrollingMenuElement focusedElement = null;

    public ScrollingMenuElement FocusElement
    {
        get
        {
            return focusedElement;
        }
    }

    /// <summary>
    /// The layout runs again because focusing may change an element's size. The old element is not
    /// unfocused when it is focused a second time.
    /// </summary>
    public void OnElementFocused(ScrollingMenuElement element)
    {
        if (focusedElement != element && focusedElement != null)
        {
            focusedElement.Unfocus();
        }

        focusedElement = element;

        UpdateElementPositions();

        if (centerOnFocusedElement)
        {
            CenterOnElement(element);
        }
    }

    bool updateElements = false;

    /// <summary>
    /// Only sets a flag. LateUpdate then lays out once, however many elements changed in that
    /// frame.
    /// </summary>
    public void OnElememtDimensionsChanged(ScrollingMenuElement element)
    {
        updateElements = true;
    }

    public void LateUpdate()
    {
        if (updateElements)
        {
            UpdateElementPositions();
        }

        if (scrollBar != null)
        {
            // The scroll position is mapped into 0..1 between the lower and upper limits, then
            // inverted. Example: limits 0 and 10 with the scroll at 2.5 give 0.25, so 0.75 is
            // passed to scrollBarLimits.Lerp.
            float lerp = Mathf.InverseLerp(dragScroll.useLowerScrollLimit.y, dragScroll.useUpperScrollLimit.y, dragScroll.GetCurrentScrollPosition().y);

            Vector3 nextPos = scrollBar.localPosition;
            nextPos.y = scrollBarLimits.Lerp(1 - lerp);
            scrollBar.localPosition = nextPos;
        }
    }

    /// <summary>
    /// A menu with no elements returns at once, leaving the flag and the scroll limits as they
    /// were.
    /// </summary>
    public void UpdateElementPositions()
    {
        if (elements.Count == 0)
        {
            return;
        }

        updateElements = false;

        // compensate for origin offsets
        // compensate for space taken
        Vector3 position = Vector3.zero;

        // A default Bounds sits at the origin with zero size, so the scroll limits always include
        // the origin.
        Bounds gridBounds = new Bounds();

        List<Vector3> releasePoints = new List<Vector3>();

        for (int i = 0; i < elements.Count; i++)
        {
            if (!elements[i].IsActive())
            {
                elements[i].gameObject.SetActive(true);
            }

            rowElements.Clear();
            rowSpacing.Clear();

            Transform tran = elements[i].GetTransform();
            tran.parent = dragScroll.contents;

            // Only the scroll-axis parts of the offset are used, so on a vertical axis (0,1,0) x
            // stays at the running position's x. The element's upper edge lands exactly on the
            // running position.
            Vector3 offset = GetStartOffset(elements[i]);

            offset.x *= dragScroll.scrollAxis.x;
            offset.y *= dragScroll.scrollAxis.y;
            offset.z *= dragScroll.scrollAxis.z;
            tran.localPosition = position + offset;
            tran.localRotation = Quaternion.identity;
            tran.localScale = Vector3.one;

            // Scrolling the contents to minus this position brings this element, or this row, to
            // the origin.
            releasePoints.Add(-position);

            Vector3 dimentions = GetDimentions(elements[i]);
            dimentions.x *= dragScroll.scrollAxis.x;
            dimentions.y *= dragScroll.scrollAxis.y;
            dimentions.z *= dragScroll.scrollAxis.z;

            float rowWidth = 0;

            // Later active elements join the row while they can stack and the total width stays
            // within maxWidth. An element that cannot stack, or one that would overflow, ends the
            // row. Inactive elements are passed over.
            if (elements[i].canStack)
            {
                rowElements.Add(elements[i]);
                Vector3 spacing = elements[i].GetDimensions();
                rowSpacing.Add(spacing);
                rowWidth += spacing.x;

                for (int j = i + 1; j < elements.Count; j++)
                {
                    if (elements[j].IsActive())
                    {
                        if (!elements[j].canStack)
                        {
                            break;
                        }

                        spacing = elements[j].GetDimensions();

                        if (rowWidth + spacing.x > maxWidth)
                        {
                            break;
                        }
                        else
                        {
                            rowSpacing.Add(spacing);
                            rowElements.Add(elements[j]);
                            rowWidth += spacing.x;

                            Transform nextTran = elements[j].GetTransform();
                            nextTran.parent = dragScroll.contents;

                            nextTran.localPosition = position + GetStartOffset(elements[j]);

                            i = j;// element taken skip to the next one
                        }
                    }
                }

                // Centres the row on x = 0. Example: widths 2 and 4 give rowWidth 6, so startPos
                // runs -3, then -2 (first x), -1, then 1 (second x).
                float startPos = -rowWidth * 0.5f;

                for (int j = 0; j < rowElements.Count; j++)
                {
                    startPos += rowSpacing[j].x * 0.5f;
                    Transform nextTran = rowElements[j].GetTransform();
                    Vector3 nextPos = nextTran.localPosition;
                    nextPos.x = startPos;
                    nextTran.localPosition = nextPos;
                    startPos += rowSpacing[j].x * 0.5f;
                }
            }

            // The y step is negated so each new row is placed below the one before, since position
            // grows downward.
            dimentions.y = -dimentions.y;

            gridBounds.Encapsulate(new Bounds(tran.localPosition + elements[i].GetCenter(), elements[i].GetDimensions()));

            // The row moves on by the dimensions of its first element only.
            position += dimentions;
        }

        dragScroll.SetScrollLimit(gridBounds);

        if (setItemsAsAnchorPoints)
        {
            dragScroll.SetLandingPoints(releasePoints);
        }
    }

    /// <summary>
    /// Jumps the scroller straight to the element and also sets the blend target, so it stays there
    /// instead of sliding back.
    /// </summary>
    public void SetPositionToElement(ScrollingMenuElement element)
    {
        dragScroll.SetScrollerPosition(-element.GetTransform().localPosition);
        dragScroll.BlendToPosition(-element.GetTransform().localPosition);
    }

    public void SetPositionToElement(ScrollingMenuElement element, Vector3 offset)
    {
        dragScroll.SetScrollerPosition(-element.GetTransform().localPosition + offset);
        dragScroll.BlendToPosition(-element.GetTransform().localPosition + offset);
    }

    public void BlendToPosition(ScrollingMenuElement element)
    {
        dragScroll.BlendToPosition(-element.GetTransform().localPosition);
    }

    public void BlendToPosition(ScrollingMenuElement element, Vector3 offset)
    {
        dragScroll.BlendToPosition(-element.GetTransform().localPosition + offset);
    }

    /// <summary>
    /// This version works with world positions, so it also works for transforms that are not direct
    /// children of the contents.
    /// </summary>
    public void BlendToPosition(Transform element)
    {
        dragScroll.BlendToPosition(dragScroll.contents.position - element.position);
    }

    public void BlendToPosition(Transform element, Vector3 offset)
    {
        dragScroll.BlendToPosition(dragScroll.contents.position - element.position + offset);
    }
}
