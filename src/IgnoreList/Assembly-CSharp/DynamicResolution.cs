/*
 * Renders cameras at reduced resolution when frame time misses a 30 or 60 fps budget, then
 * stretches the image back to full screen. Update measures load and picks a scale in tenths.
 * OnPreRender points the camera at one shared static RenderTexture through a viewport shrunk to
 * that scale, and OnPostRender restores the full viewport. Only the highest-depth active camera in
 * the list blits the shared texture to the screen and discards it, so cameras with lower depth
 * draw into it first.
 */
using System.Collections.Generic;
using UnityEngine;

public class DynamicResolution : MonoBehaviour {

	private static List<DynamicResolution> dynamicCameras = new List<DynamicResolution>();

	private Camera cam;

	private Vector2 scale = Vector2.one;
	private Vector2 offset = Vector2.zero;

	private float lastResolutionScale = 1;
	private float timer = 0;
	/// <summary>
	/// Frame-time budgets in seconds: 0.04 when Application.targetFrameRate is below 45, otherwise
	/// 0.02.
	/// </summary>
	private float frameRateTarget30 = 0.04f;
	private float frameRateTarget60 = 0.02f;
	private float resolutionScale = 1;

	private static RenderTexture dynamicTexture;

	private static uint maxFramTimings = 10;
	private FrameTiming[] frameTimings = new FrameTiming[maxFramTimings];

	private Rect scaledRect = new Rect( 0, 0, 1, 1 );
	private Rect defaultRect = new Rect( 0, 0, 1, 1 );

	private void Start() {
		dynamicCameras.Add( this );
		if ( dynamicTexture == null ) {
			dynamicTexture = new RenderTexture( Screen.width, Screen.height, 32, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Default );
		}
		cam = GetComponent<Camera>();
		resolutionScale = 1;
		FrameTimingManager.CaptureFrameTimings();
		Update();
	}

	private void OnDestroy() {
		if ( dynamicCameras.Contains( this ) ) {
			dynamicCameras.Remove( this );
		}
	}

	/// <summary>
	/// Returns true unless another listed camera that is enabled and active has a strictly greater
	/// depth.
	/// </summary>
	private bool IsLastCamera() {
		float depth = cam.depth;
		for( int i=0;i<dynamicCameras.Count;i++ ) {
			if ( dynamicCameras[i] == null ) {
				continue;
			}
			if ( dynamicCameras[i].cam == null ) {
				continue;
			}
			if ( !dynamicCameras[i].cam.enabled ) {
				continue;
			}
			if ( !dynamicCameras[i].gameObject.activeInHierarchy ) {
				continue;
			}
			if ( dynamicCameras[i].cam.depth > depth ) {
				return false;
			}
		}
		return true;
	}

	private void Update() {
		if ( QualitySettings.resolutionScalingFixedDPIFactor >= 0.99f ) {
			return;
		}

		if ( Time.deltaTime <= 0 || LoadingController.IsLoading ) {
			return;
		}

		float frameRateTarget = frameRateTarget60;
		if( Application.targetFrameRate < 45 ) {
			frameRateTarget = frameRateTarget30;
		}
		// Budget divided by the smoothed frame time; this is used when no GPU timings come back.
		float target = frameRateTarget / Time.smoothDeltaTime;

		FrameTimingManager.CaptureFrameTimings();
		uint numFrameTimings = FrameTimingManager.GetLatestTimings( maxFramTimings, frameTimings );
		if ( numFrameTimings > 0 ) {
			double accumulate = 0;
			for( int i=0;i<numFrameTimings;i++ ) {
				accumulate += frameTimings[i].gpuFrameTime;
			}
			// gpuFrameTime is in milliseconds. For example, a budget of 0.02 over an average of 25
			// ms (0.025 s) gives a target of 0.8.
			target = frameRateTarget / (float)( accumulate / numFrameTimings * 0.001 );
		}

		// The scale drops to the target at once but rises by at most 1.0 per second of unscaled
		// time.
		if ( resolutionScale > target ) {
			resolutionScale = target;
		}
		resolutionScale = Mathf.MoveTowards( resolutionScale, target, 1f * Time.unscaledDeltaTime );
		resolutionScale = Mathf.Clamp( resolutionScale, QualitySettings.resolutionScalingFixedDPIFactor, 1 );
		// Rounds down to tenths, so 0.87 becomes 0.8.
		float newResolutionScale = Mathf.Floor( resolutionScale * 10.0f ) * 0.1f;

		if ( QualitySettingsManager.BatterySaver ) {
			newResolutionScale = Mathf.Min( newResolutionScale, 0.8f );
		}

		// A lower scale applies at once. An equal or higher one applies only after holding for
		// over a second, or when the DPI factor floor exceeds the applied scale.
		if ( newResolutionScale >= lastResolutionScale ) {
			timer += Time.unscaledDeltaTime;
		} else {
			timer = 0;
		}

		if ( newResolutionScale < lastResolutionScale || timer > 1 || QualitySettings.resolutionScalingFixedDPIFactor > lastResolutionScale ) {
			timer = 0;
			lastResolutionScale = newResolutionScale;
			scaledRect.width = lastResolutionScale;
			scaledRect.height = lastResolutionScale;
			// Sets the UV scale for the final blit so the shrunk lower-left region fills the
			// screen. It is corrected for cameras whose viewport is not full height.
			scale = Vector2.one * ( (float)cam.pixelHeight / Screen.height ) * lastResolutionScale;
		}
	}

	private void OnPreRender() {
		if ( QualitySettings.resolutionScalingFixedDPIFactor >= 0.99f ) {
			return;
		}
		if ( lastResolutionScale >= 0.999f ) {
			return;
		}

		cam.targetTexture = dynamicTexture;
		cam.rect = scaledRect;
	}

	private void OnPostRender() {
		if ( cam == null ) {
			cam = GetComponent<Camera>();
			if ( cam == null ) {
				return;
			}
		}
		if ( !cam.enabled ) {
			return;
		}
		if ( QualitySettings.resolutionScalingFixedDPIFactor >= 0.99f ) {
			return;
		}
		if ( lastResolutionScale >= 0.999f ) {
			return;
		}

		cam.targetTexture = null;
		cam.rect = defaultRect;

		if ( IsLastCamera() ) {
			if ( dynamicTexture != null ) {
				// Runs after every camera has restored its viewport, so the whole frame is in the
				// texture.
				Graphics.Blit( dynamicTexture, null, scale, offset );
				dynamicTexture.DiscardContents();
			}
		}
	}

}
