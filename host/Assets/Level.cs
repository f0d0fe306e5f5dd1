// The host's level assets: the objects every level scene holds (the ground and the spline path, the hero,
// the hero camera rig, the end-of-level podium, the level's music theme and its LevelSequence tree made of the game's
// Sequenced* steps) and the in-level menus (PauseMenu, ContinueMenu, TallyMenu, and the pause button on the HUDMenu).
// The UI itself outlives the levels (the menu scene spawns it); the GameModeController is the survival area's. Level design
// is not in the code, so every level gets a plain sequence: start, run along the path, a few waves, a slow-motion beat,
// the podium and the end of the level.
using System.Collections.Generic;
using UnityEngine;

static class LevelAssets
{
	// Enemy prefabs for the waves; while there are none, each wave is a timed step.
	public static readonly List<Enemy> Enemies = new List<Enemy>();
	// Other areas' parts of a level's waves (the enemy area's fights, hostages and bosses), given the Waves sequence.
	public static readonly List<System.Action<LevelDefinition, LevelSequence>> WaveParts = new List<System.Action<LevelDefinition, LevelSequence>>();
	/// <summary>
	/// A timed wave waits between WaveSeconds and twice that, so 6 to 12 seconds.
	/// </summary>
	public const float WaveSeconds = 6f;
	/// <summary>
	/// The hero's path runs along +x for this length. The ground, the path points, the enemy spots
	/// and the podium are all laid out from it.
	/// </summary>
	public const float PathLength = 200f;

	/// <summary>
	/// Every tally sound made by Sound below plays through this one group.
	/// </summary>
	static readonly UnityEngine.Audio.AudioMixerGroup sfx = new UnityEngine.Audio.AudioMixer("Game").AddGroup("SFX");
	static GameObject pauseMenu;
	static GameObject armouryLights;
	static GameObject tallyParticles;
	static AudioTheme defaultTheme;

	static void AddTo(GameAssets.Catalog c)
	{
		// The tally's particles are shared systems the SharedParticleManager loads from Resources "SharedParticles".
		BootAssets.Persistent(c, "SharedParticleManager", go => go.AddComponent<SharedParticleManager>());
		tallyParticles = GameAssets.Prefab("TallyParticles", go => go.AddComponent<ParticleSystem>());
		// The tally's emitters below use this same prefab.
		Engine.RegisterResource("SharedParticles/TallyParticles", tallyParticles);
		// This must be built before any scene builder runs, because BuildPodium reads its
		// LightingSettings.
		armouryLights = GameAssets.Prefab("ArmouryLights", go => Lighting(go));
		// This is the menu music. Each level's theme takes it as its defaultTheme.
		defaultTheme = GameAssets.Prefab("DefaultAudioTheme", go => Defaults(go.AddComponent<AudioTheme>()).musicThemes = new[] { GameAssets.Sound("MenuTheme", 30f) }).GetComponent<AudioTheme>();
		// The HUD's pause button asks ShowMenu for a menu by this name, so the two strings must
		// match.
		pauseMenu = GameAssets.Menu("PauseMenu", BuildPauseMenu);
		// The HUD (the combat area's score and combo counters) gets its pause button, and the pause menu on app suspend.
		var hud = c.menus.Find(m => m.name == "HUDMenu");
		GameAssets.Prefab("HUDPause", BuildHudPause).transform.SetParent(hud.transform, false);
		// This needs the pause menu built above.
		hud.AddComponent<ShowMenuOnSuspend>().menu = pauseMenu.GetComponent<UIMenu>();
		c.menus.Add(pauseMenu);
		c.menus.Add(GameAssets.Menu("ContinueMenu", BuildContinueMenu));
		c.menus.Add(GameAssets.Menu("TallyMenu", BuildTallyMenu));
		c.levelScene.Add(BuildLevel);
		c.menuScene.Add(BuildArmoury);
		c.processStart.Add(IgnoreUICollisions);
	}

	// The project's collision matrix: the UI's colliders (which sit at the world origin, where levels start) only take
	// raycasts, so the hero and the level's bodies pass through them; objects the pools hold (on Disabled) stop
	// neither the hero nor enemy bullets.
	static void IgnoreUICollisions()
	{
		// NameToLayer gives -1 for a layer the project lacks, and IgnoreLayerCollision rejects -1.
		// Every name here must exist in the project's layers.
		foreach (var layer in new[] { "Hero", "EnemyBulletTravel", "EnemyDangerBullet" })
		{
			Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Disabled"), LayerMask.NameToLayer(layer));
		}
		foreach (var ui in new[] { "UI", "UIOverlay", "UIPopup" })
		{
			Physics.IgnoreLayerCollision(LayerMask.NameToLayer(ui), LayerMask.NameToLayer("Hero"));
			Physics.IgnoreLayerCollision(LayerMask.NameToLayer(ui), LayerMask.NameToLayer("Default"));
		}
	}

	/// <summary>
	/// level may be null. The sequence then gets the base three waves.
	/// </summary>
	static void BuildLevel(LevelDefinition level)
	{
		// Each scene of the game holds an InitialisationController: its start runs the post-load messages again, so the
		// input finds the level's camera for the world's UI elements (pickups).
		GameAssets.Add<InitialisationController>("InitialisationController");
		Lighting(GameAssets.Object("LightingSettings"));
		var theme = Defaults(GameAssets.Add<AudioTheme>("LevelAudioTheme"));
		theme.musicThemes = new[] { GameAssets.Sound("LevelTheme", 30f) };
		theme.defaultTheme = defaultTheme;
		// This sets both defaultMusicTheme and autoPlay to true.
		theme.defaultMusicTheme = theme.autoPlay = true;

		// The ground the path runs on, its top just under the path.
		var ground = GameAssets.Add<BoxCollider>("Ground");
		// The ground is 260 wide and centred at x 100, so it runs from x -30 to 230. That is 30
		// past each end of the path, which also puts it under the podium at x 210. It is one unit
		// tall at y -0.55, so its top is at -0.05.
		ground.size = new Vector3(PathLength + 60f, 1f, 6f);
		ground.transform.position = new Vector3(PathLength * 0.5f, -0.55f, 0f);

		var path = GameAssets.Add<Spline>("HeroPath");
		path.rotationMode = Spline.RotationMode.None;
		// The bound is inclusive, giving five points at x 0, 50, 100, 150 and 200; the last lands
		// on PathLength.
		for (int i = 0; i <= 4; i++)
		{
			GameAssets.Object("Point" + i, path.transform).transform.localPosition = new Vector3(PathLength * i / 4f, 0f, 0f);
		}

		// The hero starts on the path's first point, facing +x along it.
		var hero = Object.Instantiate(HeroAssets.Prefab, Vector3.zero, Quaternion.LookRotation(Vector3.right));
		hero.name = "Hero";
		BuildCameraRig(hero.GetComponent<Hero>());
		var podium = BuildPodium();
		GameAssets.Add<LevelObjectivesHelper>("LevelObjectivesHelper");
		// The sequence is built last because it takes the path and the podium made above.
		BuildSequence(level, path, podium);
	}

	// The armoury scene's background: the hero on the podium, seen through the hero camera rig. The podium stands off the
	// levels' path: the first run loads the tutorial level over this scene.
	static void BuildArmoury()
	{
		var podium = BuildPodium();
		// This podium is shown from the start. A level's podium waits for its sequence instead.
		podium.transform.position = new Vector3(0f, 0f, -100f);
		podium.SetActive(true);
		// The podium's floor, which the hero stands on.
		var floor = GameAssets.Add<BoxCollider>("Floor", podium.transform);
		floor.size = new Vector3(4f, 1f, 4f);
		// The floor's top is at local y -0.05, like the level's ground.
		floor.transform.localPosition = new Vector3(0f, -0.55f, 0f);
		var hero = Object.Instantiate(HeroAssets.Prefab, podium.transform.position, Quaternion.LookRotation(Vector3.right));
		hero.name = "ArmouryAvatar";
		// Named and tagged apart from a level's rig, which the level's builders find by name and the input by its unique tag.
		var rig = BuildCameraRig(hero.GetComponent<Hero>());
		rig.name = "ArmouryCamera";
		rig.cameraNode.tag = "Untagged";
	}

	static void Lighting(GameObject go)
	{
		var lighting = Defaults(go.AddComponent<LightingSettings>());
		lighting.rimLight = new Texture2D(1, 1);
		lighting.heroRimLight = new Texture2D(1, 1);
	}

	// HeroCamera follows the hero; under it the pivot and pan it blends, the focus-moment and shake offsets, the cover
	// displacement and the zoom, which carries the rendering camera. The aim camera stays on the pan, unshaken.
	static HeroCamera BuildCameraRig(Hero hero)
	{
		var heroCamera = GameAssets.Add<HeroCamera>("HeroCamera");
		heroCamera.transform.position = hero.transform.position;
		heroCamera.animator = GameAssets.AnimatorWith(heroCamera.gameObject, GameAssets.Clip("DefaultState", 1f, true));
		heroCamera.hero = hero;
		// -1 has every bit set, which means every layer.
		heroCamera.cameraCullingMask = -1;
		// Shake is full at 0 and eases to none at 1.
		heroCamera.shakeDistanceFalloff = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 0f));
		// Each node below is parented to the one made before it. The order of these lines is
		// therefore the rig's nesting order, and moving a line moves its node in the chain.
		heroCamera.dynamicPivot = GameAssets.Object("DynamicPivot", heroCamera.transform).transform;
		heroCamera.dynamicPan = GameAssets.Object("DynamicPan", heroCamera.dynamicPivot).transform;
		var focus = GameAssets.Add<CameraFocusMoment>("CameraFocusMoment", heroCamera.dynamicPan);
		heroCamera.cameraShake = GameAssets.Add<CameraShake>("CameraShake", focus.transform);
		var cover = GameAssets.Add<CoverCamera>("CoverCamera", heroCamera.cameraShake.transform);
		heroCamera.cameraZoom = GameAssets.Add<CameraZoom>("CameraZoom", cover.transform);
		heroCamera.cameraNode = GameAssets.Add<Camera>("MainCamera", heroCamera.cameraZoom.transform);
		heroCamera.cameraNode.tag = "MainCamera";
		heroCamera.aimCamera = GameAssets.Add<Camera>("AimCamera", heroCamera.dynamicPan);
		// This is a sibling of the main camera under the zoom. It takes the zoom but not the main
		// camera's own transform.
		heroCamera.heroOnTopCamera = GameAssets.Add<Camera>("HeroOnTopCamera", heroCamera.cameraZoom.transform);

		// The vignettes sit under the rendering camera, so every offset in the chain reaches them.
		heroCamera.damageVignette = GameAssets.Add<DamageVignette>("DamageVignette", heroCamera.cameraNode.transform);
		heroCamera.damageVignette.Renderer = heroCamera.damageVignette.gameObject.AddComponent<MeshRenderer>();
		// The curve rises from 1 to 2 by time 0.5.
		heroCamera.damageVignette.animationCurve = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(0.5f, 2f));
		heroCamera.screenFlashVignette = GameAssets.Add<ScreenFlashVignette>("ScreenFlashVignette", heroCamera.cameraNode.transform);
		heroCamera.screenFlashVignette.Renderer = heroCamera.screenFlashVignette.gameObject.AddComponent<MeshRenderer>();
		// The curve falls from 1 to 0 by time 0.3.
		heroCamera.screenFlashVignette.animationCurve = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(0.3f, 0f));
		return heroCamera;
	}

	// The end-of-level podium, hidden until the level's sequence shows it: the hero stands on it for the tally.
	static GameObject BuildPodium()
	{
		var podium = GameAssets.Object("Podium");
		// The podium is hidden first, so the components added below don't wake while it is built.
		podium.SetActive(false);
		// At x 210 it stands 10 past the path's end, still over the ground.
		podium.transform.position = new Vector3(PathLength + 10f, 0f, 0f);
		var background = Defaults(podium.AddComponent<PodiumMenuBackground>());
		background.podiumClip = GameAssets.Clip("Podium", 1f, true);
		background.animator = GameAssets.AnimatorWith(podium, background.podiumClip);
		background.heroAttachNode = GameAssets.Object("HeroAttachNode", podium.transform).transform;
		// armouryLights must already exist, which AddTo guarantees before the scene builders run.
		background.armouryLightingSettings = armouryLights.GetComponent<LightingSettings>();
		var cameraPoint = GameAssets.Object("PodiumCamera", podium.transform).transform;
		// All six camera settings share one point and a half-second crossfade. Each must already
		// be set here, or the loop throws.
		foreach (var settings in new[] { background.defaultCamera, background.tallyCamera, background.armouryCamera, background.customeCamera, background.mapCamera, background.survivalLevelsCamera })
		{
			settings.point = cameraPoint;
			settings.crossfadeDuration = 0.5f;
		}
		return podium;
	}

	/// <summary>
	/// Every sequence step goes through Defaults before its fields are set.
	/// </summary>
	static T Step<T>(string name, Transform parent) where T : LevelSequence
	{
		return Defaults(GameAssets.Add<T>(name, parent));
	}

	// Start, run along the path, the waves in random order, a slow-motion beat, the podium, the end.
	static void BuildSequence(LevelDefinition level, Spline path, GameObject podium)
	{
		var root = Step<LevelSequence>("LevelSequence", null);
		// The steps below are added under the root in the order the level plays them.
		root.startSelf = true;
		// The level's intro: the start step comes after the loader's simple HUD, which it replaces.
		Step<SequencedStartLevel>("SequencedStartLevel", root.transform).startDelay = new MinMaxValue(1f, 2f);

		var run = Step<HeroEnvironmentTriggerSequence>("RunNGun", root.transform);
		var trigger = run.gameObject.AddComponent<HeroMovementStateTrigger>();
		trigger.triggerState = HeroAnimationStates.Run;
		trigger.followSpline = path;

		var waves = Step<LevelSequence>("Waves", root.transform);
		// The waves play in random order, but their enemy spots follow the wave index. A later
		// spot can therefore come up first.
		waves.subSequenceOrdering = LevelSequence.SubSequenceOrdering.RandomOrder;
		// This is three plus the level's difficulty: difficulty 2 gives five, and no level gives
		// three. A difficulty of -3 or less leaves the loop empty.
		int waveCount = 3 + (level != null ? level.difficulty : 0);
		for (int i = 0; i < waveCount; i++)
		{
			var wave = Step<LevelSequence>("Wave" + i, waves.transform);
			// Both enemies of a wave come at once.
			wave.subSequenceExecution = LevelSequence.SubSequenceExecution.Simultaneous;
			// With no enemy prefabs a wave is only a delay of 6 to 12 seconds, with no children.
			if (Enemies.Count == 0)
			{
				wave.startDelay = new MinMaxValue(WaveSeconds, WaveSeconds * 2f);
				continue;
			}
			for (int j = 0; j < 2; j++)
			{
				var enemy = Step<SequencedEnemy>("SequencedEnemy" + j, wave.transform);
				// Prefabs cycle by i + j, so each wave starts one prefab further on. With three
				// prefabs, wave 0 gets 0 and 1, and wave 2 gets 2 and 0.
				enemy.enemyParameters.enemyPrefab = Enemies[(i + j) % Enemies.Count];
				// Waves are spread evenly over the path and shifted 15 ahead, with the two enemies
				// at z 6 and 9. Three waves give x 65, 115 and 165.
				enemy.transform.position = new Vector3(PathLength * (i + 1) / (waveCount + 1) + 15f, 0f, 6f + 3f * j);
			}
		}

		// Other areas' parts run after the built-in waves, so their steps come after the Wave
		// children. Each part gets level, which may be null.
		WaveParts.ForEach(part => part(level, waves));
		var slowMotion = Step<SequencedSlowMotionEffect>("SequencedSlowMotionEffect", root.transform);
		// Time runs at 0.3 for one real-time second, then there is a one-second end delay.
		slowMotion.timeScale = 0.3f;
		slowMotion.realTimeSlowMotionDuration = 1f;
		slowMotion.endDelay = new MinMaxValue(1f, 1f);
		var showPodium = Step<SequencedShowObject>("SequencedShowObject - Podium", root.transform);
		showPodium.hideObject = podium;
		Step<SequencedEndLevel>("SequencedEndLevel", root.transform);
	}

	static T Defaults<T>(T component) where T : Component => LoadoutAssets.Defaults(component);

	static Invoker.Parameter Parameter(string value) => new Invoker.Parameter { stringParameter = value };

	static Invoker.Parameter Parameter(System.Enum value)
	{
		var parameter = new Invoker.Parameter();
		parameter.SetEnumParameter(value);
		return parameter;
	}

	static void BuildHudPause(GameObject go)
	{
		var ui = go.AddComponent<UIHelper>();
		// The pause menu is pushed onto the menu stack rather than replacing the HUD.
		MenuAssets.Button("PauseButton", go.transform, new Vector3(7.5f, 4f, 0f), new Vector2(1.5f, 1.5f), ui, "ShowMenu", Parameter("PauseMenu"), Parameter(UIMenuManager.StackOptions.Push));
	}

	// The pause menu pauses time while it is on; it names the mission and offers restart and abort.
	static void BuildPauseMenu(GameObject go)
	{
		var pause = go.AddComponent<TimeControllerHelper>();
		pause.pauseWhenEnabled = true;
		pause.pauseSoundAsWell = true;
		var helpers = go.AddComponent<MMUIHelpers>();
		var ui = go.AddComponent<UIHelper>();
		var heading = go.AddComponent<PauseMissionHeading>();
		heading.textMeshPro = GameAssets.Text("MissionTitle", go.transform);
		heading.subtitleText = GameAssets.Text("MissionSubtitle", go.transform);
		ProgressAssets.PauseObjectives(go.transform);
		MenuAssets.Blocker("Blocker", go.transform, new Vector3(0f, 0f, 1f), new Vector2(20f, 12f));
		// The buttons stack downward 1.5 apart, from y 1 to y -3.5.
		MenuAssets.Button("ResumeButton", go.transform, new Vector3(0f, 1f, 0f), new Vector2(4f, 1f), ui, "PopTransitionMenu");
		MenuAssets.Button("RestartButton", go.transform, new Vector3(0f, -0.5f, 0f), new Vector2(4f, 1f), helpers, "ShowRestartMissionConfirmationDialog");
		MenuAssets.Button("AbortButton", go.transform, new Vector3(0f, -2f, 0f), new Vector2(4f, 1f), helpers, "ShowAbortMissionConfirmationDialog")
			.gameObject.AddComponent<AbortMissionButton>();
		MenuAssets.Button("SkipBriefingButton", go.transform, new Vector3(0f, -3.5f, 0f), new Vector2(4f, 1f), helpers, "SelectNextLevel")
			.gameObject.AddComponent<SkipBriefing>();
	}

	static void BuildContinueMenu(GameObject go)
	{
		var menu = Defaults(go.AddComponent<ContinueMenu>());
		menu.counter = GameAssets.Text("Counter", go.transform);
		menu.counter.fontSize = 10f;
		menu.buttonText = GameAssets.Text("ButtonText", go.transform);
		menu.buttonText2 = GameAssets.Text("ButtonText2", go.transform);
		menu.proTipText = GameAssets.Text("ProTip", go.transform);
		menu.timerLowMaterial = new Material(Shader.Find("UI")) { name = "TimerLow" };
		menu.scaleCurve = new AnimationCurve(new Keyframe(0f, 1.5f), new Keyframe(1f, 1f));
		menu.heartBeatSound = GameAssets.Sound("HeartBeat");
		menu.gameOverSound = GameAssets.Sound("GameOver");
		menu.gameOverAnimation = GameAssets.Clip("GameOver", 1f);
		menu.Animator = GameAssets.AnimatorWith(GameAssets.Object("GameOverPanel", go.transform), menu.gameOverAnimation);
		foreach (var field in new[] { "adNotifier", "freeReviveButton", "paidReviveButtons", "adWatchButtonNoAd" })
		{
			// GetField finds only public fields. A wrong or non-public name gives null and
			// SetValue throws, and each named field must accept a GameObject.
			typeof(ContinueMenu).GetField(field).SetValue(menu, GameAssets.Object(field, go.transform));
		}
		menu.originContinueButton = MenuAssets.Button("ContinueButton", go.transform, new Vector3(0f, -1f, 0f), new Vector2(4f, 1f), menu, "BuyRevivePressed").gameObject;
		// Both revive buttons share one spot and one handler.
		menu.newAddFreeButton = MenuAssets.Button("FreeContinueButton", go.transform, new Vector3(0f, -1f, 0f), new Vector2(4f, 1f), menu, "BuyRevivePressed").gameObject;
		menu.adWatchButton = MenuAssets.Button("WatchAdButton", go.transform, new Vector3(0f, -2.5f, 0f), new Vector2(4f, 1f), menu, "TryWatchReviveAd").gameObject;
		MenuAssets.Button("SpeedUpButton", go.transform, new Vector3(0f, 2f, 0f), new Vector2(6f, 3f), menu, "SpeedUpCountDown");
	}

	static SoundEffectDefinition Sound(string name, Transform parent)
	{
		// Each definition holds the one clip named like itself.
		var sound = Defaults(GameAssets.Add<SoundEffectDefinition>(name, parent));
		sound.clips.Add(GameAssets.Sound(name));
		sound.attachType = AttachType.Attached;
		sound.onePlayPerFrame = false;
		sound.audioMixerGroup = sfx;
		return sound;
	}

	static void BuildTallyMenu(GameObject go)
	{
		var tally = Defaults(go.AddComponent<TallyScreen>());
		tally.menu = go.GetComponent<UIMenu>();
		foreach (var field in new[] { "scoresPanel", "rewardsPanel", "rewardsDoubledObject", "xpPanelObject", "xpPrizeObject", "mayhemCoinsObject", "coinPile", "scoreCounterSoundObject", "coinCounterSoundObject" })
		{
			// Same rule as the continue menu: each name must be a public TallyScreen field that
			// accepts a GameObject.
			typeof(TallyScreen).GetField(field).SetValue(tally, GameAssets.Object(field, go.transform));
		}
		tally.doublerButton = MenuAssets.Button("DoublerButton", go.transform, new Vector3(-2.5f, -3.5f, 0f), new Vector2(4f, 1f), tally, "RewardDoublerClicked").GetComponent<UIElement>();
		tally.noThanksButton = MenuAssets.Button("NoThanksButton", go.transform, new Vector3(2.5f, -3.5f, 0f), new Vector2(4f, 1f), tally, "DoublerNoThanksPressed").GetComponent<UIElement>();
		tally.continueButton = MenuAssets.Button("ContinueButton", go.transform, new Vector3(0f, -3.5f, 0f), new Vector2(4f, 1f), tally, "ContinuePressed").GetComponent<UIElement>();
		tally.rewardsOn = GameAssets.Clip("RewardsOn", 0.3f);
		tally.rewardsOff = GameAssets.Clip("RewardsOff", 0.3f);
		tally.rewardsDoubledAnimation = GameAssets.Clip("RewardsDoubled", 0.5f);
		tally.highScoreAnimation = GameAssets.Clip("HighScore", 0.5f);
		tally.animator = GameAssets.AnimatorWith(GameAssets.Object("TallyPanel", go.transform), tally.rewardsOn, tally.rewardsOff, tally.rewardsDoubledAnimation, tally.highScoreAnimation);
		var medalFill = GameAssets.Clip("MedalFilled", 0.3f);
		// Medal objects are numbered from 1 and the array from 0, so medals[0] is Medal1.
		var medals = new TallyStar[3];
		for (int i = 0; i < 3; i++)
		{
			var medal = medals[i] = GameAssets.Add<TallyStar>("Medal" + (i + 1), go.transform);
			medal.starRenderer = GameAssets.Object("Star", medal.transform).AddComponent<MeshRenderer>();
			medal.starRenderer.sharedMaterial = new Material(Shader.Find("Medal")) { name = "Medal" };
			medal.notFilledShader = Shader.Find("MedalNotFilled");
			// All three medals share one fill clip, but each gets its own star material.
			medal.starFilledAnimation = medalFill;
			medal.Animator = GameAssets.AnimatorWith(medal.gameObject, medalFill);
		}
		tally.medal1 = medals[0];
		tally.medal2 = medals[1];
		tally.medal3 = medals[2];
		tally.gemMedalRewardIcon = GameAssets.Prefab("GemMedalRewardIcon", null);
		tally.highScoreHeading = GameAssets.Text("HighScoreHeading", go.transform);
		tally.xpBarFill = GameAssets.Object("XPBarFill", go.transform).transform;
		tally.xpBarText = GameAssets.Text("XPBarText", go.transform);
		tally.xpBarFillRenderer = tally.xpBarFill.gameObject.AddComponent<MeshRenderer>();
		tally.xpBarFillRenderer.sharedMaterial = new Material(Shader.Find("UI")) { name = "XPBar" };
		tally.mayhemCoinsFill = GameAssets.Object("MayhemCoinsFill", go.transform).transform;
		tally.mayhemCoinsText = GameAssets.Text("MayhemCoinsText", go.transform);
		tally.mayhemCoinsBarRenderer = tally.mayhemCoinsFill.gameObject.AddComponent<MeshRenderer>();
		tally.coinsTransform = GameAssets.Object("Coins", go.transform).transform;
		tally.coinPrefab = CombatAssets.Coin;
		foreach (var field in new[] { "particles", "mayhemCoinsParticles", "levelUpXPReachedParticles" })
		{
			var emitter = Defaults(GameAssets.Add<SharedParticleEmitter>(field, go.transform));
			// The emitters never fire on start or enable. All three use the TallyParticles prefab
			// registered in AddTo.
			emitter.emitOnStart = emitter.emitOnEnable = false;
			emitter.particleSystemPrefab = tallyParticles.GetComponent<ParticleSystem>();
			typeof(TallyScreen).GetField(field).SetValue(tally, emitter);
		}
		foreach (var field in new[] { "tallyScoreSound", "tallyCoinSound", "tallyGemSound", "earnCoinSound", "earnGemSound", "medalSound", "xpChargeSound", "mayhemCoinsCollectedSound" })
		{
			// Each of these fields must accept a SoundEffectDefinition.
			typeof(TallyScreen).GetField(field).SetValue(tally, Sound(field, go.transform));
		}
	}
}
