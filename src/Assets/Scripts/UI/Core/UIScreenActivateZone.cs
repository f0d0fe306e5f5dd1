using UnityEngine;
using UnityEngine.Events;
#if UNITY_5_3_OR_NEWER
using UnityEngine.SceneManagement;
#endif

public class UIScreenActivateZone : MonoBehaviour
{
	public bool activateInside = true;
	public Vector3 activateZoneMin;
	public Vector3 activateZoneMax;

	private UIElement uiElement;
	private Bounds testBounds;

	private void Start()
	{
		activateZoneMin.z = -1f;
		activateZoneMax.z = 1f;
		testBounds.SetMinMax(activateZoneMin, activateZoneMax);

		uiElement = GetComponent<UIElement>();
	}

	public void OnInputDown(UIElementInputData inputData)
	{
		if (!enabled)
		{
			return;
		}

		Vector3 viewportPoint = inputData.cam.ScreenToViewportPoint(inputData.position);
		viewportPoint.z = 0f;

		if (testBounds.Contains(viewportPoint) != activateInside)
		{
			uiElement.IgnoreInput(inputData);
		}
	}
}
