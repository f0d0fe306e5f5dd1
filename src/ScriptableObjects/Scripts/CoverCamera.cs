/*
 * Slides this transform sideways toward the hero's side while the hero is in cover, settling in
 * 0.1 s. Outside cover it eases back to its rest position over 2 s. The damping velocity is
 * cleared whenever the cover state flips.
 */
using UnityEngine;

public class CoverCamera : MonoBehaviour
{
	Hero hero;

	Vector3 currentVelocity;
	bool wasCover;

	public float displacement = 1f;
	// Use this for initialization
	void Start ()
	{
		hero = Hero.GetHero();
		currentVelocity = Vector3.zero;
	}
	
	// Update is called once per frame
	void Update ()
	{
		Vector3 targetdisplacementn = Vector3.zero;
		float smoothTime = 2f;

		if (hero.InCover)
		{
			smoothTime = 0.1f;
			targetdisplacementn = transform.InverseTransformDirection(hero.transform.position - transform.position);
			// Only the local x offset is kept, so the shift is purely sideways and always exactly
			// displacement long, or zero if the hero is straight ahead.
			targetdisplacementn.z = 0f;
			targetdisplacementn.y = 0f;
			targetdisplacementn = targetdisplacementn.normalized * displacement;
		}

		if (wasCover != hero.InCover)
		{
			// A leftover velocity from the other smoothing time would overshoot the new target.
			currentVelocity = Vector3.zero;
		}
		wasCover = hero.InCover;

		transform.localPosition = Vector3.SmoothDamp(transform.localPosition, targetdisplacementn, ref currentVelocity, smoothTime);
	}
}
