// The host's assets for the rate prompt and the debug tools (J33, J34); the save itself (J4) needs only the
// LoadSaveManager of Boot.cs. RateGamePopup lives on a persistent object from the boot (it reads its PlayerPrefs and
// counts sessions); "RateGamePopup" is its popup, whose Rate, Never and Later buttons call MMUIHelpers. The debug
// tools sit in the boot (DebugMajorMayhem, DebugSoakTest, DebugTimeControl), the menu scene (SkipTutorial) and the pause
// menu (the coin, soak and skip-level buttons); all but the boot's remove themselves unless Debug.isDebugBuild.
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
		c.menuScene.Add(() => GameAssets.Add<SkipTutorial>("SkipTutorial"));
		// The debug tools' buttons sit on the pause menu, which outlives the menu scene into the levels and is the menu that
		// SkipLevel.Skip leaves.
		GameAssets.Prefab("DebugTools", DebugTools).transform.SetParent(c.menus.Find(m => m.name == "PauseMenu").transform, false);
	}

	static void DebugTools(GameObject go)
	{
		var size = new Vector2(3f, 0.8f);
		var coins = GameAssets.Add<DebugBoostCoins>("DebugBoostCoins", go.transform);
		MenuAssets.Button("BoostCoins", coins.transform, new Vector3(-6.5f, 3f, 0f), size, coins, "BoostCoins");
		MenuAssets.Button("BoostEagles", coins.transform, new Vector3(-6.5f, 2f, 0f), size, coins, "BoostEagles");
		MenuAssets.Button("BoostRevives", coins.transform, new Vector3(-6.5f, 1f, 0f), size, coins, "BoostRevives");
		var soak = GameAssets.Add<DebugEnableSoakMode>("DebugEnableSoakMode", go.transform);
		MenuAssets.Button("StartGameplaySoak", soak.transform, new Vector3(-6.5f, 0f, 0f), size, soak, "StartGameplaySoak");
		MenuAssets.Button("StopSoak", soak.transform, new Vector3(-6.5f, -1f, 0f), size, soak, "StopSoak");
		MenuAssets.Button("DoubleTime", soak.transform, new Vector3(-6.5f, -2f, 0f), size, soak, "DoubleTime");
		var skip = GameAssets.Add<SkipLevel>("SkipLevel", go.transform);
		MenuAssets.Button("Skip", skip.transform, new Vector3(-6.5f, -3f, 0f), size, skip, "Skip");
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
