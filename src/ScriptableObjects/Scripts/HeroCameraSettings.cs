/*
 * Holds one set of camera parameters that HeroCamera copies, blends between and mutates.
 * HeroCameraSettings wraps a set as a component. Rotations, lastSplineT and TriggerTransform are
 * auto-properties, so Unity does not serialize them. They hold runtime blend and spline-search
 * state.
 */
using UnityEngine;

[System.Serializable]
public class HeroCameraSettingsData
{
	public float fieldOfView;

	public Vector3 forward;

	public Vector3 pan;

	public AnimationClip cameraAnimationClip;

	public float crossfadeDuration;

	public bool disableCameraTracking;
	public Quaternion rotation
	{
		get;
		set;
	}
	public Quaternion rotationStart
	{
		get;
		set;
	}
	public Quaternion rotationEnd
	{
		get;
		set;	
	}
	
	public Spline spline;

	public float lastSplineT
	{
		get;
		set;
	}

	public Transform TriggerTransform
	{
		get;
		set;
	}

	public Transform point;

	public bool preview;

	/// <summary>
	/// References such as spline, point, clip and TriggerTransform are shared, not duplicated.
	/// </summary>
	public void CopyFrom(HeroCameraSettingsData other)
	{
		fieldOfView = other.fieldOfView;
		forward = other.forward;
		pan = other.pan;
		cameraAnimationClip = other.cameraAnimationClip;
		crossfadeDuration = other.crossfadeDuration;
		disableCameraTracking = other.disableCameraTracking;
		TriggerTransform = other.TriggerTransform;
		spline = other.spline;
		point = other.point;
		lastSplineT = other.lastSplineT;

		rotation = other.rotation;
		rotationStart = other.rotationStart;
		rotationEnd = other.rotationEnd;
	}

	public void SetDefaultValues()
	{
		fieldOfView = 23f;
		forward = Vector3.forward;
		pan = new Vector3(2f, 0.5f, -12f);
		cameraAnimationClip = null;
		crossfadeDuration = 1f;
		disableCameraTracking = false;
		TriggerTransform = null;
		spline = null;
		point = null;
		// -1 means no known spline parameter, so HeroCamera searches the whole spline.
		lastSplineT = -1;
		rotation = rotationStart = rotationEnd = Quaternion.identity;
	}

	public HeroCameraSettingsData()
	{
		SetDefaultValues();
	}
}

public class HeroCameraSettings : MonoBehaviour
{
	public HeroCameraSettingsData settings = new HeroCameraSettingsData();

	public HeroCameraSettings()
	{
		// Reapplies the defaults that the data constructor already set.
		settings.SetDefaultValues();
	}
}
