/*
 * Handles the quit and main menu buttons, both ignored while a popup shows. Quitting asks for
 * confirmation and calls Application.Quit only on the exit choice.
 */
using UnityEngine;

public class AndroidExitGame : MonoBehaviour 
{
	public void QuitApp()
	{
		if(UIPopupMananger.IsShowingPopup)
		{
			return;
		}
		
		var popup = GenericPopup.GetInstance(UIMenuManager.StackOptions.Pop);
		popup.ShowPopupAndTranslate("ID_EXIT_GAME_POPUP", 
			"ID_NO", null,
			"ID_EXIT", Quit);
	}
	
	void Quit()
	{
		Application.Quit();
	}
	
	public void MainMenu()
	{
		if(UIPopupMananger.IsShowingPopup)
		{
			return;
		}
		
		UIFlowController.ShowMainMenu();
	}
}
