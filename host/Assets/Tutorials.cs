// The host's tutorial assets: the in-level SpeechBubble prefab (text in a StretchyBubbleBackground, the
// companion's portrait; a tap after its read time dismisses it) that the tutorials, the continue menu's revive hint and
// SequencedSpeechBubble steps instance, and the tutorial level's steps (Beach01): the companion's briefing in
// SequencedSpeechBubble steps, the danger shot lesson (DangerShotTutorial2, with the HUD's cover indicators), the jump
// tutorial and the hostage lesson (HostageTutorial). The jump tutorial's section sets a checkpoint before a mine on the path; a hero
// who runs into the mine and respawns there hears JumpTutorial's advice while the game stands still; clearing the
// mine (the trigger beyond it) completes the section and unlocks TUTORIAL_JUMP. Once unlocked the tutorial stays silent.
// The first mission opens with the grenade and missile lessons (GrenadeTutorial, MissileTutorial).
using UnityEngine;

/// <summary>
/// Builds the shared speech bubble, hands it to the menus and the hero, and adds the tutorial steps
/// to level scenes.
/// </summary>
public static class TutorialAssets
{
	/// <summary>
	/// Jump tutorial layout: the checkpoint is at 88, the mine box spans 99.7 to 100.3, and the
	/// cleared plate spans 102 to 118.
	/// </summary>
	public const float MineX = 100f;
	/// <summary>
	/// Set in AddTo before either level builder is registered. The builders read it when a level
	/// scene is made.
	/// </summary>
	public static SpeechBubble Bubble;

	static void AddTo(GameAssets.Catalog c)
	{
		Bubble = GameAssets.Prefab("SpeechBubble", BuildBubble).GetComponent<SpeechBubble>();
		var continueMenu = c.menus.Find(m => m.name == "ContinueMenu");
		// The continue menu is optional. Without it, only its bubble hookup is skipped.
		if (continueMenu != null)
		{
			continueMenu.GetComponent<ContinueMenu>().bubblePrefab = Bubble;
		}
		// The hero prefab's bubble, for the automatic weapon hint (Hero.AutomaticWeaponTutorial).
		HeroAssets.Prefab.GetComponent<Hero>().tutorialPopup = Bubble;
		c.levelScene.Add(BuildTutorials);
		// The HUD's cover indicators that the danger shot tutorial shows (each hides itself when the HUD is made).
		var hud = c.menus.Find(m => m.name == "HUDMenu");
		// The indicators are parented with worldPositionStays false, so they keep their local
		// placement under the HUD.
		GameAssets.Prefab("VulnerableIndicator", go => go.AddComponent<VulnerableIndicator>()).transform.SetParent(hud.transform, false);
		GameAssets.Prefab("SafeIndicator", go => go.AddComponent<SafeIndicator>()).transform.SetParent(hud.transform, false);
		c.levelScene.Add(BuildMissionTutorials);
	}

	static void BuildBubble(GameObject go)
	{
		var speech = LoadoutAssets.Defaults(go.AddComponent<SpeechBubble>());
		speech.onAnimation = GameAssets.Clip("SpeechBubbleOn", 0.3f);
		speech.offAnimation = GameAssets.Clip("SpeechBubbleOff", 0.3f);
		speech.animator = GameAssets.AnimatorWith(go, speech.onAnimation, speech.offAnimation);
		speech.onSound = GameAssets.Sound("SpeechBubbleOn", 0.2f);
		speech.offSound = GameAssets.Sound("SpeechBubbleOff", 0.2f);
		// The hierarchy is Scale > Bubble > Text, Background and Portrait > Image. The background
		// is built around the text's transform.
		speech.scaleNode = GameAssets.Object("Scale", go.transform).transform;
		speech.bubble = GameAssets.Object("Bubble", speech.scaleNode).transform;
		speech.speechText = GameAssets.Text("Text", speech.bubble);
		speech.background = MonetisationAssets.Bubble("Background", speech.bubble, speech.speechText.transform);
		var portrait = GameAssets.Object("Portrait", speech.bubble);
		speech.portraitImage = GameAssets.Add<MeshRenderer>("Image", portrait.transform);
	}

	// Every level holds the companion who speaks in the bubbles (its portraits); the tutorial level holds its steps.
	static void BuildTutorials(LevelDefinition level)
	{
		// The companion is added for every level, including a null one, before the tutorial check
		// returns.
		GameAssets.Add<Companion>("Companion").popupAvatars = new[] { LoadoutAssets.Mat("CompanionDefault"), LoadoutAssets.Mat("CompanionDistressed") };
		if (level == null || level.levelType != LevelType.Tutorial)
		{
			return;
		}
		// The briefing is the first section added, so its step runs first.
		var briefing = WorldAssets.Section("Briefing");
		var say = LoadoutAssets.Defaults(GameAssets.Add<SequencedSpeechBubble>("SequencedSpeechBubble - ID_TUTORIAL_SHOOTING_01", briefing.transform));
		say.textId = "ID_TUTORIAL_SHOOTING_01";
		// Centred horizontally, three quarters of the way up the viewport.
		say.viewportPosition = new Vector3(0.5f, 0.75f, 0f);
		say.speechBubblePrefab = Bubble;
		// The scene must hold objects named HeroCamera and HeroPath, or Find returns null and this
		// line throws.
		var rig = GameObject.Find("HeroCamera").transform;
		var path = GameObject.Find("HeroPath").GetComponent<Spline>();
		// The order of these calls is the order of their sections in the level's sequence.
		BuildDangerShotTutorial(rig, path);
		BuildJumpTutorial();
		BuildHostageTutorial(rig, path);
	}

	// The danger shot lesson: the hero stops in cover; DangerShotTutorial2 speaks, then starts its own enemy step (outside
	// the level's sequence) and has the enemy fire danger shots until the hero takes one in cover, then lets it be shot
	// down (its step spawns it invincible, as the lesson needs); when its last bubble is read it ends its section and the
	// hero runs on.
	static void BuildDangerShotTutorial(Transform rig, Spline path)
	{
		var lesson = WorldAssets.Section("DangerShotLesson");
		// The children's order is the lesson's order: take cover, the tutorial, then run on along
		// the path.
		EnemyAssets.HeroTrigger("TakeCover", lesson.transform, HeroAnimationStates.CoverStand, null);
		var section = LoadoutAssets.Defaults(GameAssets.Add<LevelSequence>("DangerShotTutorial", lesson.transform));
		EnemyAssets.HeroTrigger("RunOn", lesson.transform, HeroAnimationStates.Run, path);
		var enemies = LoadoutAssets.Defaults(GameAssets.Add<LevelSequence>("DangerShotEnemy"));
		var tutorial = section.gameObject.AddComponent<DangerShotTutorial2>();
		tutorial.bubblePrefab = Bubble;
		tutorial.tutorialSequence = section;
		tutorial.enemySequence = enemies;
		tutorial.sequencedEnemy = EnemyAssets.EnemyStep(enemies.transform, EnemyAssets.Henchman, rig, new Vector3(4f, 0f, 9f));
		tutorial.sequencedEnemy.enemyParameters.invincible = true;
	}

	// The hostage lesson: a mission's hostage wave whose hostage step waits for the pickup (the tutorial level keeps it
	// until tapped); HostageTutorial speaks as its captor comes, repeats the wave if the hostage is shot, and unlocks
	// TUTORIAL_HOSTAGE_RESCUE once the pickup is collected.
	static void BuildHostageTutorial(Transform rig, Spline path)
	{
		var section = WorldAssets.Section("HostageTutorial");
		var wave = EnemyAssets.HostageWave(section.transform, rig, path);
		var tutorial = section.gameObject.AddComponent<HostageTutorial>();
		tutorial.bubblePrefab = Bubble;
		tutorial.hostageSequence = wave.GetComponentInChildren<SequencedHostage>();
		// The hostage step goes on when the pickup expires or is collected, or when the hostage
		// dies.
		tutorial.hostageSequence.sequenceProgressionEvent = SequencedHostage.ProgressionEvent.OnPickupExpiredOrCollectedOrHostageKilled;
		tutorial.captorsSequence = wave.GetComponentInChildren<SequencedEnemy>();
	}

	static void BuildJumpTutorial()
	{
		var section = WorldAssets.Section("JumpTutorial");
		var tutorial = section.gameObject.AddComponent<JumpTutorial>();
		tutorial.bubblePrefab = Bubble;

		var checkpoint = LoadoutAssets.Defaults(GameAssets.Add<HeroEnvironmentTriggerSequence>("Checkpoint", section.transform));
		// The checkpoint is 12 units before the mine, at x 88.
		checkpoint.transform.position = new Vector3(MineX - 12f, 0f, 0f);
		var run = checkpoint.gameObject.AddComponent<HeroMovementStateTrigger>();
		run.followSpline = GameObject.Find("HeroPath").GetComponent<Spline>();

		// The mine hurts the hero who runs into it (its DamageHero, fired by the hero's touch as the scene's event would).
		var mine = GameAssets.Add<BoxCollider>("Mine");
		mine.transform.position = new Vector3(MineX, 0.25f, 0f);
		mine.size = new Vector3(0.6f, 0.5f, 3f);
		var damage = mine.gameObject.AddComponent<DamageHero>();
		mine.gameObject.AddComponent<HeroEnvironmentTrigger>().onTrigger += hero => damage.Damage();

		// The ground plate past the mine: the hero's step onto it ends the tutorial.
		var cleared = GameAssets.Add<BoxCollider>("MineCleared");
		cleared.transform.position = new Vector3(MineX + 10f, 0f, 0f);
		cleared.size = new Vector3(16f, 0.02f, 3f);
		var past = cleared.gameObject.AddComponent<HeroEnvironmentTrigger>();
		// This blocking step comes before TutorialCompleted, so the completion is logged only
		// after the hero reaches the plate.
		LoadoutAssets.Defaults(GameAssets.Add<HeroEnvironmentTriggerSequence>("PastTheMine", section.transform)).blockingTrigger = past;
		var completed = LoadoutAssets.Defaults(GameAssets.Add<SequencedLogTutorialEvent>("TutorialCompleted", section.transform));
		completed.tutorialId = TutorialIds.TUTORIAL_INTRO_JUMP;
		completed.logType = TutorialLogType.Step;
		tutorial.tutorialCompletedSequence = completed;
	}

	// The first mission's waves bring the first grenade and rocket henchmen (EnemyAssets.AddWaves), so it opens with the
	// grenade lesson, then the missile lesson, each a section before the waves. Each section's tutorial starts its own
	// enemy step on the hero camera's rig, kept under a plain holder (a step that were the section's child would start
	// with it); the scene sets the step's idle clip, which the tutorial makes its attack, so the enemy shoots only when
	// the tutorial says.
	static void BuildMissionTutorials(LevelDefinition level)
	{
		// Only the first Mission in LevelDefinitions gets these lessons. If there is none, Find
		// returns null and every non-null level returns here.
		if (level == null || LevelController.LevelDefinitions.Find(l => l.levelType == LevelType.Mission) != level)
		{
			return;
		}
		var grenade = WorldAssets.Section("GrenadeTutorial").gameObject.AddComponent<GrenadeTutorial>();
		grenade.bubblePrefab = Bubble;
		grenade.sequencedEnemy = LessonEnemy(grenade.transform, EnemyAssets.GrenadeHenchman);
		var missile = WorldAssets.Section("MissileTutorial").gameObject.AddComponent<MissileTutorial>();
		missile.bubblePrefab = Bubble;
		missile.sequencedEnemy = LessonEnemy(missile.transform, EnemyAssets.RocketHenchman);
	}

	static SequencedEnemy LessonEnemy(Transform section, Enemy prefab)
	{
		var rig = GameObject.Find("HeroCamera").transform;
		// Spawns 5 units to the side and 9 ahead of the rig. The danger shot enemy is at 4 and 9.
		var step = EnemyAssets.EnemyStep(GameAssets.Object("LessonEnemy", section).transform, prefab, rig, new Vector3(5f, 0f, 9f));
		step.enemyParameters.idleLoopAnimation = prefab.defaultParameters.idleLoopAnimation;
		return step;
	}
}
