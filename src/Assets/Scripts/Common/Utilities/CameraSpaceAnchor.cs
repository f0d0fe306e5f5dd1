using UnityEngine;

[ExecuteInEditMode]
public class CameraSpaceAnchor : MonoBehaviour 
{
	/// <summary>
	/// Editor-only placement walks every element's transform each time this list changes, so repeat
	/// calls in the same frame reuse the first result.
	/// </summary>
	public static ScreenOrientation testOrientation = ScreenOrientation.LandscapeLeft;
	public Vector3 anchorPoint = Vector3.zero;

	public string cameraTag = "UICamera";
	public Camera cam;
	[SerializeField][HideInInspector] private Vector3 lastAnchorPoint = Vector3.zero;
	private float aspect = 1.0f;
	private float fov = 1.0f;
	private Camera lastCam;

	private bool forceUpdate = false;

	[Range(0.0f,2.0f)]
	public float iPhoneXSafeZoneXScale;
	[Range(0.0f,2.0f)]
	public float iPhoneXSafeZoneYScale;
	public bool notchOnlyMovement;

	public void Awake()
	{
		// This doesn't affect standard stuff, but screws with the editor pretty bad.
		if (!Application.isPlaying)
			return;

		if (cam == null && cameraTag != "")
		{
			cam = CachedUniqueTagObjectMap.GetObject(cameraTag).GetComponent<Camera>();
		}

		LateUpdate();
	}

	private void OnEnable()
	{
		forceUpdate = true;
	}

    private int lastCheckFrame = 0;
    private bool cachedCheck = false;

	private bool RequiresUpdate(Vector3 useAnchorPoint)
	{
        // Only check once per frame, since this can be invoked many times in update, due to object placement scripts etc
        if (forceUpdate)
            return true;

        // Per-frame cache: callers can invoke LateUpdate many times in one frame, and only the
        // first call re-tests the camera. forceUpdate bypasses the cache.
        if (lastCheckFrame == Time.frameCount)
            return cachedCheck;

        lastCheckFrame = Time.frameCount;

        // Run cached update method, no point doing this complex check multiple times per frame as this method can be triggered a lot
        cachedCheck = (cam != null && (cam != lastCam || cam.aspect != aspect || cam.fieldOfView != fov || lastAnchorPoint != useAnchorPoint));
        return cachedCheck;
	}

    // Update is called once per frame
    public void LateUpdate()
    {
		Vector3 useAnchorPoint = anchorPoint;

		// Only Update unless something has changed between frames
		// And we are out of the editor
		if (!Application.isEditor || Application.isPlaying)
		{
			if (!RequiresUpdate(useAnchorPoint))
				return;
		}

		if (cam == null)
			return;

		// Viewport z is the distance from the camera. Camera local z of -10 with anchor z 0 gives
		// a depth of 10.
		Vector3 wPoint = cam.ViewportToWorldPoint(new Vector3(
			useAnchorPoint.x,
			useAnchorPoint.y,
			(-cam.transform.localPosition.z) + useAnchorPoint.z));

		this.transform.localPosition = wPoint;

		lastCam = cam;
		fov = cam.fieldOfView;
		lastAnchorPoint = useAnchorPoint;
		// Cleared only after a real placement, so an enable before the camera exists retries next
		// frame.
		forceUpdate = false;
	}

	void OnDrawGizmos()
    {}
}
