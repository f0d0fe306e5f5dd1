// The tutorial level's companion briefs the hero in speech bubbles; DangerShotTutorial2 teaches him to take a danger
// shot in cover, JumpTutorial teaches the jump to a hero who ran into the mine (the game stands still while it speaks)
// and HostageTutorial the rescue of a hostage; each unlocks its flag once done.
using System.Linq;
using UnityEngine;
using Xunit;
using static TutorialTests;

public class TutorialTests : LevelTest
{
	/// <summary>
	/// A dismissed bubble can still be found among the SpeechBubble objects, so only an undismissed
	/// one counts; null when none is open.
	/// </summary>
	internal static SpeechBubble Bubble() => Object.FindObjectsOfType<SpeechBubble>().FirstOrDefault(b => !b.Dismissed);

	/// <summary>
	/// Compares with the localised text rather than the id, so the check holds whichever language
	/// table is loaded.
	/// </summary>
	internal static bool Says(string textId) => Bubble() != null && Bubble().speechText.text == LocalisationManager.GetLocalisedString(textId);

	/// <summary>
	/// Every gesture uses the same finger id, so the game sees its phases as one touch.
	/// </summary>
	internal static void Touch(Vector2 position, TouchPhase phase) => Engine.SetTouches(new Touch { fingerId = 1, position = position, phase = phase, tapCount = 1 });

	// A tap on the sky at the top of the screen: it dismisses a bubble, and the hero's shot at it hits nothing.
	static void Tap()
	{
		// Each phase gets a frame of its own, and a last frame runs with no finger, so the next
		// gesture starts from an empty touch list.
		Touch(new Vector2(960f, 1000f), TouchPhase.Began);
		Engine.Step(Frame);
		Touch(new Vector2(960f, 1000f), TouchPhase.Ended);
		Engine.Step(Frame);
		Engine.SetTouches();
		Engine.Step(Frame);
	}

	/// <summary>
	/// Kept across calls to Play so a bubble's reading time counts from when it first appeared.
	/// </summary>
	static SpeechBubble read;
	/// <summary>
	/// Real time, because the game can stand still (timeScale 0) while a bubble shows and game time
	/// would not advance.
	/// </summary>
	static float readFrom;

	// A player's part in the tutorial level, one frame at a time: taps each bubble away once it has been read and swipes
	// up just before the mine.
	public static void Play()
	{
		var bubble = Bubble();
		var hero = Hero.GetHero();
		if (bubble != read)
		{
			read = bubble;
			readFrom = Time.realtimeSinceStartup;
		}
		// The same 1.5 s that Dismiss waits before tapping.
		if (bubble != null && Time.realtimeSinceStartup > readFrom + 1.5f)
		{
			Tap();
		}
		else if (bubble == null && hero != null && hero.Grounded && Mathf.Abs(hero.transform.position.x - (TutorialAssets.MineX - 2f)) < 0.3f)
		{
			// Only while grounded and within 0.3 of MineX - 2, e.g. x between MineX - 2.3 and
			// MineX - 1.7.
			SwipeUp();
		}
		else if (bubble == null && Target() is Vector3 target)
		{
			TapAt(target);
			// Spaces the taps at least 0.2 s apart.
			Engine.Run(0.2f, Frame);
		}
	}

	// What the player taps: a pickup, else an enemy that can be hurt while no danger shot is on its way (he stays in
	// cover for those).
	static Vector3? Target()
	{
		// A pickup is taken before any enemy, so a freed hostage's pickup is collected before
		// shooting goes on.
		var pickup = Object.FindObjectsOfType<Pickup>().FirstOrDefault(p => p.gameObject.activeInHierarchy);
		if (pickup != null)
		{
			return pickup.transform.position;
		}
		// A dangerous bullet that is disabled does not hold the player back.
		bool danger = Object.FindObjectsOfType<DangerShotWarning>().Any(w => w.gameObject.activeInHierarchy)
			|| Object.FindObjectsOfType<EnemyBullet>().Any(b => b.dangerous && b.enabled);
		var enemy = Object.FindObjectsOfType<Enemy>().FirstOrDefault(e => e.IsAlive && !e.health.Invincible && e.updateState == Enemy.EnemyUpdateState.Enabled);
		// The same point Head aims at.
		return enemy == null || danger ? (Vector3?)null : enemy.shootables[1].Collider.bounds.center;
	}

	// A tap of the player's finger on a point of the world.
	internal static void TapAt(Vector3 world)
	{
		Vector2 position = HeroCamera.Instance.cameraNode.WorldToScreenPoint(world);
		Touch(position, TouchPhase.Began);
		Engine.Step(Frame);
		Touch(position, TouchPhase.Ended);
		Engine.Step(Frame);
		// Unlike Tap, no frame runs after the touches are cleared; the caller's next step does
		// that.
		Engine.SetTouches();
	}

	internal static void SwipeUp(float x = 960f)
	{
		// Runs from y 300 to 900 over three frames; the default x of 960 is mid-screen on the
		// 1920-wide screens these tests set.
		Vector2 start = new Vector2(x, 300f);
		Touch(start, TouchPhase.Began);
		Engine.Step(Frame);
		Touch(start + new Vector2(0f, 300f), TouchPhase.Moved);
		Engine.Step(Frame);
		Touch(start + new Vector2(0f, 600f), TouchPhase.Ended);
		Engine.Step(Frame);
		Engine.SetTouches();
	}

	// Reads the bubble saying textId, then taps it away (again if a menu transition held the tap back).
	internal static void Dismiss(string textId)
	{
		Assert.True(RunUntil(() => Says(textId), 20f));
		// Taken before the wait, so the check below follows this bubble even if another one opens.
		var bubble = Bubble();
		Engine.Run(1.5f, Frame);
		// The tap is repeated every loop until this bubble is dismissed, for at most 2 s.
		Assert.True(RunUntil(() => { Tap(); return bubble.Dismissed; }, 2f));
	}

	[Fact]
	public void TheTutorialLevelBriefsThenTeachesTheJumpAndUnlocksItsFlag()
	{
		Engine.SetScreen(1920, 1080, 326f);
		Boot(0f);
		Assert.True(RunUntil(() => Says("ID_TUTORIAL_SHOOTING_01"), 15f));
		Assert.Equal("Beach01", ActiveScene());
		var briefing = Bubble();
		// A tap right after the bubble opens must not dismiss it.
		Tap();
		Assert.False(briefing.Dismissed);
		Dismiss("ID_TUTORIAL_SHOOTING_01");
		Assert.True(RunUntil(() => { Play(); return UnlockablesManager.IsUnlocked("TUTORIAL_DANGER_SHOT"); }, 30f));

		// The hero runs into the mine until it kills him; revived (free in the tutorial) at the checkpoint before it.
		Assert.True(RunUntil(() => CurrentMenu() == "ContinueMenu", 30f));
		Assert.False(UnlockablesManager.IsUnlocked("TUTORIAL_JUMP"));
		Menu<ContinueMenu>("ContinueMenu").BuyRevivePressed();
		var hero = Hero.GetHero();
		// Within 3 s the hazard bubble shows and the game stands still.
		Assert.True(RunUntil(() => Says("ID_TUTORIAL_JUMP_HAZARD_01") && Time.timeScale == 0f, 3f));
		// The hero comes back at least 5 units before the mine.
		Assert.True(hero.transform.position.x < TutorialAssets.MineX - 5f);
		float x = hero.transform.position.x;
		Dismiss("ID_TUTORIAL_JUMP_HAZARD_01");
		Dismiss("ID_TUTORIAL_JUMP_01");
		// The hero has not moved while both bubbles were read.
		Assert.Equal(x, hero.transform.position.x);
		Assert.True(RunUntil(() => Time.timeScale == 1f, 1f));

		// A swipe up before the mine jumps it; the ground beyond completes the tutorial.
		Assert.True(RunUntil(() => hero.transform.position.x > TutorialAssets.MineX - 2.5f, 5f));
		SwipeUp();
		Assert.True(RunUntil(() => UnlockablesManager.IsUnlocked("TUTORIAL_JUMP"), 5f));
		Assert.True(hero.IsAlive);
	}

	// Skipping the tutorials (as the debug skip does) unlocks every tutorial flag, unless tutorials are under test; a
	// completed jump tutorial stays silent when the hero respawns at its checkpoint.
	[Fact]
	public void SkippedTutorialsUnlockEveryFlagAndTheJumpTutorialStaysSilent()
	{
		StartStoryRun("Beach01");
		// GetFields also returns public instance fields, and GetValue(null) fails on those, so
		// every public field of TutorialFlags has to be a static string.
		var flags = typeof(Constants.TutorialFlags).GetFields().Select(f => (string)f.GetValue(null)).ToList();
		// While testTutorials is set, SkipTutorials unlocks nothing; it is cleared again before
		// the second call.
		TutorialManager.testTutorials = true;
		TutorialManager.SkipTutorials();
		TutorialManager.testTutorials = false;
		Assert.DoesNotContain(flags, UnlockablesManager.IsUnlocked);
		TutorialManager.SkipTutorials();
		Assert.All(flags, flag => Assert.True(UnlockablesManager.IsUnlocked(flag)));

		GameModeController.StartStoryRun();
		Assert.True(RunUntil(() => Says("ID_TUTORIAL_SHOOTING_01"), 10f));
		var checkpoint = GameObject.Find("Checkpoint").GetComponent<LevelSequence>();
		Assert.True(RunUntil(() => { Play(); return checkpoint.Ended; }, 30f));
		var hero = Hero.GetHero();
		while (hero.IsAlive)
		{
			hero.ArmourController.Damage();
			Engine.Run(2f, Frame);
		}
		HeroMovementStateTrigger.TriggerCheckpoint();
		// RunUntil returning false means no bubble opened within 2 s.
		Assert.False(RunUntil(() => Bubble() != null, 2f));
		Assert.Equal(1f, Time.timeScale);
	}

	static Vector3 Head(Enemy enemy) => enemy.shootables[1].Collider.bounds.center;

	/// <summary>
	/// Unlike Target, this also finds an invincible enemy, as the shielded danger-lesson enemy is.
	/// </summary>
	static Enemy Live() => Object.FindObjectsOfType<Enemy>().FirstOrDefault(e => e.IsAlive && e.updateState == Enemy.EnemyUpdateState.Enabled);

	// The enemy of the danger shot lesson cannot be hurt until its lesson is taught: the hero who shoots on as its warned
	// shot comes is hit and told so, and the enemy stays shielded; ducked in cover he lets the next shot pass, and then the
	// enemy can be shot down, which completes the lesson.
	[Fact]
	public void TheDangerShotLessonShieldsItsEnemyUntilTheHeroTakesAShotInCover()
	{
		Engine.SetScreen(1920, 1080, 326f);
		Boot(0f);
		Dismiss("ID_TUTORIAL_SHOOTING_01");
		var hero = Hero.GetHero();
		Dismiss("ID_TUTORIAL_DANGER_01");
		Assert.True(hero.InCover);
		Enemy enemy = null;
		// The enemy is assigned inside the condition so the rest of the test holds on to it.
		Assert.True(RunUntil(() => (enemy = Live()) != null, 3f));
		Assert.True(RunUntil(() => { TapAt(Head(enemy)); return Says("ID_TUTORIAL_DANGER_03"); }, 5f));
		// Full health: the shots before the lesson did nothing to the shielded enemy.
		Assert.Equal(1f, enemy.health.CurrentHealthPercentage);
		Assert.Equal(0f, Time.timeScale);
		Dismiss("ID_TUTORIAL_DANGER_03");
		// After the bubble the game runs slowed, neither stopped nor at full speed.
		Assert.True(Time.timeScale > 0f && Time.timeScale < 1f);

		int armour = hero.ArmourController.ArmourLevel;
		Assert.True(RunUntil(() => { TapAt(Head(enemy)); return Says("ID_TUTORIAL_HEALTH_01"); }, 5f));
		// Shooting on through the next shot costs exactly one armour level.
		Assert.Equal(armour - 1, hero.ArmourController.ArmourLevel);
		Assert.True(enemy.health.Invincible);
		Assert.True(RunUntil(() => !enemy.health.Invincible, 3f));
		Assert.True(hero.InCover);
		// The shot let pass in cover cost no more armour.
		Assert.Equal(armour - 1, hero.ArmourController.ArmourLevel);
		Assert.False(UnlockablesManager.IsUnlocked("TUTORIAL_DANGER_SHOT"));
		Assert.True(RunUntil(() => { TapAt(Head(enemy)); return !enemy.IsAlive; }, 3f));
		Dismiss("ID_TUTORIAL_DANGER_04");
		Assert.True(UnlockablesManager.IsUnlocked("TUTORIAL_DANGER_SHOT"));
		Assert.True(RunUntil(() => hero.GamePlayState == HeroGamePlayState.RunNGun && !SafeIndicator.instance.activeSelf, 2f));
	}

	// The hostage lesson (reached by playing the earlier ones): a shot hostage stops the game for the companion's reproach
	// and the wave comes again; a captor shot down frees the hostage, whose pickup, tapped, completes the lesson.
	[Fact]
	public void TheHostageLessonRepeatsItsWaveAfterTheHostageIsShotAndUnlocksItsFlagWhenThePickupIsCollected()
	{
		Engine.SetScreen(1920, 1080, 326f);
		Boot(0f);
		// Playing through the earlier lessons is what reaches the hostage lesson.
		Assert.True(RunUntil(() => { Play(); return UnlockablesManager.IsUnlocked("TUTORIAL_JUMP"); }, 60f));
		Assert.True(RunUntil(() => Says("ID_TUTORIAL_HOSTAGE_HOW_TO_RESCUE"), 10f));
		// Single throws unless exactly one live hostage is present.
		var hostage = Object.FindObjectsOfType<Hostage>().Single(h => h.IsAlive);
		var captor = Live();
		Dismiss("ID_TUTORIAL_HOSTAGE_HOW_TO_RESCUE");
		Assert.True(RunUntil(() => { TapAt(hostage.shootables[0].Collider.bounds.center); return Says("ID_TUTORIAL_HOSTAGE_DEAD"); }, 3f));
		Assert.Equal(0f, Time.timeScale);
		Dismiss("ID_TUTORIAL_HOSTAGE_DEAD");
		// The dead hostage's body is cleared before the player downs the captor and the wave repeats.
		Assert.True(RunUntil(() => !hostage.gameObject.activeSelf, 3f));
		Assert.True(RunUntil(() => { TapAt(Head(captor)); return !captor.IsAlive; }, 3f));

		Assert.True(RunUntil(() => Says("ID_TUTORIAL_HOSTAGE_HOW_TO_RESCUE"), 10f));
		// Found again, because the repeated wave brings its own hostage and captor.
		hostage = Object.FindObjectsOfType<Hostage>().Single(h => h.IsAlive);
		captor = Live();
		Dismiss("ID_TUTORIAL_HOSTAGE_HOW_TO_RESCUE");
		Assert.True(RunUntil(() => { TapAt(Head(captor)); return Says("ID_TUTORIAL_PICKUP"); }, 3f));
		Assert.True(hostage.IsRescued);
		Dismiss("ID_TUTORIAL_PICKUP");
		Pickup pickup = null;
		Assert.True(RunUntil(() => (pickup = Object.FindObjectsOfType<Pickup>().FirstOrDefault(p => p.gameObject.activeInHierarchy)) != null, 2f));
		Assert.False(UnlockablesManager.IsUnlocked("TUTORIAL_HOSTAGE_RESCUE"));
		TapAt(pickup.transform.position);
		Assert.True(RunUntil(() => UnlockablesManager.IsUnlocked("TUTORIAL_HOSTAGE_RESCUE"), 1f));
		Assert.True(RunUntil(() => Hero.GetHero().GamePlayState == HeroGamePlayState.RunNGun, 2f));
	}
}

// The first mission opens with the grenade lesson (catch the enemy's grenade, hold to aim, release to throw it
// back) and the missile lesson (the game stands still on the advice, a tap shoots the missile down); each unlocks its
// flag, and a lesson whose flag is unlocked ends at once.
public class MissionTutorialTests : LevelTest
{
	static Vector2 OnScreen(Vector3 world) => HeroCamera.Instance.cameraNode.WorldToScreenPoint(world);

	/// <summary>
	/// GameObject.Find returns null when no object has the type's exact name, and the GetComponent
	/// call then throws.
	/// </summary>
	static T Lesson<T>() where T : Component => GameObject.Find(typeof(T).Name).GetComponent<T>();

	[Fact]
	public void TheGrenadeLessonTeachesToCatchAGrenadeAndThrowItBackThenUnlocksItsFlag()
	{
		StartStoryRun("Ocean01", "TUTORIAL_GRENADE");
		var hero = Hero.GetHero();
		Dismiss("ID_TUTORIAL_GRENADE_01");
		Dismiss("ID_TUTORIAL_GRENADE_02");
		Assert.True(RunUntil(() => hero.IsGrenadeActive, 4f));
		Assert.True(Says("ID_TUTORIAL_GRENADE_03"));

		// Hold on the enemy to aim, let go to throw.
		var enemy = Lesson<GrenadeTutorial>().sequencedEnemy.enemyInstance;
		Projectile thrown = null;
		// Set when the hero throws, so it shows when the grenade actually leaves.
		hero.onGrenadeReleased += g => thrown = g;
		Vector2 aim = OnScreen(enemy.shootables[0].Collider.bounds.center);
		Touch(aim, TouchPhase.Began);
		Engine.Run(0.3f, Frame);
		// Holding alone, here for 0.3 s, throws nothing; only the release does.
		Assert.Null(thrown);
		Touch(aim, TouchPhase.Ended);
		Engine.Step(Frame);
		Engine.SetTouches();
		Assert.True(RunUntil(() => thrown != null, 1f));
		Assert.True(RunUntil(() => !enemy.IsAlive, 2f));
		Assert.True(RunUntil(() => Says("ID_TUTORIAL_GRENADE_04"), 2f));
		Assert.True(UnlockablesManager.IsUnlocked("TUTORIAL_GRENADE"));
		Dismiss("ID_TUTORIAL_GRENADE_04");
		Assert.True(RunUntil(() => Lesson<GrenadeTutorial>().GetComponent<LevelSequence>().Ended, 2f));
	}

	[Fact]
	public void TheMissileLessonStopsTheGameOnItsAdviceThenATapShootsTheMissileDownAndUnlocksItsFlag()
	{
		StartStoryRun("Ocean01", "TUTORIAL_MISSILE");
		// A run started at the missile lesson has the grenade flag already unlocked.
		Assert.True(UnlockablesManager.IsUnlocked("TUTORIAL_GRENADE"));
		Dismiss("ID_TUTORIAL_MISSILE_01");
		Assert.True(RunUntil(() => Says("ID_TUTORIAL_MISSILE_02"), 3f));
		Assert.Equal(0f, Time.timeScale);
		var missile = Object.FindObjectsOfType<EnemyDangerHomingMissile>().Single(m => !m.destroyed);
		Vector3 at = missile.transform.position;
		Engine.Run(1f, Frame);
		// The stopped game leaves the missile where it was, while its Rotate child keeps turning
		// in real time.
		Assert.Equal(at, missile.transform.position);
		Assert.True(missile.GetComponentInChildren<Rotate>().realTime);
		Dismiss("ID_TUTORIAL_MISSILE_02");

		bool intercepted = false;
		missile.onIntercepted += m => intercepted = true;
		Engine.Step(Frame);
		// At most 10 taps, stopping as soon as the missile is destroyed.
		for (int i = 0; i < 10 && !missile.destroyed; i++)
		{
			TapAt(missile.transform.position);
		}
		Assert.True(intercepted);
		Assert.True(RunUntil(() => Says("ID_TUTORIAL_MISSILE_03"), 1f));
		Assert.True(UnlockablesManager.IsUnlocked("TUTORIAL_MISSILE"));
		// Shooting the missile down brings the game back to full speed.
		Assert.Equal(1f, Time.timeScale);
		Dismiss("ID_TUTORIAL_MISSILE_03");
		Assert.True(RunUntil(() => Lesson<MissileTutorial>().GetComponent<LevelSequence>().Ended, 2f));
	}

	// A passed lesson's section ends at once, its enemy never comes and no bubble shows; a hero the missile hits hears
	// why, and the enemy fires again until he shoots one down.
	[Fact]
	public void APassedLessonEndsAtOnceAndAHitHeroHearsWhyAndFacesAnotherMissile()
	{
		StartStoryRun("Ocean01", "TUTORIAL_MISSILE");
		var grenade = Lesson<GrenadeTutorial>();
		var missile = Lesson<MissileTutorial>().GetComponent<LevelSequence>();
		Assert.True(RunUntil(() => grenade.GetComponent<LevelSequence>().Ended, 5f));
		Assert.Null(Bubble());
		// A passed lesson never spawns its enemy.
		Assert.Null(grenade.sequencedEnemy.enemyInstance);
		Assert.True(missile.Running);

		Dismiss("ID_TUTORIAL_MISSILE_01");
		Dismiss("ID_TUTORIAL_MISSILE_02");
		var hero = Hero.GetHero();
		int launched = 0;
		// The first missile is already out by now, so launched == 1 marks the next one.
		Lesson<MissileTutorial>().sequencedEnemy.enemyInstance.GetComponent<EnemyBulletLauncher>().onLaunchedDangerShot += (l, p) => launched++;
		Assert.True(RunUntil(() => Says("ID_TUTORIAL_MISSILE_HIT_01"), 2f));
		Assert.False(hero.ArmourController.FullArmour);
		Assert.False(UnlockablesManager.IsUnlocked("TUTORIAL_MISSILE"));
		Dismiss("ID_TUTORIAL_MISSILE_HIT_01");
		Assert.True(RunUntil(() => launched == 1, 4f));
		Assert.False(missile.Ended);
	}

	// A hero who jumps as the grenade comes neither catches it nor is hit (the jump takes him off its aim); a while later
	// the enemy throws again. One who shoots the grenade down is told it can be thrown back, then to stop shooting to
	// catch it, and the enemy throws again.
	[Fact]
	public void AGrenadeJumpedOverOrShotDownIsThrownAgain()
	{
		StartStoryRun("Ocean01", "TUTORIAL_GRENADE");
		var hero = Hero.GetHero();
		Dismiss("ID_TUTORIAL_GRENADE_01");
		Dismiss("ID_TUTORIAL_GRENADE_02");
		int launched = 0;
		Projectile grenade = null;
		Lesson<GrenadeTutorial>().sequencedEnemy.enemyInstance.GetComponent<EnemyBulletLauncher>().onLaunchedDangerShot += (l, p) => { launched++; grenade = p; };
		Assert.True(RunUntil(() => launched == 1, 3f));
		Engine.Run(0.5f, Frame);
		SwipeUp(1400f);
		// Jumping the first grenade brings a second throw within 6 s.
		Assert.True(RunUntil(() => launched == 2, 6f));
		Assert.False(hero.IsGrenadeActive);
		Assert.True(hero.ArmourController.FullArmour);
		Assert.False(UnlockablesManager.IsUnlocked("TUTORIAL_GRENADE"));

		bool intercepted = false;
		grenade.onIntercepted += g => intercepted = true;
		// At most 10 taps, stopping once the grenade is intercepted.
		for (int i = 0; i < 10 && !intercepted; i++)
		{
			TapAt(grenade.transform.position);
		}
		Assert.True(intercepted);
		Dismiss("ID_TUTORIAL_GRENADE_SHOT");
		Dismiss("ID_TUTORIAL_GRENADE_06");
		Assert.True(RunUntil(() => launched == 3, 3f));
		Assert.False(UnlockablesManager.IsUnlocked("TUTORIAL_GRENADE"));
	}
}
