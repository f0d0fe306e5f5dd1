/*
 * Scales its own transform to match a camera's aspect ratio, interpolating linearly between a
 * scale set for 4:3 and one set for 16:9. Update calls SetScale, which does work only when the
 * aspect has changed and then raises onAspectScaleChanged. In edit mode, OnDrawGizmos drives the
 * same path so the scale previews in the editor.
 */
using System;
using UnityEngine;

public class CameraAspectScaleController : MonoBehaviour
{
    public float scale_16_9 = 1f;
    public float scale_4_3 = 1f;
    public Camera cam;
    public string cameraTag = "UICamera";
    float aspect_16_9 = 16f / 9f;
    float aspect_4_3 = 4f / 3f;
    float lastAspect = -1f;

    /// <summary>
    /// Broadcast when the aspect scale has changed.
    /// </summary>
    public Action onAspectScaleChanged;

    /// <summary>
    /// Calculate scale at specific aspect.
    /// </summary>
    private float GetScaleAtAspect(float aspect)
    {
        // A straight line through (4:3, scale_4_3) and (16:9, scale_16_9). For example, with
        // scales 1 and 2: grad = 1 / 0.444 = 2.25, c = 1 - 2.25 * 1.333 = -2, so 16:10 (1.6) gives
        // 1.6. Aspects outside the range are extrapolated.
        float grad = (scale_16_9 - scale_4_3) / (aspect_16_9 - aspect_4_3);
        float c = scale_4_3 - grad * aspect_4_3;
        return grad * aspect + c;
    }

    /// <summary>
    /// Set scale according to the current actual aspect ratio.
    /// </summary>
    public void SetScale()
    {
        if (cam == null && cam == null)
            return;

        // Skips work and the event when the aspect is unchanged.
        if (lastAspect == cam.aspect)
            return;

        lastAspect = cam.aspect;
        transform.localScale = Vector3.one * GetScaleAtAspect(cam.aspect);

        if (onAspectScaleChanged != null)
        {
            onAspectScaleChanged();
        }
    }

    public void Awake()
    {
        if (!Application.isPlaying)
            return;

        if (cam == null && cameraTag != "")
        {
            cam = CachedUniqueTagObjectMap.GetObject(cameraTag).GetComponent<Camera>();
        }
        // Resetting to -1, which no camera aspect equals, forces the next SetScale to recompute.
        lastAspect = -1f;
        Update();
    }

    private void OnEnable()
    {
        lastAspect = -1f;
    }

    void OnDrawGizmos()
    {
        if (!Application.isPlaying)
            Update();
    }

    public void Update()
    {
        // Needed because Awake and OnDrawGizmos call Update directly, even when the component is
        // disabled.
        if (!this.enabled)
            return;
        SetScale();
    }
}
