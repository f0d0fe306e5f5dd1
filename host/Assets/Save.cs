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
		c.popups.Add(MenuAssets.Popup("RateGamePopup", RatePopup));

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
