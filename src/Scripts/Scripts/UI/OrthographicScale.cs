/*
 * Scales this object uniformly by a camera's orthographicSize each Update, so its size follows the
 * camera's view. In play mode, Start looks up the camera by tag when none is assigned.
 */
using UnityEngine;



[ExecuteInEditMode]
public class OrthographicScale : MonoBehaviour {

	public string cameraTag = "UICamera";
	public Camera cam;

	void Start()
	{
		if(!Application.isPlaying)
		{
			return;
		}
		if(cam == null && cameraTag != "")
		{
			cam = CachedUniqueTagObjectMap.GetObject(cameraTag).GetComponent<Camera>();
		}
	}

	public void Update()
	{
		if( cam == null )
		{
			return;
		}

		transform.localScale = Vector3.one * cam.orthographicSize;
	}

	void OnDrawGizmosSelected()
	{
		// orthographicSize is half the view height, so the box is drawn at twice lossyScale to
		// outline the full view.
		Gizmos.DrawWireCube(transform.position, new Vector3(transform.lossyScale.x*2.0f, transform.lossyScale.y*2.0f,0.0f));
	}
}
