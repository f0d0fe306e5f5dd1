/*
 * Keeps a menu item's local bounds and focus visuals in step with its state. Focus and Unfocus
 * switch between two sets of child objects, and every such switch recalculates the bounds. Objects
 * listed in dimentsionsExcluded have their renderers switched off while the bounds are measured,
 * so they never widen the item. Listeners can subscribe to focus events and to size changes; the
 * collider helper uses the size event to follow the element's extent.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class ScrollingMenuElement : MonoBehaviour
{
	public GameObject[] focusedActive;
	public GameObject[] unfocusedActive;

	public Vector3 padding = Vector3.zero;

	public GameObject[] dimentsionsExcluded;
	/// <summary>
	/// Refilled on every CalculateDimensions call, so objects added to dimentsionsExcluded at
	/// runtime are picked up on the next measure.
	/// </summary>
	private List<Renderer> dimentsionsExcludedRenderers = new List<Renderer>();

	public Action<ScrollingMenuElement> onFocusChanged;
	public Action<ScrollingMenuElement> onDimensionsChanged;
	public Action<ScrollingMenuElement> onFocus;
	public Action<ScrollingMenuElement> onFocusLost;

	[HideInInspector]
	public ScrollingMenu parentMenu;
	public bool canStack;

	private Bounds bounds;
	/// <summary>
	/// Holds each excluded renderer's enabled flag, by index, so it can be restored after
	/// measuring.
	/// </summary>
	private List<bool> scratch = new List<bool>();

	private bool focused;
	private bool started;

	public virtual Vector3 GetDimensions()
	{
		return bounds.size;
	}

	public virtual Vector3 GetCenter()
	{
		return bounds.center;
	}

	public void CalculateDimensions()
	{
        // Both lists are cleared first, so scratch[i] always lines up with
        // dimentsionsExcludedRenderers[i] in the restore loop below.
        scratch.Clear();
        dimentsionsExcludedRenderers.Clear();
        for (int i = 0; i < dimentsionsExcluded.Length; ++i)
        {
            // The true argument includes inactive children, so their renderers are also held out
            // of the measurement.
            Renderer[] renderers = dimentsionsExcluded[i].GetComponentsInChildren<Renderer>(true);
            if (renderers.Length > 0)
            {
                dimentsionsExcludedRenderers.AddRange(renderers);
            }
        }

		for (int i = 0; i < dimentsionsExcludedRenderers.Count; ++i)
		{
            scratch.Add(dimentsionsExcludedRenderers[i].enabled);
            dimentsionsExcludedRenderers[i].enabled = false;
		}

		Vector3 oldSize = bounds.size;
        // Measured while the excluded renderers are disabled; reordering this after the restore
        // loop would let them count toward the size.
        bounds = gameObject.CalculateBounds(Space.Self, Vector3.zero, false, false);
        // Padding grows the size about the same center; for example, size (2,1,0) with padding
        // (0.2,0.2,0) becomes (2.2,1.2,0).
        bounds.size += padding;

		// Fires only on a real change, so callers that re-measure without moving anything raise no
		// event.
		if (oldSize != bounds.size && onDimensionsChanged != null)
		{
			onDimensionsChanged(this);
		}

        for (int i = 0; i < dimentsionsExcludedRenderers.Count; ++i)
        {
            dimentsionsExcludedRenderers[i].enabled = scratch[i];
        }
    }

	public bool IsActive()
	{
		return gameObject.activeSelf;
	}

	public Transform GetTransform()
	{
		return transform;
	}

	public bool InFocus
	{
		get
		{
			return focused;
		}
	}

    public void Focus()
    {
        // Repeated calls return early, so listeners never see a duplicate focus event.
        if ( focused == true ) return;
        focused = true;



        // Toggling the objects happens before the events fire, so listeners already see the new
        // layout and size.
        SetFocusObjects();

        // onFocus fires before the general onFocusChanged, and Unfocus keeps the same order with
        // onFocusLost.
        if (onFocus != null)
		{
			onFocus( this );
		}

		if ( onFocusChanged != null )
        {
            onFocusChanged( this );
        }
    }

    public void Unfocus()
    {
        if ( focused == false ) return;
        focused = false;

        SetFocusObjects();

        if ( onFocusLost != null )
        {
            onFocusLost( this );
        }

        if ( onFocusChanged != null )
        {
            onFocusChanged( this );
        }
    }

    /// <summary>
    /// Unity runs OnEnable before Start on first activation, so that first pass only measures;
    /// calling OnEnable here then applies the focus objects once started is set.
    /// </summary>
    void Start()
	{
		started = true;
		OnEnable();
	}

	public void CenterOnElement()
	{
		parentMenu.CenterOnElement( this );
	}

	void OnEnable()
	{
		// Focus objects are left alone until Start has run; after that, every re-enable reapplies
		// them.
		if ( started == true )
		{
			SetFocusObjects();
		}

		CalculateDimensions();
	}

	void SetFocusObjects()
	{
		// When unfocused, each focusedActive object is hidden and each unfocusedActive one is
		// shown; when focused, the reverse holds.
		for ( int i = 0; i < focusedActive.Length; ++i )
		{
            focusedActive[i].SetActive( focused );
		}

		for ( int i = 0; i < unfocusedActive.Length; ++i )
		{
			unfocusedActive[i].SetActive( !focused );
		}

		CalculateDimensions();
	}

	void OnDrawGizmosSelected()
    {
		// The gizmo is drawn in local space to match the Space.Self bounds.
		Gizmos.matrix = this.transform.localToWorldMatrix;
		Gizmos.DrawWireCube( bounds.center, bounds.size );
	}
}
