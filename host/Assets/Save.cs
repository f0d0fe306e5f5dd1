// The host's assets for the rate prompt and the debug tools (J33, J34); the save itself (J4) needs only the
// LoadSaveManager of Boot.cs. RateGamePopup lives on a persistent object from the boot (it reads its PlayerPrefs and
// counts sessions); "RateGamePopup" is its popup, whose Rate, Never and Later buttons call MMUIHelpers. The debug
// tools sit in the boot (DebugMajorMayhem, DebugSoakTest, DebugTimeControl) and the menu scene (the others, which
// remove themselves unless Debug.isDebugBuild).
using UnityEngine;

static class SaveAssets
{
	static void AddTo(GameAssets.Catalog c)
	{
		BootAssets.Persistent(c, "RateGame", go => go.AddComponent<RateGamePopup>());
		c.popups.Add(GameAssets.Menu("RateGamePopup", RatePopup));

		BootAssets.Persistent(c, "DebugMajorMayhem", go =>
		{
			go.AddComponent<DebugMajorMayhem>();
			go.AddComponent<DebugSoakTest>();
			go.AddComponent<DebugTimeControl>();
		});
		c.menuScene.Add(() =>
		{
			GameAssets.Add<DebugBoostCoins>("DebugBoostCoins");
			GameAssets.Add<DebugEnableSoakMode>("DebugEnableSoakMode");
			GameAssets.Add<SkipLevel>("SkipLevel");
			GameAssets.Add<SkipTutorial>("SkipTutorial");
		});
	}

	static void RatePopup(GameObject go)
	{
		var popup = go.AddComponent<SimplePopup>();
		var helpers = go.AddComponent<MMUIHelpers>();
		popup.background = GameAssets.Add<StretchyBubbleBackground>("Background", go.transform);
		popup.background.gameObject.AddComponent<MeshFilter>();
		popup.background.gameObject.AddComponent<MeshRenderer>();
		popup.background.content = GameAssets.Object("Content", go.transform).transform;
		Button(popup.background.content, "RateButton", helpers, "RateGame");
		Button(popup.background.content, "NeverButton", helpers, "SetNeverRate");
		Button(popup.background.content, "LaterButton", helpers, "DelayRate");
		popup.dismissButton = Button(go.transform, "DismissButton", popup, "Dismiss").gameObject;
	}

	// A popup button: its tap calls the method on the target; the soak test may press it.
	public static UIButton Button(Transform parent, string name, Component target, string method)
	{
		var go = GameAssets.Object(name, parent, typeof(BoxCollider), typeof(UIElement));
		var button = go.AddComponent<UIButton>();
		button.Renderers = new Renderer[0];
		button.onTappedEvent.listeners = new[] { new Invoker.Listener { listener = target.gameObject, subListener = target, subListenerTypeName = target.GetType().Name, methodName = method, methodNameSimple = method } };
		go.AddComponent<DebugSoakTestButton>().cameraTag = "";
		return button;
	}
}
