using UnityEngine;

public static class CameraExtensions
{
	// The margin widens the viewport on each side (in viewport units); points behind the camera are never inside.
	public static bool WorldPointInViewport(this Camera camera, Vector3 worldPoint, Vector2 margin = default(Vector2))
	{
		Vector3 viewportPoint = camera.WorldToViewportPoint(worldPoint);
		return viewportPoint.z > 0f
			&& viewportPoint.x >= -margin.x && viewportPoint.x <= 1f + margin.x
			&& viewportPoint.y >= -margin.y && viewportPoint.y <= 1f + margin.y;
	}

	public static bool WorldPointInViewport(this Camera camera, Vector3 worldPoint, Vector3 margin)
	{
		return WorldPointInViewport(camera, worldPoint, new Vector2(margin.x, margin.y));
	}

	// 0 inside the viewport, otherwise the distance to it in viewport units; at least 1 behind the camera.
	public static float OutsideViewportFactor(this Camera camera, Vector3 worldPoint)
	{
		Vector3 viewportPoint = camera.WorldToViewportPoint(worldPoint);
		float dx = Mathf.Max(0f, Mathf.Max(-viewportPoint.x, viewportPoint.x - 1f));
		float dy = Mathf.Max(0f, Mathf.Max(-viewportPoint.y, viewportPoint.y - 1f));
		float factor = Mathf.Sqrt(dx * dx + dy * dy);
		if (viewportPoint.z <= 0f)
		{
			factor += 1f;
		}
		return factor;
	}
}
