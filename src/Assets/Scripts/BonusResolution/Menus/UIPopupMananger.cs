/*
 * Static front end for a UIMenuManager on the same GameObject that runs popups. ShowPopup
 * instances a popup from the manager's prefabs or from a given component and transitions to it.
 * Dismiss pops the popup or removes it from the stack, then destroys it after its Off transition.
 * IsShowingPopup also counts the frame of a popup change, which it learns through onUIMenuChanged.
 */
using UnityEngine;

public class UIPopupMananger : MonoBehaviour {
	/// <summary>
	/// Taken in Awake from the UIMenuManager on this GameObject.
	/// </summary>
	static UIMenuManager popupMananger;

	public static bool SelfTransitioning
	{
		get { return popupMananger != null && popupMananger.SelfTransitioning;}
	}

	static int lastPopupChangedFrame;
	public static bool IsShowingPopup
	{
		// The >= test keeps this true for the whole frame of a change, even after the popup has
		// left the stack.
		get { return lastPopupChangedFrame >= Time.frameCount || popupMananger.GetCurrentMenu() != null || SelfTransitioning;}
	}

	public static bool IsCurrentPopup(string popupName)
	{
		UIMenu currentMenu = popupMananger.GetCurrentMenu();
		return currentMenu != null && currentMenu.name == popupName;
	}

	public static UIMenuManager GetInstance() {
		return popupMananger;
	}
	
	void Awake() {
		popupMananger = GetComponent<UIMenuManager>();
		popupMananger.onUIMenuChanged += PopupChanged;
	}

	void PopupChanged(UIMenu menu, UIMenu oldMenu){
		if(menu != null || oldMenu != null) { // Don't mark it as changed if we're just transitioning between background menus.
			lastPopupChangedFrame = Time.frameCount;
		}
	}

	/// <summary>
	/// Each call makes a new instance. The default Pop replaces the current popup instead of
	/// stacking above it.
	/// </summary>
	public static T ShowPopup<T>(string popupName, UIMenuManager.StackOptions stackOption = UIMenuManager.StackOptions.Pop) where T : Component {
		UIMenu menu = popupMananger.GetMenuPrefab(popupName);
		UIMenu instacedMenu = popupMananger.InstanceMenu(menu);
		popupMananger.TransitionToMenu(instacedMenu, UIMenuManager.TransitionType.Forward, stackOption, UIMenuManager.TransitionOptions.TransitionBoth);
		
		return instacedMenu.GetComponent<T>();
	}

	public static T ShowPopup<T>(T popup, UIMenuManager.StackOptions stackOption = UIMenuManager.StackOptions.Pop) where T : Component {
		UIMenu menu = popup.GetComponent<UIMenu>();
		UIMenu instacedMenu = popupMananger.InstanceMenu(menu);
		popupMananger.TransitionToMenu(instacedMenu, UIMenuManager.TransitionType.Forward, stackOption, UIMenuManager.TransitionOptions.TransitionBoth);
		
		return instacedMenu.GetComponent<T>();
	}

	public static void Dismiss<T>(T popup, UIMenuManager.TransitionType transitionType = UIMenuManager.TransitionType.Forward) where T : Component {
		if (popup == null) {
			return;
		}

		UIMenu currentPopup = popupMananger.GetCurrentMenu();
		float popupTransitionTime = 0;
		// Compared by GameObject because T may be any component on the popup.
		if (currentPopup != null && currentPopup.gameObject == popup.gameObject) {
			popupTransitionTime = popupMananger.PopTransitionMenu(transitionType);
		} else {
			popupMananger.RemoveFromMenuStack(popup.GetComponent<UIMenu>());
		}

		// The delay equals the Off transition time, so the object lasts until its animation ends;
		// a popup that was not on top gets no delay.
		Object.Destroy(popup.gameObject, popupTransitionTime);
	}
}
