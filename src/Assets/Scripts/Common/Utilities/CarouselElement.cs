using UnityEngine;
using System;

public class CarouselElement : MonoBehaviour
{
	// The link back to the parent carousel, which contains all the scrolling logic
	Carousel carousel;

	// The link back to the animator component if we are animating the element with an animator
	public Animator animator;

	float inverseScaleDistance = 1.0f;

	public Action<int> onFocus;
	public Action<int> onFocusLost;

	private int popOffAnimationState;
	private int popOnAnimationState;
	private int offAnimationState;

	private static int MovementTHash;
	
	int index;
	bool initialised;

	public void Initialise(Carousel parent, int newIndex, float scaleDistance, float offsetDistance)
    {
		index = newIndex;

		if (initialised)
			return;

		initialised = true;

		// Link back to the parent carousel.
		carousel = parent;

		if (scaleDistance > 0)
			this.inverseScaleDistance = 1f / scaleDistance;
	}

	void Awake()
	{
		if (animator != null)
		{				
			MovementTHash = Animator.StringToHash("MovementT");

			// Searching for objects by string is expensive so we keep a record of the hash indexes found here.
			popOffAnimationState = Animator.StringToHash("CarouselItemPopOff");
			popOnAnimationState = Animator.StringToHash("CarouselItemPopOn");
			offAnimationState = Animator.StringToHash("CarouselItemOff");
		}
	}

	public void OnClick()
	{
		if (carousel != null)
			carousel.BlendToPosition(this);
	}

	public void OnFocus()
	{
		if (onFocus != null)
			onFocus.Invoke(index);
	}

	public void OnFocusLost()
	{
		if (onFocusLost != null)
			onFocusLost.Invoke(index);
	}

	float popOnTimer = 0f;
	void Update()
	{
		if (carousel == null)
			return;
		
		Vector3 normalisedXPosition = transform.position - carousel.transform.position;

		float scaleAmount = normalisedXPosition.magnitude;

		float normalisedPosition = inverseScaleDistance * scaleAmount * Mathf.Sign(Vector3.Dot(carousel.dragScroll.scrollAxis, normalisedXPosition));
		normalisedPosition = Mathf.InverseLerp(-1.0f, 1.0f, normalisedPosition);
		normalisedPosition *= 0.99f;			// So the normalised value never equals 1, that way I will only ever have one popon point.

		if (animator != null)
		{
			animator.SetFloat(MovementTHash, normalisedPosition);

			if (popOnTimer > 0f)
			{				
				// If this is the index of the off state
				var anim = animator.GetCurrentAnimatorStateInfo (0);
				if (anim.GetHashCode() != offAnimationState)
					animator.Play (offAnimationState, 0, 0f);

				popOnTimer -= TimeController.deltaRealtime;
				if (popOnTimer <= 0f)
					animator.Play (popOnAnimationState, 0, 0f);
			}
		}
	}

	public void PopOnElement(float delay)
	{
		if (animator != null)
		{
			popOnTimer = delay;

			if (popOnTimer > 0f)
			{
				animator.Play (offAnimationState, 0, 0f);
				return;
			}

			animator.Play(popOnAnimationState, 0, 0.0f);
		}
	}

	public void PopOffElement()
	{
		if (animator != null)
			animator.Play(popOffAnimationState, 0, 0.0f);
	}
}
