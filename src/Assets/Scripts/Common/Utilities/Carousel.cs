using UnityEngine;
using System.Collections.Generic;
using System;


public class Carousel : MonoBehaviour
{
	public UIDragScroll dragScroll;
	public Transform tabBackground;
	public GameObject activateObject;
	public Animator animator;
	public AnimationClip carouselOnClip;
    // Calculated on initialisation.
    float elementSpacing = 1.0f;

    public Vector3 elementSpacingVector = new Vector3(1f, 0f, 0f);

	public int itemScalingDistanceScalar = 1;

	public float initialElementPoponDelay = 0.3f;

	// The elements in the carousel
	private List<CarouselElement> elements = new List<CarouselElement>();	

	private float poponDelayPerElement = 0.1f;
	private float maxPoponDelay = 1f;

	private List<Vector3> landingPoints = new List<Vector3>(10);
	
	int carouselOn;
	int carouselDefaultOn;
	bool carouselIsOn;

	public Action<CarouselElement> onActivateElement;

	bool canDoAnimation;


	public bool IsActive()
	{
		return activateObject.activeSelf;
	}

	/// <summary>
	/// Order matters. AnimateOnElements reads activateObject.activeSelf to add the background clip
	/// length, so it must run before AnimateOnBackground activates it.
	/// </summary>
	public void AnimateOn(int centerElement = 0)
	{
		// If I don't set the position of the carousel before the animation starts it will animate the pop ups to the wrong position and flicker important carousel
		// elements into the correct positions at the start of the first animation frame.
		SetPositionToElement(elements[centerElement]);

		// Go through all carousel elements and make them pop on
		AnimateOnElements(centerElement);

		// Finally animate the background of the carousel
		AnimateOnBackground();
	}

	private void AnimateOnElements(int centerElement)
	{
		for (int i=0; i < elements.Count; i++)
		{
			// Delay grows with distance from the centre element. With 0.3 initial, 0.1 per step
			// and centre 2, element 5 gets 0.6. Anything 7 or more steps away is capped at 1.
			float popDelay = initialElementPoponDelay +
				(poponDelayPerElement * Mathf.Abs((float)i - (float)centerElement));
			popDelay = Mathf.Min(popDelay, maxPoponDelay);

			if (!activateObject.activeSelf)
				popDelay += carouselOnClip.length;

			elements[i].PopOnElement(popDelay);
		}	
	}

	public void AnimateOnBackground()
	{
		if (activateObject.activeSelf == true)
			return;

		activateObject.gameObject.SetActive(true);
		carouselIsOn = true;
		// Before Start runs the animator is not driven; Start pushes the stored carouselIsOn
		// instead.
		if (canDoAnimation)
			animator.SetBool(carouselOn, carouselIsOn);
	}

	void Awake()
	{
		carouselOn = Animator.StringToHash("CarouselOn");
		carouselDefaultOn = Animator.StringToHash("CarouselDefaultOn");

		activateObject.SetActive(false);
	}

	public void SetTabPosition(Vector3 tabPosition)
	{
		tabPosition.z = tabBackground.position.z;
		tabPosition.y = tabBackground.position.y;		
		tabBackground.position = tabPosition;
	}

	// Use this for initialization
	void Start ()
	{
		canDoAnimation = true;
		animator.SetBool(carouselOn, carouselIsOn);
		if (carouselIsOn)
            animator.Play(carouselDefaultOn, 0, 0.0f);
    }

	void OnEnable()
	{
		animator.SetBool(carouselOn, carouselIsOn);
		if (canDoAnimation && carouselIsOn)
            animator.Play(carouselDefaultOn, 0, 0.0f);

		blendingToElement = false;
	}

    bool blendingToElement = false;
	CarouselElement lastActivatedElement = null;

    // Update is called once per frame
    void Update ()
    {
		// Don't do anything when we have no elements
		if (elements.Count == 0)
			return;

		// Watch for input.
		if (InputManager.inputData.Count > 0)
			blendingToElement = false;

		// This stops trying to change focus to elements that don't exist when the final element is deleted from the carousel
		int index = Mathf.Abs((int)((dragScroll.GetFinalRestPosition().x - (elementSpacing * 0.5f)) / elementSpacing));
		index = Mathf.Clamp(index, 0, elements.Count-1);

		// While blending, intermediate elements passing the rest point must not steal focus.
		if (elements[index].gameObject.activeSelf && lastActivatedElement != elements[index] && !blendingToElement)
			SelectItem(elements[index]);
	}

	public void SelectItem(CarouselElement element)
	{
		// Runs even for null or unknown elements, which is how ClearElements drops focus.
		if (lastActivatedElement != element && lastActivatedElement != null)
			lastActivatedElement.OnFocusLost();

		// Make sure we can actually select this item, and double check its not null
		if (elements.Contains(element) && (element != null))
		{
			lastActivatedElement = element;
			lastActivatedElement.OnFocus();

			if (onActivateElement != null)
				onActivateElement.Invoke(lastActivatedElement);
		}
	}

	public void Hide()
	{
		AniamteOffCarouselItems();

		carouselIsOn = false;
		if (canDoAnimation)
			animator.SetBool(carouselOn, carouselIsOn);
	}

	private void AniamteOffCarouselItems()
	{
		for (int i=0; i < elements.Count; i++)
		{
			elements[i].PopOffElement();
		}
	}

	public void ClearElements()
	{
		for (var i = 0; i < elements.Count; i++)
		{			
			elements[i].gameObject.SetActive (false);
		}
		elements.Clear ();
		SelectItem(null);
		lastActivatedElement = null;
	}

	public void Initialise(List<CarouselElement> newElements, bool activateInactive = false)
	{
		// Get elements
		elements.AddRange(newElements);

		// Calculate little positions.
		Vector3 p = new Vector3(0, 0, 0);

		elementSpacing = elementSpacingVector.magnitude;
		landingPoints.Clear();

		var count = 0;
		// Skipped inactive elements stay in elements but get no slot. count numbers only placed
		// ones, matching landingPoints indices.
		for (int i = 0; i < newElements.Count; i++)
		{
			if (!newElements[i].gameObject.activeSelf)
			{
				// If we are not to reactivate inactive objects we shouldn't
				// need to set the transform data properly as it is not meant yet
				if (!activateInactive)
					continue;

				newElements[i].gameObject.SetActive (true);
			}
				

			newElements[i].transform.parent = dragScroll.contents;
			newElements[i].transform.localPosition = p;
			newElements[i].transform.localRotation = Quaternion.identity;
			newElements[i].transform.localScale = Vector3.one;			

			// With spacing 1 and scalar 1 these distances are 0.666 and 2.5.
			newElements[i].Initialise(this, count, elementSpacing * 0.666f * itemScalingDistanceScalar, elementSpacing * 2.5f);

			// Scrolling contents to -p centres the element placed at p.
			landingPoints.Add(-p);
			count += 1;
			p += elementSpacingVector;
		}

		dragScroll.SetLandingPoints(landingPoints);
		dragScroll.GenerateScrollLimit();
	}

	public void Refresh()
	{
		dragScroll.GenerateScrollLimit();
	}

	public void SetPositionToElement(CarouselElement element)
	{
        dragScroll.SetScrollerPosition(-element.transform.localPosition, false);
		dragScroll.BlendToPosition(dragScroll.contents.localPosition);
	}

	public void BlendToPosition(CarouselElement element)
	{
        SelectItem(element);
		blendingToElement = true;

		dragScroll.BlendToPosition(-element.transform.localPosition);
	}

	void OnDrawGizmosSelected()
	{
		Vector3 p1 = transform.position;

		Vector3 p2 = p1 + transform.up;
		Vector3 p3 = p1 - transform.up;

		p2 -= transform.right * itemScalingDistanceScalar;
		p3 -= transform.right * itemScalingDistanceScalar;

		Gizmos.DrawLine (p2, p3);

		p2 += transform.right * itemScalingDistanceScalar * 2f;
		p3 += transform.right * itemScalingDistanceScalar * 2f;

		Gizmos.DrawLine (p2, p3);


	}
}
