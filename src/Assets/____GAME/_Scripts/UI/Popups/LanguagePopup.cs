/*
 * While this popup is enabled it pushes the main menu background as a menu. When disabled it pops
 * that menu, but only if it is still the current one, so a menu opened on top of it is not popped.
 */
using UnityEngine;

public class LanguagePopup : MonoBehaviour
{

	void OnEnable ()
	{
		UIMenuManager.GetInstance().TransitionToMenu("MainMenuBackground", UIMenuManager.TransitionType.Forward, UIMenuManager.StackOptions.Push);
	}

	void OnDisable ()
	{
		if (UIMenuManager.GetInstance().IsCurrentMenu("MainMenuBackground"))
		{
			UIMenuManager.GetInstance().PopTransitionMenu();
		}
	}
}
