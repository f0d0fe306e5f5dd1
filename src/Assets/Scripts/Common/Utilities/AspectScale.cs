/*
 * Stretches the local scale by the camera's aspect ratio on the axes weighted by scaleAxies, every
 * frame in play mode and from OnDrawGizmos in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AspectScale : MonoBehaviour 
{
	public string cameraTag = "UICamera";
	public Camera cam;

	public Vector3 scaleAxies = new Vector3(1, 0, 0);

	public void Awake()
	{
		// This doesn't affect standard stuff, but screws with the editor pretty bad.
		if (!Application.isPlaying)
			return;

		// A camera is looked up by tag only when none is assigned.
		if (cam == null && cameraTag != "")
		{
			cam = CachedUniqueTagObjectMap.GetObject(cameraTag).GetComponent<Camera>();
		}

		Update();
	}

	void OnEnable()
	{
	}

	void OnDrawGizmos()
	{
		if (!Application.isPlaying)
			Update();
	}

	public void Update()
	{
		if (cam == null && cam == null)
			return;

		Vector3 aspectObjectScale = Vector3.one * cam.aspect;
		// Each weight lerps that axis from 1 to the aspect. With aspect 1.78, weight 1 gives 1.78
		// and weight 0.5 gives 1.39.
		Vector3 s = Vector3.one + Vector3.Scale(aspectObjectScale - Vector3.one, scaleAxies);

		transform.localScale = s;
	}
}
