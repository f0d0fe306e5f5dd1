/*
 * Drives the zoom on a child camera through static state, so callers can start and stop it without
 * a reference. SetZoomTarget starts a zoom-in blend, and StopZoom starts a zoom-out blend from the
 * current percent. Each frame, Update advances currentZoomPercent and eases the focus point. It
 * also turns the camera toward that point, relative to its parent. HeroCamera multiplies its field
 * of view by FOVScale.
 */
using UnityEngine;

public class CameraZoom : MonoBehaviour
{
	[Range(0f, 1f)]
	static float currentZoomPercent = 0f;
	static Vector3 zoomFocusPointTarget = Vector3.zero;
	static bool zooming = false;

	public float zoomInBlendTime = 0.05f;
	public float zoomOutBlendTime = 0.3f;
	public float maxFovScale = 0.5f;

	public float FOVScale
	{
		get
		{
			return Mathf.Lerp(1f, maxFovScale, currentZoomPercent);
		}
	}

	float zoomBlendStartTime;

	static CameraZoom instance;

	void Awake()
	{
		instance = this;
		// zooming is forced true so StopZoom records the blend start values instead of skipping
		// them.
		zooming = true;
		StopZoom();
	}

	Vector3 startForward;
	float startZoomPercent;
	Vector3 startZoomFocusPoint;
	Vector3 zoomFocusPoint;

	public static void SetZoomTarget(Vector3 focusPoint, float zoomScale, float zoomInTime, bool scopeCanMove)
	{
		// While already zooming, the focus target moves only if scopeCanMove is set.
		if (!zooming || scopeCanMove)
		{
			zoomFocusPointTarget = focusPoint;
		}

		// When almost unzoomed, the eased point jumps straight to the new focus so the blend does
		// not sweep from a stale point.
		if (currentZoomPercent < 0.01f)
		{
			instance.zoomFocusPoint = focusPoint;
		}


		if (!zooming)
		{
			instance.startZoomFocusPoint = instance.zoomFocusPoint;

			instance.startZoomPercent = currentZoomPercent;
			instance.zoomInBlendTime = zoomInTime;
			instance.zoomBlendStartTime = Time.time;

			if (zoomScale < 1f)
				zoomScale = 1f;
			// For example, a zoomScale of 4 gives 0.25, which quarters the field of view at full
			// zoom. Scales below 1 are raised to 1, so zooming never widens the view.
			instance.maxFovScale = 1f / zoomScale;


		}

		zooming = true;
	}

	public static void StopZoom()
	{
		if (zooming)
		{
			instance.startZoomPercent = currentZoomPercent;
			instance.zoomBlendStartTime = Time.time;
			instance.startZoomFocusPoint = instance.zoomFocusPoint;
		}

		zooming = false;
	}

	public void Update()
	{
		float t = Mathf.InverseLerp(zoomBlendStartTime, zoomBlendStartTime + zoomInBlendTime, Time.time);

		if (!zooming)
		{
			t = Mathf.InverseLerp(zoomBlendStartTime, zoomBlendStartTime + zoomOutBlendTime, Time.time);
		}

		zoomFocusPoint = Vector3.Lerp(startZoomFocusPoint, zoomFocusPointTarget, t);
		// The turn weight grows with zoom depth. At full zoom with maxFovScale 0.5, the aim is
		// halfway between the parent's forward and the focus direction.
		Vector3 aimForward = Vector3.Lerp(transform.parent.forward, (zoomFocusPoint - transform.parent.position).normalized, currentZoomPercent * (1f - maxFovScale));
		transform.rotation = Quaternion.LookRotation(aimForward, transform.parent.up);

		if (zooming)
		{			
			currentZoomPercent = Mathf.Lerp(startZoomPercent, 1f, t);
		}
		else
		{
			currentZoomPercent = Mathf.Lerp(startZoomPercent, 0f, t);
		}
	}
}
