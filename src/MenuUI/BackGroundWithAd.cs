/*
 * Shows the popup named PopupBackgroundNoPause through UIPopupMananger with the given stack
 * option, and dismisses it with a forward transition.
 */
using UnityEngine;
using static UIMenuManager;

public class BackGroundWithAd : MonoBehaviour
{
	public static BackGroundWithAd GetInstance(
		StackOptions stackOptions = StackOptions.Pop)
	{
		return UIPopupMananger.ShowPopup<BackGroundWithAd>("PopupBackgroundNoPause",
			stackOptions);
	}

	public void Dimiss()
	{
		UIPopupMananger.Dismiss(this, TransitionType.Forward);
	}
}
