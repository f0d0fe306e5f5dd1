using UnityEngine;
using System.Collections.Generic;

public class HeroActiveRoll : MonoBehaviour
{
	public Vector3 rollDirection = Vector3.down;

	float rollThreshold = 0.2f; // threshold in inches

	Hero hero;
	static bool inputDetectionProcessing;
	Vector3 downPosition = Vector3.zero;
	float stationaryTimer;
	static bool rolled;

	void Awake()
	{
		hero = GetComponent<Hero>();
	}

	public static bool Processing
	{
		get { return rolled || inputDetectionProcessing; }
	}

	void Update()
	{
		if (hero == null) return;

		if (!enabled) return;

		if (!hero.CanRoll)
		{
			rolled = false;
			inputDetectionProcessing = false;
			return;
		}

		List<InputData> inputs = InputManager.inputData;
		if (inputs.Count > 0 && !inputs[0].processed)
		{

			// The roll has already been performed for this input ignore further input until it is determined to be processed
			if (rolled)
			{
				inputs[0].processed = true;
				return;
			}

			// Reactivate decetion processing for this input when the touch began
			if (inputs[0].phase == TouchPhase.Began)
			{
				inputDetectionProcessing = true;
				stationaryTimer = Hero.ActiveInputStationaryTimeout;
				downPosition = inputs[0].position;
			}

			// When detection is not processing skip further processing
			if (!inputDetectionProcessing)
				return;

			// Cancel the input processing if the input has been stationary for X seconds
			if (inputs[0].phase == TouchPhase.Stationary)
			{
				stationaryTimer -= TimeController.deltaRealtime;
				if (stationaryTimer <= 0.0f)
					inputDetectionProcessing = false;
			}

			// Cancel the in progress input processing if the total drag movement is opposite the direction of the roll (with threshold)
			if (inputs[0].phase == TouchPhase.Moved &&
				Vector3.Dot(inputs[0].totalDeltaPosition, rollDirection) < Hero.ActiveInputDirectionThreshold)
			{
				inputDetectionProcessing = false;
			}


			if (inputs[0].phase == TouchPhase.Ended)
			{
				// Does the total drag distance exceed the threshold
				float rollDistance = Mathf.Abs(inputs[0].position.y - downPosition.y) / Screen.dpi;

				if (rollDistance > rollThreshold &&
					Vector3.Dot(inputs[0].totalDeltaPosition, rollDirection) > Hero.ActiveInputDirectionThreshold)
				{
					rolled = hero.TryRoll();
				}

				// Input detection is done, end processing (so that the next phase will be recognized)
				inputDetectionProcessing = false;
			}

			if (inputs[0].totalTime > Hero.ActiveInputTimeout)
			{
				inputDetectionProcessing = false;
				return;
			}
		}
		else if (inputs.Count == 0)
		{
			rolled = false;
			inputDetectionProcessing = false;
		}
	}
}
