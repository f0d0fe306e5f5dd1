/*
 * Flags the input data as processed in each of its five input callbacks (down, up, moved,
 * stationary and tapped), and reads or changes nothing else.
 */
using UnityEngine;

public class UIBlockInput : MonoBehaviour
{
	public void OnInputDown(UIElementInputData inputData)
	{
		inputData.processed = true;
	}

	public void OnInputUp(UIElementInputData inputData)
	{
		inputData.processed = true;
	}

	public void OnInputMoved(UIElementInputData inputData)
	{
		inputData.processed = true;
	}

	public void OnInputStationary(UIElementInputData inputData)
	{
		inputData.processed = true;
	}

	public void OnInputTapped(UIElementInputData inputData)
	{
		inputData.processed = true;
	}
}
