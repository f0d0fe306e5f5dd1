/*
 * Shows a single danger marker over a world position seen by the main camera, placed in the UI
 * camera's space. Each Show call stamps dangerTime. LateUpdate hides the marker once 0.01 s of
 * game time passes without another call, and otherwise re-places it at the last position, so
 * callers must keep calling Show to keep it visible.
 */
using UnityEngine;

public class DangerIndicator : MonoBehaviour {
	public static DangerIndicator instance;

	public Camera uiCamera;

	static float indicatorDepth;

	static float dangerTime;

	const float minDangerTime = 0.01f;

	public Animator Animator;

	public AnimationClip dangerAnimation;

	void Awake() {
		instance = this;
		gameObject.SetActive(false);
		indicatorDepth = -uiCamera.transform.localPosition.z;
	}

	/// <summary>
	/// Maps the point to main-camera viewport coordinates, then back out through the UI camera at
	/// the depth taken in Awake, and turns the marker to face away from the UI camera.
	/// </summary>
	static void SetUIPosition(Vector3 worldPosition) {
		lastWorldPosition = worldPosition;

		Vector3 viewPosition = Camera.main.WorldToViewportPoint(worldPosition);
		viewPosition.z = indicatorDepth;
		Vector3 newPosition = instance.uiCamera.ViewportToWorldPoint(viewPosition);
		instance.transform.position = newPosition;
		instance.transform.rotation = Quaternion.LookRotation(newPosition - instance.uiCamera.transform.position);
	}

	public static void Show(Vector3 worldPosition) {
		if (Camera.main.WorldPointInViewport(worldPosition)) {
			SetUIPosition(worldPosition);
			dangerTime = Time.time;
			if (!instance.gameObject.activeSelf) {
				instance.Animator.enabled = true;
				instance.gameObject.SetActive(true);
				instance.Animator.Play(instance.dangerAnimation.name);
			}
		}
	}

	void Deactivate() {
		Animator.enabled = false;
		instance.gameObject.SetActive(false);
	}

	static Vector3 lastWorldPosition;

	void LateUpdate() {
		// Example: a Show at time 5.00 holds the marker until 5.01, so a LateUpdate at 5.02
		// deactivates it. An inactive object gets no LateUpdate until the next Show.
		if ((dangerTime + minDangerTime) <= Time.time) {
			if (instance.gameObject.activeSelf) {
				Deactivate();
			}
		} else if (instance.gameObject.activeSelf) {
			SetUIPosition(lastWorldPosition);
		}
	}
}
