/*
 * Sets a camera's vertical field of view from a base of 23 degrees, widening it for aspect ratios
 * narrower than 16:9. In the editor it reapplies whenever the camera's aspect differs from the
 * last aspect applied.
 */
using UnityEngine;
using UnityEngine.Profiling;

[ExecuteInEditMode]
public class AdjustCameraFovForAspect : MonoBehaviour {

    public bool clampTo16By9 = true;
    public float adjustmentPercent = 1.0f;
    public Camera cam;
    float initialFov = 23f;
    float lastAspect;

    void Awake()
    {
        if (cam == null)
        {
            Debug.LogWarning(gameObject.name + " AdjustCameraFovForAspect GetComponent", gameObject);
            cam = GetComponent<Camera>();
        }
    }

    void OnEnable()
    {
        Adjust();
    }

    void Adjust()
    {
        float aspect = cam.aspect;
        if(clampTo16By9)
            aspect = Mathf.Min(16 / 9.0f, aspect);
        if (aspect <= Mathf.Epsilon)
            return;
        // Example: aspect 4:3 with adjustmentPercent 1 gives 23 * (1.778 / 1.333), about 30.7
        // degrees. adjustmentPercent 0 keeps 23 degrees.
        cam.fieldOfView = initialFov * Mathf.Lerp(1.0f, (16.0f / 9.0f) / aspect, adjustmentPercent);
        lastAspect = aspect;
    }

	void Update ()
    {
        if (Application.isEditor && lastAspect != cam.aspect) 
        {
            Adjust();
        }
	}
}
