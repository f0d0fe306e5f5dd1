using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Singleton that rebuilds inputDataList every frame. It holds real touches first, then the
/// mouse-as-touch, then injected soak touches. InputData objects cycle from pool to inputDataList
/// to oldInputDataList and back to the pool. Callers must not keep them past the next frame,
/// because they get reinitialised.
/// </summary>
public class InputManager : MonoBehaviour
{
	public enum InputType
	{
		MouseInput,
		TouchInput
	}

	private static InputManager inputManagerInstance;
	private static bool debugInstance = false;

	//Properties of a single tap when a fingerId does not have an associated tap time.
	public float tapTime = .3f;	//Set a tap time in seconds that constitutes a tap
	public bool overrideSingleTapTimeout = true; //Override the tap time on this finger and apply to just this frame.

	//Properties for detecting a series of taps in quick succession.
	public float multiTapTimeout = .3f; //If you tap once, and tap again within this time then consider it a multitap action. This does not override the single tap override.

	//Settings to decide when a touch has moved.
	public int totalMovedThreshold; //Threshold of movement across the screen from when the finger first touched to when it is lifted.
	public int frameMovedThreshold;//Threshold of movement from frame to frame.
	public bool overrideMovedThreshold = true; //Override the moved threshold setting and apply to this frame.

	public InputType inputType;
	public string fakeTouchAxis = "Fire1";
	public bool debugInput = false;

	private List<InputData> inputDataPool = new List<InputData>(32);
	private List<InputData> oldInputDataList = new List<InputData>(16);
	public List<InputData> inputDataList = new List<InputData>(16);
	private InputData hoverData = new InputData();
	private InputData lastFakeMouseTouch;
	private float lastTapTimer;
	private int lastTapCount;

	private static List<InputData> externalFakeTouches = new List<InputData>();

	public static InputType CurrentInputType
	{
		get
		{
			return GetInstance().inputType;
		}
	}

	public static InputManager GetInstance()
	{
		return inputManagerInstance;
	}

	public static List<InputData> inputData
	{
		get
		{
			// Returns an empty list before Start has registered an instance, so callers can always
			// iterate.
			if(inputManagerInstance == null) 
			{
				return new List<InputData>();
			}

			return GetInstance().inputDataList;
		}
	}

	public static InputData HoverData
	{
		get
		{
			return GetInstance().hoverData;
		}
	}

	void Start()
	{
		// Set before the singleton check, so a duplicate that is about to be destroyed still has a
		// non-null value.
		lastFakeMouseTouch = new InputData ();

		if (inputManagerInstance == null)
		{
			inputManagerInstance = this;

			hoverData = new InputData ();

			for (int i = 0; i < 32; i++)
			{
				inputDataPool.Add (new InputData ());
			}
		} 
		else 
		{
			if(inputManagerInstance != this) 
			{
				if(debugInstance)
				{
					Debug.Log("UIManager already exists. Deleting new UIManager and keeping the old one.");
				}

				Destroy(gameObject);
			}
		}
	}

	void Update()
	{
		switch (inputType) 
		{
			case InputType.MouseInput:
			    HoverDataUpdate ();
				TouchUpdate ();
				break;
			case InputType.TouchInput:
				TouchUpdate ();
				break;
		}
	}

	/// <summary>
	/// Hover data is always phase Ended with id 0, and is valid only in MouseInput mode. The new
	/// object is popped before the old one is returned to the pool, so the pool can never hand back
	/// the current hoverData.
	/// </summary>
	void HoverDataUpdate()
	{
		//Populate a Data object with similar information to a touch
		InputData data = GetNewInputData();
		data.position = Input.mousePosition;
		data.deltaTime = Time.deltaTime;
		data.totalTime = Time.deltaTime;
		data.phaseTime = Time.deltaTime;

		if (hoverData != null)
		{
			data.deltaPosition = data.position - hoverData.position;
		} 
		else 
		{
			data.deltaPosition = Vector3.zero;
		}

		data.phase = TouchPhase.Ended;
		data.id = 0;
		data.type = InputData.InputDataType.Mouse;
		data.frameCount = 0;
		data.tapCount = 0;
		data.valid = (inputType == InputType.MouseInput);

		hoverData.valid = false;
		inputDataPool.Add(hoverData);
		hoverData = data;
	}

	/// <summary>
	/// Takes from the front of the pool and allocates only when the pool is empty. Objects returned
	/// by TouchUpdate refill it.
	/// </summary>
	InputData PopInputData()
	{
		InputData inputDataObject;
		if (inputDataPool.Count > 0) 
		{
			inputDataObject = inputDataPool [0];
			inputDataPool.RemoveAt (0);
		} 
		else 
		{
			inputDataObject = new InputData ();
		}

		return inputDataObject;
	}

	InputData GetNewInputData()
	{
		InputData inputDataObject = PopInputData ();
		inputDataObject.Initialise ();

		return inputDataObject;
	}

	InputData GetNewInputData(Touch touch)
	{
		InputData inputDataObject = PopInputData ();
		inputDataObject.Initialise (touch);

		return inputDataObject;
	}

	InputData GetNewInputData(InputData inputData)
	{
		InputData inputDataObject = PopInputData ();
		inputDataObject.Initialise (inputData);

		return inputDataObject;
	}

	/// <summary>
	/// Null is ignored. The touch is retyped, appended after all other input on the next
	/// TouchUpdate, and then joins the recycle path into the pool, so the caller gives up
	/// ownership.
	/// </summary>
	public static void AddFakeTouch(InputData fakeTouch)
	{
		if (fakeTouch != null) 
		{
			fakeTouch.type = InputData.InputDataType.SoakModeTouch;
			externalFakeTouches.Add (fakeTouch);
		}
	}

	void TouchUpdate()
	{
		//Used to monitor for multitap taps.
		lastTapTimer -= Time.deltaTime;

		if(lastTapTimer < 0)
		{
			lastTapCount = 0;
		}
		
		//Move the inputDataList to the oldList in preparation for polling more input data.
		inputDataPool.AddRange (oldInputDataList);
		oldInputDataList.Clear ();
		oldInputDataList.AddRange (inputDataList);
		inputDataList.Clear();

		//Artificially generates touch data from mouse input
		InputData fakeTouch = GetNewInputData ();

		// The mouse counts as a touch only while the axis is held past 0.1 and no real touch
		// exists.
		if (Input.GetAxisRaw (fakeTouchAxis) > 0.1f && Input.touchCount <= 0)
		{
			if(debugInput)
			{
				Debug.Log("DebugInput: frame: " + Time.frameCount.ToString() + " Processing mouse input.");
			}

			fakeTouch.position = Input.mousePosition;
			fakeTouch.startPosition = Input.mousePosition;
			fakeTouch.deltaTime = Time.deltaTime;
			fakeTouch.totalTime = Time.deltaTime;
			fakeTouch.phaseTime = Time.deltaTime;
			fakeTouch.deltaPosition = Vector3.zero;
			fakeTouch.phase = TouchPhase.Began;
			fakeTouch.id = 0;
			fakeTouch.type = InputData.InputDataType.FakeMouseTouch;
            fakeTouch.frameCount = 1;
			fakeTouch.tapCount = lastTapCount;
			fakeTouch.valid = true;

			//Calculte differences
			if (lastFakeMouseTouch != null && lastFakeMouseTouch.valid == true)
			{
				fakeTouch.deltaPosition = fakeTouch.position - lastFakeMouseTouch.position;
				fakeTouch.startPosition = lastFakeMouseTouch.startPosition;
				fakeTouch.totalDeltaPosition = fakeTouch.position - fakeTouch.startPosition;
				fakeTouch.deltaTime = Time.deltaTime;
				fakeTouch.totalTime = lastFakeMouseTouch.totalTime + Time.deltaTime;
				fakeTouch.frameCount = lastFakeMouseTouch.frameCount + 1;

				//Calculate the phase state based on character movement thresholds
				if (fakeTouch.totalDeltaPosition.sqrMagnitude > totalMovedThreshold * totalMovedThreshold && fakeTouch.deltaPosition.sqrMagnitude > frameMovedThreshold * frameMovedThreshold)
				{
					fakeTouch.phase = TouchPhase.Moved;
				}
				else
				{
					fakeTouch.phase = TouchPhase.Stationary;
				}

				//Update the phase time for this phase.
				if(fakeTouch.phase == lastFakeMouseTouch.phase)
				{
					fakeTouch.phaseTime = lastFakeMouseTouch.phaseTime + Time.deltaTime;
				}
				else
				{
					fakeTouch.phaseTime = Time.deltaTime;
				}
			}
		}
		else if(fakeTouch.valid == false && lastFakeMouseTouch != null && lastFakeMouseTouch.valid == true && lastFakeMouseTouch.phase != TouchPhase.Ended && lastFakeMouseTouch.phase != TouchPhase.Canceled)
		{
			fakeTouch.Initialise (lastFakeMouseTouch); //Keep the last data in the end
            
			fakeTouch.processed = false;
			fakeTouch.phase = TouchPhase.Ended;

			//Detect taps
			if (fakeTouch.totalTime < tapTime)
			{
				fakeTouch.tapCount++;
				fakeTouch.wasTap = true;
				lastTapCount = fakeTouch.tapCount;
				lastTapTimer = multiTapTimeout;
			}
		}

		lastFakeMouseTouch = fakeTouch;

		//Populate the inputDataList
		if (Input.touchCount > 0)
		{
            Touch[] touches = Input.touches;
            foreach (Touch touch in touches)
			{
				//Convert to a Data Object
				InputData touchObject = GetNewInputData (touch);
                touchObject.frameCount = 1;
                bool oldTouchFound = false;
                
                TouchPhase oldPhase = TouchPhase.Canceled;
                float oldPhaseTime = 0;
                
                // Match by finger id against last frame. An unmatched id keeps its initialised
                // timing and a frameCount of 1.
                for (int oldInputIndex = 0; oldInputIndex < oldInputDataList.Count; oldInputIndex++)
                {
                    InputData oldTouchObject = oldInputDataList[oldInputIndex];

                    if (oldTouchObject.id == touchObject.id)
                    {
                        touchObject.deltaTime = touchObject.frameTime - oldTouchObject.frameTime;

                        // Total time only accumulates while the previous touch was active. An id
                        // reused after Ended or Canceled starts over.
                        if (oldTouchObject.phase != TouchPhase.Ended && oldTouchObject.phase != TouchPhase.Canceled)
                        {
                            touchObject.totalTime = oldTouchObject.totalTime + touchObject.deltaTime;
                        }

                        oldTouchFound = true;
                        oldPhase = oldTouchObject.phase;
                        oldPhaseTime = oldTouchObject.phaseTime;
                        //Update the old touch position, total move distance and latest move speed.
                        touchObject.startPosition = oldTouchObject.startPosition;
                        touchObject.totalDeltaPosition = touchObject.position - touchObject.startPosition;
                        touchObject.deltaPosition = touchObject.position - oldTouchObject.position;
                        touchObject.frameCount = oldTouchObject.frameCount + 1;

						break;
                    }
                }

                // With the override on, a tap needs both a tapCount above zero and a hold shorter
                // than tapTime. With it off, the tapCount alone decides.
                if (touchObject.phase == TouchPhase.Ended && touchObject.tapCount > 0)
                {
                    if (overrideSingleTapTimeout && touchObject.totalTime < tapTime)
                    {
                        touchObject.wasTap = true;
                    }
                    else if (!overrideSingleTapTimeout)
                    {
                        touchObject.wasTap = true;
                    }
                }

				// The thresholds are deliberately asymmetric. Moved drops to Stationary if either
				// movement is below its threshold, but Stationary becomes Moved only if both
				// exceed theirs. Values exactly at a threshold keep the phase they had.
				if(overrideMovedThreshold)
				{
					//Calculate the phase state based on character movement thresholds
					if(touchObject.phase == TouchPhase.Moved)
					{
						if (touchObject.totalDeltaPosition.sqrMagnitude < totalMovedThreshold * totalMovedThreshold || touchObject.deltaPosition.sqrMagnitude < frameMovedThreshold * frameMovedThreshold)
						{
							touchObject.phase = TouchPhase.Stationary;
						}
					}
					else
					{
						if(touchObject.phase == TouchPhase.Stationary)
						{
							if(touchObject.totalDeltaPosition.sqrMagnitude > totalMovedThreshold * totalMovedThreshold && touchObject.deltaPosition.sqrMagnitude > frameMovedThreshold * frameMovedThreshold)
							{
								touchObject.phase = TouchPhase.Moved;
							}
						}
					}
				}

                //Update the phase time for this phase.
                if (oldTouchFound && touchObject.phase == oldPhase)
                {
                    touchObject.phaseTime = oldPhaseTime + touchObject.deltaTime;
                }
                else
                {
                    touchObject.phaseTime = touchObject.deltaTime;
                }

				//Add it to the inputDataList
				inputDataList.Add(touchObject);

				if(debugInput)
				{
					Debug.Log("DebugTouch: frame: " + Time.frameCount.ToString() + " touches.Length: " + touches.Length.ToString());
					Debug.Log("Id: " + touch.fingerId.ToString());
					Debug.Log("Phase: " + touch.phase.ToString());
				}
			}
		}

		if (fakeTouch.valid == true) 
		{
			if(debugInput)
			{
				Debug.Log("DebugInput: frame: " + Time.frameCount.ToString() + " Adding mouse input.");
			}

            inputDataList.Add(fakeTouch);
		}
        else
        {
            // An invalid fake touch goes straight back to the pool. Clearing lastFakeMouseTouch
            // makes the next press start without deltas from an older one.
            inputDataPool.Add(fakeTouch);
			fakeTouch = null;
			lastFakeMouseTouch = null;
        }

		if (externalFakeTouches.Count > 0) 
		{
			inputDataList.AddRange (externalFakeTouches);
			externalFakeTouches.Clear ();
		}

		if(debugInput && inputDataList.Count > 0)
		{
			Debug.Log("DebugInput: frame: " + Time.frameCount.ToString() + " inputDataList.Count: " + inputDataList.Count.ToString());

			for(int inputIndex = 0; inputIndex < inputDataList.Count; inputIndex++)
			{
				InputData inputData = inputDataList[inputIndex];

				Debug.Log("Id: " + inputData.id.ToString());
				Debug.Log("Phase: " + inputData.phase.ToString());
				Debug.Log("WasTap: " + inputData.wasTap.ToString());
			}
		}
	}

    /// <summary>
    /// Detached and empties out both the new and the old lists of input data
    /// </summary>
    public void Flush()
    {
        // Cleared entries are not returned to inputDataPool, so PopInputData allocates new ones
        // once the pool runs dry.
        oldInputDataList.Clear();
        inputDataList.Clear();
    }
}
