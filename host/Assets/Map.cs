// The host's world map assets: the persistent currency and energy managers; the LevelMapMenu with its
// back, medals help and store buttons, energy bar, survival button and 3D map (LevelMapController, one
// MapLevelSelector per story level along the camera spline, with its icon and pins); the StartLevelPopup and
// LevelLockedPopup. Buttons are MenuAssets buttons; each map node's button is on the "Map" layer, which the UI's input
// takes through the map camera.
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using UnityEngine;

static class MapAssets
{
	/// <summary>
	/// Distance along z between consecutive map nodes; NodePosition multiplies the level index by
	/// it.
	/// </summary>
	const float LevelSpacing = 2f;
	/// <summary>
	/// These statics are built once in AddTo and then read by BuildMap and the prefab builders, so
	/// AddTo sets them before it builds the map menu.
	/// </summary>
	static GameObject mapMenu, levelEffect;
	static YouAreHereTag youAreHere;
	static MapInfoPin infoPin;
	static MapLockedPin lockedPin;
	static Coin xpToken;

	static void AddTo(GameAssets.Catalog c)
	{
		Persistent(c, "VirtualCurrencyManager", go =>
		{
			var currency = go.AddComponent<VirtualCurrencyManager>();
			// Three materials with no shader, one per currency, in the order Gems, Coins, Energy.
			currency.currencyMaterials = new[] { new Material((Shader)null) { name = "Gems" }, new Material((Shader)null) { name = "Coins" }, new Material((Shader)null) { name = "Energy" } };
			// Copies each currency material in the same order with "OnTop" appended to its name,
			// so "Gems" gives "GemsOnTop".
			currency.currencyOnTopMaterials = currency.currencyMaterials.Select(m => new Material(m) { name = m.name + "OnTop" }).ToArray();
		});
		Persistent(c, "EnergyManager", go => go.AddComponent<EnergyManager>());

		youAreHere = YouAreHerePrefab();
		infoPin = InfoPinPrefab();
		lockedPin = LockedPinPrefab();
		// An empty prefab; BuildMap uses it as both the completed and the unlock effect of every
		// node.
		levelEffect = Prefab("LevelEffect", e => { });
		xpToken = Prefab("XpToken", t => t.AddComponent<Coin>()).GetComponent<Coin>();
		// The map menu goes through the same steps as the other builders: build, lay out text,
		// then fill the serialized fields still left null.
		mapMenu = GameAssets.Menu("LevelMapMenu", go => Filled(Built(go, BuildMapMenu)));
		c.menus.Add(mapMenu);
		// Each map node holds its level's definition; a new process of the game makes them afresh.
		c.processStart.Add(() =>
		{
			// Inactive children are included because the map menu is saved hidden. The lookup uses
			// selector.name, which BuildMap sets to the level's levelNameId.
			foreach (var selector in mapMenu.GetComponentsInChildren<MapLevelSelector>(true))
			{
				selector.levelDefinition = LevelController.GetLevelDefinition(selector.name);
			}
		});
		c.popups.Add(Popup("StartLevelPopup", BuildStartLevelPopup));
		c.popups.Add(Popup("LevelLockedPopup", BuildLevelLockedPopup));
	}

	// ---- helpers shared with the store's assets ----

	// A prefab or scene file holds every serialized field: Unity loads the unset strings, arrays, lists and
	// serializable classes as empty ones. Fills those of every component under `root`.
	public static GameObject Filled(GameObject root)
	{
		// Only components from LevelMapController's assembly are filled, so Unity's built-in
		// components are left alone. Each one starts at depth 0.
		foreach (var component in root.GetComponentsInChildren<MonoBehaviour>(true).Where(m => m.GetType().Assembly == typeof(LevelMapController).Assembly))
		{
			Fill(component, 0);
		}
		return root;
	}

	public static GameObject Prefab(string name, Action<GameObject> build)
	{
		return GameAssets.Prefab(name, go => Filled(Built(go, build)));
	}

	// A popup as MenuAssets.Popup builds it (UIPopup layer, input blocker), its fields filled.
	public static GameObject Popup(string name, Action<GameObject> build)
	{
		return MenuAssets.Popup(name, go => Filled(Built(go, build)));
	}

	public static void Persistent(GameAssets.Catalog c, string name, Action<GameObject> build)
	{
		BootAssets.Persistent(c, name, go => Filled(Built(go, build)));
	}

	/// <summary>
	/// Runs the builder first and fills afterwards. Fill skips fields that are already non-null, so
	/// values the builder set are kept.
	/// </summary>
	static GameObject Built(GameObject go, Action<GameObject> build)
	{
		build(go);
		MenuAssets.LayoutTextSize(go);
		return go;
	}

	/// <summary>
	/// Walks the target's type and its base types, stopping before MonoBehaviour or object.
	/// DeclaredOnly makes each field come up once, at the level that declares it.
	/// </summary>
	internal static void Fill(object target, int depth)
	{
		for (var type = target.GetType(); type != typeof(MonoBehaviour) && type != typeof(object); type = type.BaseType)
		{
			foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				// A field is skipped if it is readonly, marked NonSerialized, private without
				// SerializeField, or already holds a value.
				if (field.IsInitOnly || field.IsNotSerialized || (!field.IsPublic && !field.IsDefined(typeof(SerializeField), false)) || field.GetValue(target) != null)
				{
					continue;
				}
				var t = field.FieldType;
				// Strings become "", arrays become zero-length arrays of their element type, and
				// IList types are created at any depth. A Serializable plain class with a
				// parameterless constructor is created only below depth 2. For example, a
				// component's class field is created at depth 0 and filled at depth 1; its own
				// class field is created there and filled at depth 2, where further class fields
				// stay null.
				object value = t == typeof(string) ? "" : t.IsArray ? Array.CreateInstance(t.GetElementType(), 0)
					: typeof(IList).IsAssignableFrom(t) || (depth < 2 && t.IsDefined(typeof(SerializableAttribute), false) && t.IsClass && !typeof(UnityEngine.Object).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null) ? Activator.CreateInstance(t) : null;
				if (value != null)
				{
					field.SetValue(target, value);
					// Strings and lists are not walked; only the newly created class objects are
					// filled in turn.
					if (!(value is string) && !(value is IList))
					{
						Fill(value, depth + 1);
					}
				}
			}
		}
	}

	/// <summary>
	/// Creates an object with a MeshFilter and a MeshRenderer, an empty mesh and a shaderless
	/// material, all named after the object.
	/// </summary>
	public static MeshRenderer Quad(string name, Transform parent)
	{
		var go = GameAssets.Object(name, parent, typeof(MeshFilter), typeof(MeshRenderer));
		go.GetComponent<MeshFilter>().sharedMesh = new Mesh { name = name };
		var renderer = go.GetComponent<MeshRenderer>();
		renderer.sharedMaterial = new Material((Shader)null) { name = name };
		return renderer;
	}

	// The stretchy speech-bubble background the popups fit around their content.
	public static StretchyBubbleBackground Bubble(GameObject popup)
	{
		// The bubble's mesh sits under Background, but Content is a sibling under the popup. The
		// popups parent their text and buttons to Content.
		var background = GameAssets.Add<StretchyBubbleBackground>("Background", popup.transform);
		Quad("BubbleMesh", background.transform);
		background.content = GameAssets.Object("Content", popup.transform).transform;
		return background;
	}

	public static Animator OnOffAnimator(GameObject go)
	{
		// Two clips of 0.25 seconds each, Off first and then On.
		return GameAssets.AnimatorWith(go, GameAssets.Clip("Off", 0.25f), GameAssets.Clip("On", 0.25f));
	}

	// ---- the map menu ----

	static void BuildMapMenu(GameObject go)
	{
		go.AddComponent<LevelMapMenu>().levelMedalCounter = GameAssets.Text("MedalCounter", go.transform);
		// Back to the armoury and the medals help in the top left, the store in the top right.
		var helpers = go.AddComponent<MMUIHelpers>();
		MenuAssets.Button("BackButton", go.transform, new Vector3(-7.5f, 4f, 0f), new Vector2(1.5f, 1.5f), helpers, "Armoury", new Invoker.Parameter { boolParameter = false });
		MenuAssets.Button("MedalsHelpButton", go.transform, new Vector3(-5.5f, 4f, 0f), new Vector2(1.5f, 1.5f), helpers, "DisplayMedalHelpTip");
		MenuAssets.Button("StoreButton", go.transform, new Vector3(7.5f, 4f, 0f), new Vector2(1.5f, 1.5f), helpers, "DisplayShopMenu");

		var energy = GameAssets.Object("EnergyBar", go.transform);
		energy.transform.localPosition = new Vector3(-2.5f, 4.2f, 0f);
		// The energy bar is shown only in the StandardEnergy mode.
		energy.AddComponent<EnergyModeToggle>().requiredMode = EnergyMode.StandardEnergy;
		var counter = GameAssets.Add<EnergyCounterDisplay>("EnergyCounter", energy.transform);
		counter.displayStat = StatID.CurrencyEnergy;
		counter.textMesh = new[] { GameAssets.Text("Value", counter.transform) };
		var timer = GameAssets.Add<EnergyTimerDisplay>("EnergyTimer", energy.transform);
		timer.timerText = GameAssets.Text("Timer", timer.transform);
		Quad("TimerBackground", timer.transform);
		// The help button covers the timer and calls the timer's own OnPressed.
		MenuAssets.Button("EnergyHelp", timer.transform, Vector3.zero, new Vector2(3f, 1f), timer, "OnPressed");

		var survival = GameAssets.Add<LockedContentUI>("SurvivalButton", go.transform);
		survival.unlockId = "UNLOCK_SURVIVAL_MODE";
		// Survival needs 6 stars. Its two buttons sit at the same spot, one under the Locked
		// object and one under the Unlocked object.
		survival.requiredStars = 6;
		survival.lockedPopupHeadingId = "ID_SURVIVAL_MODE_LOCKED";
		survival.lockedPopupMessageId = "ID_SURVIVAL_MODE_LOCKED_INFO";
		survival.unlocked = GameAssets.Object("Unlocked", survival.transform);
		survival.locked = GameAssets.Object("Locked", survival.transform);
		MenuAssets.Button("LockedButton", survival.locked.transform, new Vector3(7f, -4f, 0f), new Vector2(3f, 1.5f), survival, "OnLockedClick");
		MenuAssets.Button("SurvivalModeButton", survival.unlocked.transform, new Vector3(7f, -4f, 0f), new Vector2(3f, 1.5f), helpers, "SurvivalMenu");

		// Reads the UIMenu already on the menu object and hands it to the map controller.
		BuildMap(go.GetComponent<UIMenu>());
		// Saved hidden: the map wakes when the menu manager first shows it.
		go.SetActive(false);
	}

	static void BuildMap(UIMenu menu)
	{
		var levels = LevelController.LevelDefinitions;
		var map = GameAssets.Object("Map", menu.transform);
		var controller = map.AddComponent<LevelMapController>();
		controller.mapMenu = menu;
		controller.cameraPositionNode = GameAssets.Object("CameraNode", map.transform).transform;
		controller.mapCamera = GameAssets.Add<Camera>("MapCamera", controller.cameraPositionNode);
		controller.mapCamera.tag = "MapCamera";
		// Tilts the map camera down by 50 degrees about x, under the node it moves with.
		controller.mapCamera.transform.localRotation = Quaternion.Euler(50f, 0f, 0f);
		controller.youAreHerePrefab = youAreHere;
		controller.xpToken = xpToken;

		// The camera spline runs along the path of level nodes, from the first to the last.
		controller.cameraSpline = GameAssets.Add<Spline>("CameraSpline", map.transform);
		// Adds a spline point at every fourth level, then PointEnd at the last one. With 10 levels
		// that gives points at 0, 4 and 8 plus the end at 9. With 9 levels the end point lands on
		// 8 again. With no levels, only PointEnd is made, at NodePosition(-1) = (1, 0, -2).
		for (int i = 0; i < levels.Count; i += 4)
		{
			GameAssets.Object("Point" + i, controller.cameraSpline.transform).transform.position = NodePosition(i);
		}
		GameAssets.Object("PointEnd", controller.cameraSpline.transform).transform.position = NodePosition(levels.Count - 1);
		controller.startNode = GameAssets.Object("StartNode", map.transform).transform;
		controller.startNode.position = NodePosition(0);
		controller.endNode = GameAssets.Object("EndNode", map.transform).transform;
		controller.endNode.position = NodePosition(levels.Count - 1);
		controller.mapObjectives = ProgressAssets.MapObjectivesPanel(map.transform);
		controller.mapObjectives.transform.localPosition = new Vector3(5.5f, 0.5f, 0f);

		// Each selector is named by its level's levelNameId; the processStart step finds
		// definitions again by that name.
		var selectors = levels.Select((level, i) =>
		{
			var selector = GameAssets.Add<MapLevelSelector>(level.levelNameId, map.transform);
			selector.transform.position = NodePosition(i);
			selector.mapController = controller;
			selector.levelDefinition = level;
			selector.pinPrefab = infoPin;
			selector.lockedPinPrefab = lockedPin;
			selector.levelCompletedEffect = levelEffect;
			selector.unlockEffect = levelEffect;
			// Even nodes sit at x = -1 and get the tag on their right; odd nodes sit at x = 1 and
			// get it on the left.
			selector.youAreHereTagSide = i % 2 == 0 ? YouAreHereTagSide.Right : YouAreHereTagSide.Left;
			Icon(selector.gameObject);
			// The tap button goes on the "Map" layer so the UI's input reaches it through the map
			// camera.
			MenuAssets.Button("Tap", selector.transform, Vector3.zero, new Vector2(1.5f, 1.5f), selector, "OnSelected").gameObject.layer = LayerMask.NameToLayer("Map");
			return selector;
		}).ToList();
		// Runs backwards so that selectors[i + 1].furthestLevelInCurrentWorld is already set when
		// i reads it. For worlds [A, A, B], index 2 and index 1 point to themselves, and index 0
		// takes index 1's value, which is index 1. The last node has no nextLevel.
		for (int i = selectors.Count - 1; i >= 0; i--)
		{
			bool lastOfWorld = i == selectors.Count - 1 || levels[i + 1].world != levels[i].world;
			selectors[i].nextLevel = i + 1 < selectors.Count ? selectors[i + 1] : null;
			selectors[i].furthestLevelInCurrentWorld = lastOfWorld ? selectors[i] : selectors[i + 1].furthestLevelInCurrentWorld;
		}
	}

	static Vector3 NodePosition(int index)
	{
		// A zigzag: index 0 gives (-1, 0, 0), index 1 gives (1, 0, 2), index 2 gives (-1, 0, 4).
		return new Vector3(index % 2 == 0 ? -1f : 1f, 0f, index * LevelSpacing);
	}

	static void Icon(GameObject selector)
	{
		selector.AddComponent<MeshFilter>();
		selector.AddComponent<MeshRenderer>();
		var icon = selector.AddComponent<MapLevelIcon>();
		// Every public field whose type is exactly Mesh or Texture gets a new empty Mesh or a 4×4
		// Texture2D named after the field. Fields typed Texture2D do not match.
		foreach (var field in typeof(MapLevelIcon).GetFields().Where(f => f.FieldType == typeof(Mesh) || f.FieldType == typeof(Texture)))
		{
			field.SetValue(icon, field.FieldType == typeof(Mesh) ? (object)new Mesh { name = field.Name } : new Texture2D(4, 4) { name = field.Name });
		}
	}

	static YouAreHereTag YouAreHerePrefab()
	{
		return Prefab("YouAreHereTag", go =>
		{
			var tag = go.AddComponent<YouAreHereTag>();
			tag.animator = OnOffAnimator(go);
			tag.leftSide = GameAssets.Object("Left", go.transform).transform;
			tag.rightSide = GameAssets.Object("Right", go.transform).transform;
		}).GetComponent<YouAreHereTag>();
	}

	static MapInfoPin InfoPinPrefab()
	{
		return Prefab("MapInfoPin", go =>
		{
			var pin = go.AddComponent<MapInfoPin>();
			pin.number = GameAssets.Text("Number", go.transform);
			pin.numberShadow = GameAssets.Text("NumberShadow", go.transform);
			pin.star1 = Quad("Star1", go.transform);
			pin.star2 = Quad("Star2", go.transform);
			pin.star3 = Quad("Star3", go.transform);
			// One material per medal state, from empty to gold, each with no shader.
			pin.starEmpty = new Material((Shader)null) { name = "StarEmpty" };
			pin.starBronze = new Material((Shader)null) { name = "StarBronze" };
			pin.starSilver = new Material((Shader)null) { name = "StarSilver" };
			pin.starGold = new Material((Shader)null) { name = "StarGold" };
			pin.Animator = OnOffAnimator(GameAssets.Object("Pin", go.transform));
		}).GetComponent<MapInfoPin>();
	}

	static MapLockedPin LockedPinPrefab()
	{
		return Prefab("MapLockedPin", go =>
		{
			var pin = go.AddComponent<MapLockedPin>();
			// On the locked pin, the number text shows the medals needed.
			pin.number = GameAssets.Text("MedalsNeeded", go.transform);
			pin.Animator = OnOffAnimator(GameAssets.Object("Pin", go.transform));
		}).GetComponent<MapLockedPin>();
	}

	// ---- popups ----

	static void BuildStartLevelPopup(GameObject go)
	{
		var popup = go.AddComponent<StartLevelPopup>();
		popup.background = Bubble(go);
		var content = popup.background.content;
		popup.levelTitle = GameAssets.Text("Title", content);
		popup.bestScoreTitle = GameAssets.Text("BestScoreTitle", content);
		popup.bestScore = GameAssets.Text("BestScore", content);
		popup.medal1Score = GameAssets.Text("Medal1Score", content);
		popup.medal2Score = GameAssets.Text("Medal2Score", content);
		popup.medal3Score = GameAssets.Text("Medal3Score", content);
		popup.medal1 = Quad("Medal1", content);
		popup.medal2 = Quad("Medal2", content);
		popup.medal3 = Quad("Medal3", content);
		popup.greyShader = Shader.Find("Grey");
		// The play button calls TryPlay, and its label goes under the button.
		var play = MenuAssets.Button("PlayButton", content, new Vector3(0f, -2f, 0f), new Vector2(4f, 1.2f), popup, "TryPlay");
		popup.playButtonText = GameAssets.Text("PlayText", play.transform);
		// The dismiss button hangs directly under the popup, outside the bubble's content, at its
		// top right.
		popup.dismissButton = MenuAssets.Button("DismissButton", go.transform, new Vector3(4f, 3f, 0f), new Vector2(1f, 1f), popup, "Dismiss").gameObject;
	}

	static void BuildLevelLockedPopup(GameObject go)
	{
		var popup = go.AddComponent<LevelLockedPopup>();
		popup.background = Bubble(go);
		var content = popup.background.content;
		popup.popupTitle = GameAssets.Text("Title", content);
		popup.medalsRequired = GameAssets.Text("MedalsRequired", content);
		popup.worldName = GameAssets.Text("WorldName", content);
		// The unlock-now button calls BuyNow, and the price text goes under the button.
		var buy = MenuAssets.Button("UnlockNowButton", content, new Vector3(0f, -2f, 0f), new Vector2(4f, 1.2f), popup, "BuyNow");
		popup.unlockNowPrice = GameAssets.Text("Price", buy.transform);
		popup.dismissButton = MenuAssets.Button("DismissButton", go.transform, new Vector3(4f, 3f, 0f), new Vector2(1f, 1f), popup, "Dismiss").gameObject;
	}
}
