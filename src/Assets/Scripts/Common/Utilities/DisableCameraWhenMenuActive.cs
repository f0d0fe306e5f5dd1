/*
 * Switches a set of cameras off while the menu manager's background menu is one of the listed
 * menus, and back on otherwise.
 */
using UnityEngine;

public class DisableCameraWhenMenuActive : MonoBehaviour 
{
	bool camerasEnabled = true;

	public UIMenu[] disableCameraMenus;
	public Camera[] camerasToDisable;
	// Use this for initialization
	void Start () 
	{
		UIMenuManager instance = UIMenuManager.GetInstance();
		UIMenuManager.GetInstance().onUIBackgroundChanged += OnUIBackgroundChanged;

		for (int i = 0; i < disableCameraMenus.Length; ++i)
		{
			// Replaces each listed menu with the manager's instance of it, so the reference
			// comparison below matches the menus the manager reports.
			disableCameraMenus[i] = instance.GetUIMenuInstance(disableCameraMenus[i]);
		}
	}

	void OnUIBackgroundChanged(UIMenu oldMenu, UIMenu newMenu)
	{
		bool enableCamera = true;

		for (int i = 0; i < disableCameraMenus.Length; ++i)
		{
			if (disableCameraMenus[i] == newMenu)
			{
				enableCamera = false;
				break;
			}
		}

		// Cameras change only when the wanted state differs from the last one applied, which
		// starts as enabled.
		if (enableCamera != camerasEnabled)
		{
			for (int i = 0; i < camerasToDisable.Length; ++i)
			{
				camerasToDisable[i].enabled = enableCamera;
			}
			camerasEnabled = enableCamera;
		}
	}
}
