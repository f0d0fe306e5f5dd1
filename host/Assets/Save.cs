// The host's assets for the rate prompt and the debug tools; the save itself needs only the
// LoadSaveManager of Boot.cs. RateGamePopup lives on a persistent object from the boot (it reads its PlayerPrefs and
// counts sessions); "RateGamePopup" is its popup, whose Rate, Never and Later buttons call MMUIHelpers. The debug
// tools sit in the boot (DebugMajorMayhem, DebugSoakTest, DebugTimeControl), the menu scene (SkipTutorial) and the pause
// menu (the coin, soak, skip-level and other tools' buttons); all but the boot's remove themselves unless Debug.isDebugBuild.
using UnityEngine;

static class SaveAssets
{
	static void AddTo(GameAssets.Catalog c)
	{
		BootAssets.Persistent(c, "RateGame", go => go.AddComponent<RateGamePopup>());
		c.popups.Add(MenuAssets.Popup("RateGamePopup", RatePopup));

		BootAssets.Persistent(c, "DebugMajorMayhem", go =>
		{
			go.AddComponent<DebugMajorMayhem>();
			go.AddComponent<DebugSoakTest>();
			go.AddComponent<DebugTimeControl>();
		});
		// The tutorial's skip button lives on the menu scene through the tutorial level (which has no pause menu), at the right
		// edge where no menu's widget sits.
		c.menuScene.Add(() =>
		{
			var skip = GameAssets.Add<SkipTutorial>("SkipTutorial");
			MenuAssets.Button("SkipButton", skip.transform, new Vector3(8.2f, -2f, 0f), new Vector2(1.2f, 0.8f), skip, "Skip");
		});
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
		// The tools' other handlers, in two columns on the right.
		var tools = new (Component tool, string method)[] { (skip, "CompleteObjective"), (skip, "ResetGame"), (skip, "ToggleCinematicMode"),
			(skip, "StartNewUserFlow"), (skip, "UnlockAllLevels"), (skip, "EarnCase"), (skip, "TestInterstital"), (skip, "TestInterstitalWithValueCheck"),
			(skip, "EnableDefaultAdProvider"), (skip, "DisableDefaultAdProvider"), (skip, "TestRewardedVideo"), (skip, "TestNotificiation"), (soak, "StartLoadingSoak") };
		for (int i = 0; i < tools.Length; i++)
		{
			MenuAssets.Button(tools[i].method, tools[i].tool.transform, new Vector3(i < 7 ? 3.5f : 6.5f, 2.5f - i % 7, 0f), new Vector2(2.8f, 0.8f), tools[i].tool, tools[i].method);
		}
	}

	static void RatePopup(GameObject go)
	{
		var popup = go.AddComponent<SimplePopup>();
		var helpers = go.AddComponent<MMUIHelpers>();
		popup.background = GameAssets.Add<StretchyBubbleBackground>("Background", go.transform);
		popup.background.gameObject.AddComponent<MeshFilter>();
		popup.background.gameObject.AddComponent<MeshRenderer>();
		popup.background.content = GameAssets.Object("Content", go.transform).transform;
		Button("RateButton", popup.background.content, new Vector3(-3f, -1.5f, 0f), new Vector2(2.5f, 1f), helpers, "RateGame");
		Button("NeverButton", popup.background.content, new Vector3(0f, -1.5f, 0f), new Vector2(2.5f, 1f), helpers, "SetNeverRate");
		Button("LaterButton", popup.background.content, new Vector3(3f, -1.5f, 0f), new Vector2(2.5f, 1f), helpers, "DelayRate");
		popup.dismissButton = Button("DismissButton", go.transform, new Vector3(4f, 3f, 0f), new Vector2(1f, 1f), popup, "Dismiss").gameObject;
	}

	// A popup button that the soak test may press.
	static UIButton Button(string name, Transform parent, Vector3 position, Vector2 size, Component target, string method)
	{
		var button = MenuAssets.Button(name, parent, position, size, target, method);
		button.gameObject.AddComponent<DebugSoakTestButton>().cameraTag = "";
		return button;
	}
}
