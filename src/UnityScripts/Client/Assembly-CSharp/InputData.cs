/*
 * Holds one pointer sample: where it is, how far it moved since the last sample and since it
 * began, timing, tap data and phase, plus a tag for the kind of input it came from. It is filled
 * from a Unity Touch, through the Touch constructor or Initialise(Touch), or by copying every
 * field of another instance. Initialise() puts an instance back into its unused state so it can be
 * refilled. valid marks whether the instance holds a sample.
 */
using UnityEngine;

public class InputData
{
	public enum InputDataType
	{
		Mouse,
		FakeMouseTouch,
		FingerTouch,
		SoakModeTouch
	}

	public Vector3 position = Vector3.zero;
	public Vector3 deltaPosition = Vector3.zero;
	public Vector3 totalDeltaPosition = Vector3.zero;
	public Vector3 startPosition = Vector3.zero;
	public float deltaTime;
	public float totalTime;
	public float phaseTime;
	public float frameTime;
	public int frameCount;
	public int tapCount;
	public bool wasTap;
	public int id;
	public InputDataType type = InputDataType.FakeMouseTouch;
	public TouchPhase phase = TouchPhase.Ended;
	public bool valid;

	public bool processed;

	public InputData()
	{
		valid = false;
	}

	/// <summary>
	/// Touch positions are 2D and widen to Vector3 with z set to 0. totalTime and phaseTime both
	/// start at this first frame's deltaTime. Initialise(Touch) repeats these steps, so any change
	/// here must be made there too.
	/// </summary>
	public InputData(Touch source)
	{
		position = startPosition = source.position;
		deltaPosition = totalDeltaPosition = source.deltaPosition;
		deltaTime = source.deltaTime;
		totalTime = source.deltaTime;
		phaseTime = source.deltaTime;
		frameTime = Time.time;
		frameCount = 0;
		tapCount = source.tapCount;
		wasTap = false;
		id = source.fingerId;
		valid = true;
		processed = false;
		type = InputDataType.FingerTouch;
		phase = source.phase;
	}

	/// <summary>
	/// Sets every field back to its declared initial value, except frameTime, which takes the
	/// current Time.time.
	/// </summary>
	public void Initialise()
	{
		position = Vector3.zero;
		deltaPosition = Vector3.zero;
		startPosition = Vector3.zero;
		totalDeltaPosition = Vector3.zero;
		deltaTime = 0f;
		totalTime = 0f;
		phaseTime = 0f;
		frameTime = Time.time;
		frameCount = 0;
		tapCount = 0;
		wasTap = false;
		id = 0;
		valid = false;
		processed = false;
		type = InputDataType.FakeMouseTouch;
		phase = TouchPhase.Ended;
	}

	public void Initialise (Touch source)
	{
		position = startPosition = source.position;
		deltaPosition = totalDeltaPosition = source.deltaPosition;
		deltaTime = source.deltaTime;
		totalTime = source.deltaTime;
		phaseTime = source.deltaTime;
		frameTime = Time.time;
		frameCount = 0;
		tapCount = source.tapCount;
		wasTap = false;
		id = source.fingerId;
		valid = true;
		processed = false;
		type = InputDataType.FingerTouch;
		phase = source.phase;
	}

	public InputData(InputData other)
	{
		Initialise (other);
	}

	public void Initialise (InputData other)
	{
		position = other.position;
		deltaPosition = other.deltaPosition;
		startPosition = other.startPosition;
		totalDeltaPosition = other.totalDeltaPosition;
		deltaTime = other.deltaTime;
		totalTime = other.totalTime;
		phaseTime = other.phaseTime;
		frameTime = other.frameTime;
		frameCount = other.frameCount;
		tapCount = other.tapCount;
		wasTap = other.wasTap;
		id = other.id;
		valid = other.valid;
		processed = other.processed;
		type = other.type;
		phase = other.phase;
	}
}
