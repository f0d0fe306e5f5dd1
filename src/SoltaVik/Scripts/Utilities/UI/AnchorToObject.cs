/*
 * Moves this object so that a chosen point of its own world bounds lands on a chosen point of
 * another object's bounds, plus offset. Each anchor is a per-axis fraction from the bounds' min
 * (0) to max (1). UpdatePosition measures the target's bounds, then this object's padded bounds,
 * and shifts localPosition by the difference. It runs on Start, on every Update or in edit mode,
 * depending on the flags.
 */
using UnityEngine;

public class AnchorToObject : MonoBehaviour
{
	public Vector3 padding = Vector3.zero;
	public Vector3 offset = Vector3.zero;
	public Transform anchorToObject;    
	public Vector3 objectAnchor = Vector3.zero;
	public Vector3 myAnchor = Vector3.zero;
	public bool includeColliders = true;

	public bool x = true;
	public bool y = true;
	public bool z = true;

	public bool updateAnchorPosition;
	public bool updateAnchorPositionInEditMode;
	public bool includeDisabledLayers;
	public bool anchorOnStart;

	public Bounds anchorObjectBounds;
	public Bounds myBounds;

	public void UpdatePosition()
	{
		CalculateAnchorObjectBounds();

		Vector3 pos = anchorObjectBounds.center;
		// For example, objectAnchor (0.5, 0, 0.5) picks the centre of the bounds' bottom face.
		pos.x = Mathf.Lerp(anchorObjectBounds.min.x, anchorObjectBounds.max.x, objectAnchor.x);
		pos.y = Mathf.Lerp(anchorObjectBounds.min.y, anchorObjectBounds.max.y, objectAnchor.y);
		pos.z = Mathf.Lerp(anchorObjectBounds.min.z, anchorObjectBounds.max.z, objectAnchor.z);

		CalculateMyBounds();

		Vector3 myPos = myBounds.center;
		myPos.x = Mathf.Lerp(myBounds.min.x, myBounds.max.x, myAnchor.x);
		myPos.y = Mathf.Lerp(myBounds.min.y, myBounds.max.y, myAnchor.y);
		myPos.z = Mathf.Lerp(myBounds.min.z, myBounds.max.z, myAnchor.z);
		Vector3 relativeToMe = myPos - transform.position;

		// Worked example: target point x 5, own point x 2 and position x 1 (local x 1) give local
		// x (5-1)+0-1+1 = 4, which moves the own point to 5.
		Vector3 newLocalPos = (pos - relativeToMe) + offset - transform.position + transform.localPosition;
		// A disabled axis keeps its current local coordinate.
		if (!x) newLocalPos.x = transform.localPosition.x;
		if (!y) newLocalPos.y = transform.localPosition.y;
		if (!z) newLocalPos.z = transform.localPosition.z;

		transform.localPosition = newLocalPos;
	}

	public void CalculateAnchorObjectBounds()
	{
		if (anchorToObject != null)
		{
			anchorObjectBounds = anchorToObject.gameObject.CalculateBounds(Space.World, Vector3.zero, includeColliders, includeDisabledLayers);
		}
		else
		{
			// A zero-size box means every anchor fraction resolves to this object's own position.
			anchorObjectBounds = new Bounds(
				gameObject.transform.position,
				Vector3.zero);
		}
	}

	public void CalculateMyBounds()
	{
		myBounds = gameObject.CalculateBounds(Space.World, padding, includeColliders, includeDisabledLayers);
	}
	
	public void Start () 
	{
		if (anchorOnStart)
			UpdatePosition ();
	}
	
	public void Update () 
	{
		if (updateAnchorPosition)
			UpdatePosition ();
	}

	void OnDrawGizmos()
	{
		if (!Application.isPlaying && updateAnchorPositionInEditMode)
			UpdatePosition();	
	}
}
