/*
 * Drives a single crosshair sprite through static members that depend on the instance, material
 * and UI camera captured in Awake. Show makes it opaque, Pulse restarts its scale animation, and
 * Hide starts a fade. Update finishes that fade and turns the renderer off. While the crosshair is
 * visible, Update scales it along scaleCurve and places it at an offset given in inches. Show and
 * Pulse do nothing unless CrosshairActivated is set.
 */
using UnityEngine;

public class Crosshair : MonoBehaviour
{
	public Vector3 offsetInches = Vector3.zero;

	public float pulseDuration = 0.3f;

	public float fadeDuration = 0.1f;

	public Renderer Renderer;

	public AnimationCurve scaleCurve;

	private static Camera uiCamera;

	private static Material material;

	public static Crosshair instance;

	public static bool CrosshairActivated = false;

	private static bool hide = false;

	private static float hideTime;

	private static Color color = Color.white;

	public static Vector3 Offset
	{
		get
		{
			return instance.offsetInches;
		}
		set
		{
			instance.offsetInches = value;
			((Component)instance.Renderer).transform.localPosition = GetOffsetValue();
		}
	}

	private static float crosshairDepth = 10f;

	private static float displayTime = 0f;

	private void Awake()
	{
		instance = this;
		material = Renderer.material;
		uiCamera = UIMenuManager.UICamera;
		// The distance from the UI camera at startup becomes the fixed depth used later for every
		// viewport and screen conversion.
		crosshairDepth = Vector3.Distance(base.transform.position, ((Component)uiCamera).transform.position);
		Offset = offsetInches;
		Hide();
		Renderer.enabled = false;
	}

	public static Vector3 GetOffsetValue()
	{
		if (!CrosshairActivated)
		{
			return Vector3.zero;
		}
		if (instance == null || uiCamera == null)
		{
			return (instance == null) ? Vector3.zero : instance.offsetInches;
		}
		// Inches times DPI gives pixels, and dividing by the screen height gives a viewport
		// fraction. For example, 0.5 inch at 326 dpi on a 1334-pixel-high screen is about 0.122 of
		// the viewport.
		float num = (float)Screen.dpi / (float)Screen.height;
		Vector3 from = uiCamera.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, crosshairDepth));
		// The offset is measured between two points at the same depth, so the result is a
		// world-space displacement from the screen centre, not a position.
		Vector3 to = uiCamera.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, crosshairDepth) + instance.offsetInches * num);
		return to - from;
	}

	public static Vector3 GetCrosshairOffsetViewportPosition()
	{
		if (instance == null || uiCamera == null)
		{
			return Vector3.zero;
		}
		return uiCamera.WorldToViewportPoint(instance.transform.position + GetOffsetValue());
	}

	public static void SetPosition(Vector3 position)
	{
		if (!(instance == null) && !(uiCamera == null))
		{
			position.z = crosshairDepth;
			instance.transform.position = uiCamera.ScreenToWorldPoint(position);
		}
	}

	public static void Show()
	{
		if (CrosshairActivated)
		{
			color.a = 1f;
			material.color = color;
			instance.Renderer.enabled = true;
			hide = false;
		}
	}

	public static void Pulse()
	{
		if (CrosshairActivated)
		{
			displayTime = Time.time;
			instance.Renderer.enabled = true;
		}
	}

	public static void Hide()
	{
		if (!hide)
		{
			hide = true;
			hideTime = Time.time;
		}
	}

	private void Update()
	{
		if (hide)
		{
			// The reversed InverseLerp yields 1 when the fade starts and 0 after fadeDuration.
			// With 0.1 s, the alpha is 0.5 after 0.05 s.
			color.a = Mathf.InverseLerp(fadeDuration, 0f, Time.time - hideTime);
			if (color.a <= 0.01f)
			{
				hide = false;
				// Alpha is reset to opaque while the renderer is switched off, so the next Pulse
				// shows it fully visible.
				color.a = 1f;
				instance.Renderer.enabled = false;
			}
			material.color = color;
		}
		if (instance.Renderer.enabled)
		{
			// Time since the last Pulse, scaled to 0..1 over pulseDuration, then held at 1 once
			// the pulse is over.
			float t = Mathf.InverseLerp(0f, pulseDuration, Time.time - displayTime);
			float num = scaleCurve.Evaluate(t);
			((Component)instance.Renderer).transform.localScale = Vector3.one * num;
			((Component)instance.Renderer).transform.localPosition = GetOffsetValue();
		}
	}
}
