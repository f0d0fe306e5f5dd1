using UnityEngine;
using System.Collections.Generic;

public class HeroActiveJump : MonoBehaviour
{
	public Vector3 jumpDirection = Vector3.up;

	float jumpThreshold = 0.15f; // threshold in inches

	Hero hero;
	static bool inputDetectionProcessing;
	Vector3 downPosition = Vector3.zero;
	float stationaryTimer;
	static bool jumpped;

	void Awake()
	{
		hero = GetComponent<Hero>();
	}

	public static bool Processing
	{
		get { return jumpped || inputDetectionProcessing; }
	}


	void Update()
	{
		if (hero == null) return;

		if (!enabled) return;

		if (!hero.CanJump)
		{
			jumpped = false;
			inputDetectionProcessing = false;
			return;
		}

		List<InputData> inputs = InputManager.inputData;
		if (inputs.Count > 0 && !inputs[0].processed)
		{

			// The jump has already been performed for this input ignore further input until it is determined to be processed
			if (jumpped)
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

			// Cancel the in progress input processing if the total drag movement is opposite the direction of the throw (with threshold)
			if (inputs[0].phase == TouchPhase.Moved &&
				Vector3.Dot(inputs[0].totalDeltaPosition, jumpDirection) < Hero.ActiveInputDirectionThreshold)
			{
				inputDetectionProcessing = false;
			}


			if (inputs[0].phase == TouchPhase.Ended || (inputs[0].phase == TouchPhase.Moved && hero.HeroActionState != HeroActionState.None))
			{
				// Does the total drag distance exceed the threshold
				float throwDistance = Mathf.Abs(inputs[0].position.y - downPosition.y) / Screen.dpi;

				if (throwDistance > jumpThreshold &&
					Vector3.Dot(inputs[0].totalDeltaPosition, jumpDirection) > Hero.ActiveInputDirectionThreshold)
				{
					jumpped = hero.TryJump();
				}

				// Input detection is done, end processing (so that the next phase will be recognized)
				if (inputs[0].phase == TouchPhase.Ended)
				{
					inputDetectionProcessing = false;
				}
			}

			if (inputs[0].totalTime > Hero.ActiveInputTimeout)
			{
				inputDetectionProcessing = false;
				return;
			}
		}
		else if (inputs.Count == 0)
		{
			jumpped = false;
			inputDetectionProcessing = false;
		}
	}
}
