// Menus move through UIMenuManager's stack with their transitions and events; popups show and dismiss; the back
// button asks to leave the game.
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class MenuTests : GameTest
{
	static UIMenuManager Menus => UIMenuManager.GetInstance();

	// The title, as a run after the tutorial's completion starts.
	internal static void BootToTitle(System.Action restart)
	{
		Boot(12f);
		TutorialManager.MarkTutorialComplete("TUTORIAL_LEVEL");
		LoadSaveManager.Save();
		restart();
		Boot(12f);
	}

	[Fact]
	public void MenusGoForwardAndBackThroughTheStackWithTheirTransitions()
	{
		Boot(12f);
		var changes = new List<string>();
		// Records "old>new", with "-" for no menu; a UnityEngine.Object tests false when null or
		// destroyed.
		Menus.onUIMenuChanged += (menu, old) => changes.Add((old ? old.name : "-") + ">" + (menu ? menu.name : "-"));
		var hud = Menus.GetCurrentMenu();
		var other = Menus.GetMenu("MainMenuBackground");
		var transitionsOff = 0;
		hud.onTransitionOff += type => transitionsOff++;

		// A Push keeps the HUD active beside the incoming menu until the transition ends. The 0.25
		// returned is its length, which the 0.3 s runs below outlast.
		Assert.Equal(0.25f, Menus.TransitionToMenu("MainMenuBackground", UIMenuManager.TransitionType.Forward, UIMenuManager.StackOptions.Push));
		Assert.True(other.gameObject.activeSelf && hud.gameObject.activeSelf && Menus.Transitioning);
		Assert.Equal("MainMenuBackgroundOn", other.animatorComponent.GetCurrentAnimatorClipInfo(0)[0].clip.name);
		Engine.Run(0.3f, 1f / 30f);
		Assert.False(hud.gameObject.activeSelf || Menus.Transitioning);

		Menus.PopTransitionMenu(UIMenuManager.TransitionType.Back);
		Assert.Equal("HUDSimpleMenuOn", hud.animatorComponent.GetCurrentAnimatorClipInfo(0)[0].clip.name);
		Engine.Run(0.3f, 1f / 30f);
		Assert.Equal("HUDSimpleMenu", CurrentMenu());
		Assert.False(other.gameObject.activeSelf);
		Assert.True(hud.gameObject.activeSelf);

		// Clear empties the stack, so the pop after it leaves no menu at all.
		Menus.TransitionToMenu("MainMenuBackground", UIMenuManager.TransitionType.Forward, UIMenuManager.StackOptions.Clear);
		Menus.PopTransitionMenu();
		Assert.Null(Menus.GetCurrentMenu());
		Assert.Equal(new[] { "HUDSimpleMenu>MainMenuBackground", "MainMenuBackground>HUDSimpleMenu", "HUDSimpleMenu>MainMenuBackground", "MainMenuBackground>-" }, changes);
		// The HUD goes off twice: on the Push and on the Clear. Coming back on the pop is no
		// transition off.
		Assert.Equal(2, transitionsOff);
	}

	// A name the manager doesn't hold changes nothing; popping an empty stack only warns.
	[Fact]
	public void AnUnknownMenuOrAnEmptyStackLeavesTheMenusAsTheyAre()
	{
		Boot(12f);
		// An unknown name returns 0 and starts no transition.
		Assert.Equal(0f, Menus.TransitionToMenu("NoSuchMenu", UIMenuManager.TransitionType.Forward, UIMenuManager.StackOptions.Clear));
		Assert.Equal("HUDSimpleMenu", CurrentMenu());

		Menus.ClearMenuStack();
		Menus.PopMenu();
		Assert.Equal(0f, Menus.PopTransitionMenu());
		Assert.Null(Menus.GetCurrentMenu());
	}

	// UIHelper's buttons push a menu by name and pop back, with the parameters their invokers hold; a tap while the
	// menus are moving is ignored.
	[Fact]
	public void UIHelperButtonsOpenAMenuAndGoBack()
	{
		Boot(12f);
		// The invoker passes these after the name, in TransitionToMenu's order: transition type,
		// then stack options.
		var forward = new Invoker.Parameter();
		forward.SetEnumParameter(UIMenuManager.TransitionType.Forward);
		var push = new Invoker.Parameter();
		push.SetEnumParameter(UIMenuManager.StackOptions.Push);
		Object.Instantiate(GameAssets.Menu("Navigation", go =>
		{
			var helper = go.AddComponent<UIHelper>();
			MenuAssets.Button("Open", go.transform, new Vector3(-3f, 0f, 0f), new Vector2(2f, 2f), helper, "TransitionToMenu", new Invoker.Parameter { stringParameter = "MainMenuBackground" }, forward, push);
			MenuAssets.Button("Back", go.transform, new Vector3(3f, 0f, 0f), new Vector2(2f, 2f), helper, "PopTransitionMenu");
		}));

		// The buttons are 2 wide at x = −3 and x = 3, so each tap lands on only one.
		Touches.Tap(new Vector3(-3f, 0f, 0f));
		Assert.Equal("MainMenuBackground", CurrentMenu());
		// Still moving from the first tap, so this Back is ignored.
		Touches.Tap(new Vector3(3f, 0f, 0f));
		Assert.Equal("MainMenuBackground", CurrentMenu());
		Engine.Run(0.3f, 1f / 30f);
		// Once the 0.3 s outlasts the transition, Back pops to the HUD.
		Touches.Tap(new Vector3(3f, 0f, 0f));
		Assert.Equal("HUDSimpleMenu", CurrentMenu());
	}

	// GenericPopup: two buttons, one button or none (a loading popup); a tap on a button runs its action and dismisses.
	[Fact]
	public void GenericPopupsShowTheirButtonsAndDismissWithTheirAction()
	{
		BootToTitle(Restart);
		var pressed = "";
		// The arguments are the text, then the left button's text and action, then the right's.
		var popup = GenericPopup.GetInstance().ShowPopupAndTranslate("ID_QUESTION", "ID_NO", () => pressed = "no", "ID_YES", () => pressed = "yes");
		Assert.True(UIPopupMananger.IsShowingPopup);
		Assert.Equal(LocalisationManager.GetLocalisedString("ID_QUESTION"), popup.info.text);
		Assert.True(popup.leftButton.gameObject.activeSelf && popup.rightButton.gameObject.activeSelf);
		Assert.False(popup.centerButton.gameObject.activeSelf || popup.loadingIcon.activeSelf || popup.dismissButton.activeSelf);
		// The show transition ends before the tap, or the tap could be ignored.
		Engine.Run(0.3f, 1f / 30f);

		Touches.Tap(popup.rightButton.transform.position);
		Assert.Equal("yes", pressed);
		Engine.Run(0.3f, 1f / 30f);
		// Unity's == sees a destroyed popup as null; Assert.Null checks the plain reference and
		// would not.
		Assert.True(popup == null);
		Assert.False(UIPopupMananger.IsShowingPopup);
		Assert.Equal("MainMenu", CurrentMenu());

		// With empty left text only the center button shows, carrying the right-hand text and
		// action.
		var single = GenericPopup.GetInstance().ShowPopupAndTranslate("ID_DONE", "", null, "ID_OK", () => pressed = "ok");
		Assert.True(single.centerButton.gameObject.activeSelf);
		Assert.Equal("OK", single.centerText.text);
		single.CenterPressed();
		Assert.Equal("ok", pressed);

		// With only a text there are no buttons and no dismiss: a loading popup.
		var loading = GenericPopup.GetInstance().ShowPopupAndTranslate("ID_LOADING");
		Assert.True(loading.loadingIcon.activeSelf);
		Assert.False(loading.centerButton.gameObject.activeSelf || loading.dismissButton.activeSelf);
	}

	// The title's settings popup opens the account and support popups (SimplePopups); the support popup's buttons open the
	// game's pages; a popup's close button closes it.
	[Fact]
	public void TheSupportPopupOpensTheGamesPagesAndIsDismissed()
	{
		var log = new List<string>();
		// OpenURL shows up only as a log line, so the handler collects them. It is cleared in
		// finally so no later test inherits it.
		Engine.LogHandler = (type, message) => log.Add(message);
		try
		{
			BootToTitle(Restart);
			// Settings is opened anew each time: closing a popup opened from it leaves no popup
			// up.
			SimplePopup Open(string button)
			{
				Touches.Press(Menus.GetMenu("MainMenu").transform.Find("TopBar/SettingsButton"));
				Engine.Run(0.3f, 1f / 30f);
				Touches.Press(UIPopupMananger.GetInstance().GetCurrentMenu().transform.Find("Content/" + button));
				Engine.Run(0.3f, 1f / 30f);
				return UIPopupMananger.GetInstance().GetCurrentMenu().GetComponent<SimplePopup>();
			}
			var account = Open("AccountButton");
			Assert.Equal("AccountPopup", account.name);
			Touches.Press(account.transform.Find("Content/CloseButton"));
			Engine.Run(0.3f, 1f / 30f);
			Assert.False(UIPopupMananger.IsShowingPopup);

			var popup = Open("SupportButton");
			Assert.Equal("SupportPopup", popup.name);
			// The support popup has no dismiss, so its close button is the only way out.
			Assert.False(popup.dismissButton.activeSelf);
			Touches.Tap(popup.transform.Find("Content/FAQButton").position);
			// The FAQ page is seen through the OpenURL line in the log.
			Assert.Contains("Application.OpenURL: https://www.gamestudio.example/majormayhem2faq", log);

			Touches.Tap(popup.transform.Find("Content/CloseButton").position);
			Engine.Run(0.3f, 1f / 30f);
			Assert.True(popup == null);
			Assert.False(UIPopupMananger.IsShowingPopup);
		}
		finally { Engine.LogHandler = null; }
	}

	// The title's background covers the menu scene, whose camera is off until the title gives way; the title's top bar
	// rises to the popup layer over the popups it names (the ad background), not over the others.
	[Fact]
	public void TheTitleCoversTheMenuSceneAndItsTopBarStaysAboveTheAdBackground()
	{
		BootToTitle(Restart);
		var menuCamera = GameObject.Find("MenuCamera").GetComponent<Camera>();
		// The title's background covers the menu scene, so its camera stays off until another menu
		// comes over.
		Assert.False(menuCamera.enabled);
		Menus.TransitionToMenu("HUDSimpleMenu", UIMenuManager.TransitionType.Forward, UIMenuManager.StackOptions.Push);
		Assert.True(menuCamera.enabled);
		Menus.PopTransitionMenu();
		Engine.Run(0.3f, 1f / 30f);
		Assert.False(menuCamera.enabled);

		var topBar = Menus.GetMenu("MainMenu").transform.Find("TopBar").gameObject;
		var background = BackGroundWithAd.GetInstance();
		Assert.Equal(LayerMask.NameToLayer("UIPopup"), topBar.layer);
		background.Dimiss();
		Assert.Equal(LayerMask.NameToLayer("UI"), topBar.layer);
		GenericPopup.GetInstance().ShowPopupAndTranslate("ID_QUESTION");
		Assert.Equal(LayerMask.NameToLayer("UI"), topBar.layer);
	}

	// Android's back button (Escape) on the title asks to leave; "No" keeps playing, "Exit" quits.
	[Fact]
	public void TheBackButtonAsksToExitTheGame()
	{
		BootToTitle(Restart);
		Touches.Key(KeyCode.Escape);
		var popup = UIPopupMananger.GetInstance().GetCurrentMenu().GetComponent<GenericPopup>();
		Assert.Equal(LocalisationManager.GetLocalisedString("ID_EXIT_GAME_POPUP"), popup.info.text);
		Engine.Run(0.3f, 1f / 30f);
		// A second Escape while the exit popup is up opens no other popup over it.
		Touches.Key(KeyCode.Escape);
		Assert.Equal(popup.GetComponent<UIMenu>(), UIPopupMananger.GetInstance().GetCurrentMenu());

		// The left button is "No": the popup closes and no quit is asked for.
		Touches.Tap(popup.leftButton.transform.position);
		Engine.Run(0.3f, 1f / 30f);
		Assert.False(UIPopupMananger.IsShowingPopup || Engine.QuitRequested);

		Touches.Key(KeyCode.Escape);
		Engine.Run(0.3f, 1f / 30f);
		// The right button is "Exit".
		Touches.Tap(UIPopupMananger.GetInstance().GetCurrentMenu().GetComponent<GenericPopup>().rightButton.transform.position);
		Assert.True(Engine.QuitRequested);
	}

	// UIFlowController: a level loads under the HUD and the main menu comes back with the menu scene.
	[Fact]
	public void TheFlowControllerLoadsALevelWithItsHudAndReturnsToTheMainMenu()
	{
		BootToTitle(Restart);
		UIFlowController.StartLevel("Ocean01");
		Engine.Run(1f, 1f / 30f);
		Assert.Equal("Ocean01", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		Assert.Equal("HUDSimpleMenu", CurrentMenu());

		UIFlowController.ShowMainMenu();
		Engine.Run(1f, 1f / 30f);
		Assert.Equal("ArmouryScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		Assert.Equal("MainMenu", CurrentMenu());
	}
}
