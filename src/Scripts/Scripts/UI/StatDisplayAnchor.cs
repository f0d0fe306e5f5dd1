/*
 * Calls UpdatePosition on the anchored object whenever the stat display reports a change. It
 * subscribes in Awake and unsubscribes in OnDestroy, so statCounter must be assigned before Awake.
 */
using UnityEngine;

public class StatDisplayAnchor : MonoBehaviour
{
	public StatDisplayBase statCounter;
	public AnchorToObject anchoredObject;

	void Awake()
	{
		statCounter.onDisplayChanged += OnDisplayUpdate;		
	}

	void OnDestroy()
	{
		statCounter.onDisplayChanged -= OnDisplayUpdate;		
	}

	void OnDisplayUpdate(float newValue, float previous, float target )
	{
		if( anchoredObject != null )
		{
			anchoredObject.UpdatePosition();
		}
	}
}
