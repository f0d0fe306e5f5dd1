/*
 * On Start, the first instance to run while the static flag is set clears the flag and opens its
 * menu with StackOptions.Clear. It skips opening when onlyDefaultIfNoMenuActive is set and a menu
 * is already current. TransitionToMenuParameters is a serializable bundle of a menu name and the
 * three transition options.
 */
using UnityEngine;

public class SetDefaultMenu : MonoBehaviour 
{
	/// <summary>
	/// Static, so it is shared by all instances and stays false once any instance has consumed it.
	/// This holds even when that instance then declined to open its menu.
	/// </summary>
	public static bool useDefaultMenu = true;
	public bool onlyDefaultIfNoMenuActive;
	public UIMenu menu;

	void Start()
	{
		if(useDefaultMenu)
		{
			// Cleared before the active-menu check, so a declined open still uses up the default.
			useDefaultMenu = false;
			bool shouldOpen = true;

			if( onlyDefaultIfNoMenuActive && UIMenuManager.GetInstance().GetCurrentMenu() != null )
			{
				shouldOpen = false;
			}

			if(shouldOpen)
			{
				UIMenuManager.GetInstance().TransitionToMenu(menu, UIMenuManager.TransitionType.Forward, UIMenuManager.StackOptions.Clear, UIMenuManager.TransitionOptions.TransitionBoth);
			}
		}
	}
}

[System.Serializable]
public class TransitionToMenuParameters 
{
	public string menuName;
	public UIMenuManager.TransitionType transitionType;
	public UIMenuManager.StackOptions stackOption;
	public UIMenuManager.TransitionOptions transitionOption;

	public TransitionToMenuParameters()
	{
		menuName = "";
		transitionType = UIMenuManager.TransitionType.Forward;
		stackOption = UIMenuManager.StackOptions.Pop;
		transitionOption = UIMenuManager.TransitionOptions.TransitionBoth;
	}

	public TransitionToMenuParameters(string newMenuName, UIMenuManager.TransitionType newTransitionType, UIMenuManager.StackOptions newStackOption, UIMenuManager.TransitionOptions newTransitionOption )
	{
		menuName = newMenuName;
		transitionType = newTransitionType;
		stackOption = newStackOption;
		transitionOption = newTransitionOption;
	}
}
