/*
 * Runs a one-time grenade tutorial against one scripted enemy inside a level sequence, and does
 * nothing once the TUTORIAL_GRENADE unlock is set. Awake disarms the enemy and hooks the sequence
 * and spawn events. The spawn handler hooks the enemy's launcher and the hero's events, then
 * starts a coroutine that drives a chain of speech bubbles. The coroutine advances by polling
 * waitForGrenadeOutcome, which it raises before each enemy shot; handlers clear it through
 * ResolvedGrenade after a 3-second timeout, armour loss, an intercepted shot or the hero's grenade
 * detonating.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using TMPro;

public class GrenadeTutorial : MonoBehaviour {	
	public SpeechBubble bubblePrefab;

	private SpeechBubble bubble;

	public SequencedEnemy sequencedEnemy;

	private Hero hero;

	/// <summary>
	/// Read from the unlock in Awake and set again when the coroutine finishes; while true, new
	/// spawns and intercepted shots are ignored.
	/// </summary>
	private bool complete;

	private LevelSequence tutorialSequence;

	void Awake() {
		tutorialSequence = GetComponent<LevelSequence>();
		complete = UnlockablesManager.IsUnlocked("TUTORIAL_GRENADE");

		if (!complete && sequencedEnemy != null) {
			// Connect to the tutorial sequence.
			tutorialSequence.onSequenceStart += OnSequenceStart;
			tutorialSequence.onSequenceEnd += OnSequenceEnd;

			// Make sure the enemy doesn't shoot yet...
			sequencedEnemy.enemyParameters.attackAnimation = sequencedEnemy.enemyParameters.idleLoopAnimation;
			// The spawned enemy's health is made vulnerable only between grenade activation and
			// detonation, in OnGrenadeActivated and OnHeroGrenadeDetonate.
			sequencedEnemy.enemyParameters.invincible = true;

			// Listen for when the enemy is spawned, to begin the tutorial.
			sequencedEnemy.onEnemySpawned += OnEnemySpawned;
		}
	}

	private Enemy dangerEnemy;
	private EnemyBulletLauncher dangerLauncher;

	void OnDestroy() {
		CleanUpTutorial();
	}

	/// <summary>
	/// Runs on sequence end and on destroy; nulling the launcher and hero after unsubscribing means
	/// a second call only repeats the spawn unsubscribe and the flag reset.
	/// </summary>
	void CleanUpTutorial() {
		if (sequencedEnemy != null) {
			sequencedEnemy.onEnemySpawned -= OnEnemySpawned;
		}
		if (dangerLauncher != null) {
			dangerLauncher.onLaunchedDangerShot -= OnLaunchedDangerShot;
			dangerLauncher = null;
		}
		if (hero != null) {
			hero.ArmourController.onLostArmour -= OnHeroLostArmour;
			hero.onDeath -= OnHeroDeath;
			hero.onGrenadeActivated -= OnGrenadeActivated;
			hero.onGrenadeReleased -= OnGrenadeReleased;
			hero = null;
		}
		TutorialManager.TutorialSectionActive = false;
	}

	void OnSequenceStart(LevelSequence sequence) {
		// When the tutorial sequence has started, start the enemy sequence.
		if (sequencedEnemy != null) {
			sequencedEnemy.StartSequence();
		}
	}

	void OnSequenceEnd(LevelSequence sequence) {
		CleanUpTutorial();
	}

	void OnEnemySpawned(Enemy enemy) {
		if (complete) {
			return;
		}

		dangerEnemy = enemy;
		dangerLauncher = dangerEnemy.GetComponent<EnemyBulletLauncher>();
		dangerLauncher.onLaunchedDangerShot += OnLaunchedDangerShot;

		// The hero is hooked only while unset, so a later spawn adds no duplicate hero handlers;
		// CleanUpTutorial sets it back to null.
		if (hero == null) {
			hero = Hero.GetHero();
			hero.onDeath += OnHeroDeath;
			hero.ArmourController.onLostArmour += OnHeroLostArmour;
			hero.onGrenadeActivated += OnGrenadeActivated;
			hero.onGrenadeReleased += OnGrenadeReleased;
		}

		StartCoroutine(GrenadeTutorialCoroutine());
	}

	/// <summary>
	/// Raised by the coroutine just before each PrepareShot and cleared only by ResolvedGrenade;
	/// the coroutine checks it every frame.
	/// </summary>
	private bool waitForGrenadeOutcome;

	/// <summary>
	/// Counts grenade activations; reset at coroutine start, and leaving zero ends the first
	/// teaching loop.
	/// </summary>
	private int grenadeAvoidCount;

	private int interceptedCount;

	IEnumerator GrenadeTutorialCoroutine() {
		TutorialManager.TutorialSectionActive = true;
		TutorialManager.MarkTutorialStart("TUTORIAL_GRENADE");

		grenadeAvoidCount = 0;

		// Waits out the spawn animation by subtracting frame times; for example, a 1.2 s clip at
		// 60 fps takes about 72 frames.
		float delay = dangerEnemy.SpawnParameters.spawnAnimation.length;
		while (delay > 0f) {
			delay -= Time.deltaTime;
			yield return null;
		}

		if (bubble != null) {
			bubble.ForceDismiss();
			bubble = null;
		}
		// Create a speech bubble.
		bubble = GameObject.Instantiate<SpeechBubble>(bubblePrefab) as SpeechBubble;
		bubble.Show("ID_TUTORIAL_GRENADE_01", bubblePositionCenter, false, SpeechBubbleTagPosition.Right, SpeechBubbleTagPosition.Right, PopupAvatarType.Default, 0.5f, true);

		// wait for bubble to get dismissed...
		while (bubble != null && !bubble.Dismissed) {
			yield return null;
		}

		if (bubble != null) {
			bubble.ForceDismiss();
			bubble = null;
		}
		// Create a speech bubble.
		bubble = GameObject.Instantiate<SpeechBubble>(bubblePrefab) as SpeechBubble;
		bubble.Show("ID_TUTORIAL_GRENADE_02", bubblePositionCenter, false, SpeechBubbleTagPosition.Right, SpeechBubbleTagPosition.Right, PopupAvatarType.Default, 0.5f, true);

		// wait for bubble to get dismissed...
		while (bubble != null && !bubble.Dismissed) {
			yield return null;
		}
		// Raised before the shot so the wait below holds until a handler settles this shot.
		waitForGrenadeOutcome = true;
		dangerEnemy.PrepareShot(0);

		// Continue to reveal new enemies until finished...
		while (grenadeAvoidCount == 0) {
			while (waitForGrenadeOutcome) {
				yield return null;
			}

			// End
			if (grenadeAvoidCount == 0) {
				// wait for any existing bubble to disappear...
				while (bubble != null && !bubble.Dismissed) {
					yield return null;
				}

				waitForGrenadeOutcome = true;
				dangerEnemy.PrepareShot(0);
			}
		}

		// After a grenade has been used, keeps prompting with bubble 05 and a fresh shot until the
		// enemy dies.
		while (dangerEnemy.IsAlive) {
			// give any existing bubble a frame...
			if (bubble != null && !bubble.Dismissed) {
				yield return null;
			}

			if (bubble != null) {
				bubble.ForceDismiss();
				bubble = null;
			}
			// Create a speech bubble.
			bubble = GameObject.Instantiate<SpeechBubble>(bubblePrefab) as SpeechBubble;
			bubble.Show("ID_TUTORIAL_GRENADE_05", bubblePositionCenter, false, SpeechBubbleTagPosition.Right, SpeechBubbleTagPosition.Right, PopupAvatarType.Default, 0.5f, false);

			waitForGrenadeOutcome = true;
			dangerEnemy.PrepareShot(0);

			while (waitForGrenadeOutcome) {
				yield return null;
			}
		}

		if (bubble != null) {
			bubble.ForceDismiss();
			bubble = null;
		}
		// Create a speech bubble.
		bubble = GameObject.Instantiate<SpeechBubble>(bubblePrefab) as SpeechBubble;
		bubble.Show("ID_TUTORIAL_GRENADE_04", bubblePositionCenter, false, SpeechBubbleTagPosition.Right, SpeechBubbleTagPosition.Right, PopupAvatarType.Default, 0.5f, true);

		// Marked complete before the final bubble closes, so intercepted shots from here on are
		// ignored.
		TutorialManager.TutorialSectionActive = false;
		complete = true;
		TutorialManager.MarkTutorialComplete("TUTORIAL_GRENADE");

		// wait for bubble to get dismissed...
		while (bubble != null && !bubble.Dismissed) {
			yield return null;
		}

		tutorialSequence.EndSequence();
	}

	/// <summary>
	/// Hooked per projectile in OnLaunchedDangerShot; cancelling the timeout holds the outcome
	/// until the SHOT bubble and then bubble 06 are dismissed, which calls ResolvedGrenade.
	/// </summary>
	void OnGrenadeShot(Projectile projectile) {
		CancelInvoke();
		interceptedCount++;
		if (complete) {
			return;
		}

		projectile.onIntercepted -= OnGrenadeShot;
		if (bubble != null) {
			bubble.ForceDismiss();
			bubble = null;
		}
		// create a bubble for getting shot...
		bubble = GameObject.Instantiate<SpeechBubble>(bubblePrefab) as SpeechBubble;
		bubble.onDismiss += ShowStopShooting;
		bubble.Show("ID_TUTORIAL_GRENADE_SHOT", bubblePositionCenter, false, SpeechBubbleTagPosition.Right, SpeechBubbleTagPosition.Right, PopupAvatarType.Default, 0.5f, true);
	}

	void ShowStopShooting() {
		if (bubble != null) {
			bubble.ForceDismiss();
			bubble = null;
		}
		// create a bubble for getting shot...
		bubble = GameObject.Instantiate<SpeechBubble>(bubblePrefab) as SpeechBubble;
		bubble.onDismiss += ResolvedGrenade;
		bubble.Show("ID_TUTORIAL_GRENADE_06", bubblePositionCenter, false, SpeechBubbleTagPosition.Right, SpeechBubbleTagPosition.Right, PopupAvatarType.Default, 0.5f, true);
	}

	void OnHeroDeath() {
		if (bubble != null) {
			bubble.ForceDismiss();
			bubble = null;
		}
	}

	/// <summary>
	/// Replaces the timeout: the outcome settles only when this bubble is dismissed.
	/// </summary>
	void OnHeroLostArmour() {
		CancelInvoke();
		if (bubble != null) {
			bubble.ForceDismiss();
			bubble = null;
		}

		// Create a speech bubble.
		bubble = GameObject.Instantiate<SpeechBubble>(bubblePrefab) as SpeechBubble;
		bubble.onDismiss = ResolvedGrenade;
		bubble.Show("ID_TUTORIAL_GRENADE_HIT_01", bubblePositionCenter, false, SpeechBubbleTagPosition.Right, SpeechBubbleTagPosition.Right, PopupAvatarType.Default, 0.5f, true);
	}

	/// <summary>
	/// Common exit for every outcome path; CancelInvoke stops a pending 3-second timer so it cannot
	/// clear a later shot's flag.
	/// </summary>
	void ResolvedGrenade() {
		// Cancel the invoke that is set up when the player is caught off guard and has waited a given time after being shot at...
		CancelInvoke();
		waitForGrenadeOutcome = false;
	}

	void OnLaunchedDangerShot(EnemyBulletLauncher launcher, Projectile projectile) {
		// Start a timer..
		Invoke("ResolvedGrenade", 3f);
		projectile.onIntercepted += OnGrenadeShot;
	}

	/// <summary>
	/// Cancels the timeout without settling the outcome, which now waits for the grenade's
	/// detonation.
	/// </summary>
	void OnGrenadeActivated() {
		CancelInvoke();

		grenadeAvoidCount++;
		dangerEnemy.health.Invincible = false;

		if (grenadeAvoidCount == 1) {
			if (bubble != null) {
				bubble.ForceDismiss();
				bubble = null;
			}
			bubble = GameObject.Instantiate<SpeechBubble>(bubblePrefab) as SpeechBubble;
			bubble.Show("ID_TUTORIAL_GRENADE_03", bubblePositionCenter, false, SpeechBubbleTagPosition.Right, SpeechBubbleTagPosition.Right, PopupAvatarType.Default, 3f, false);
		}
	}

	void OnGrenadeReleased(Projectile heroGrenade) {
		if (bubble != null) {
			bubble.ForceDismiss();
			bubble = null;
		}

		heroGrenade.onDestroy += OnHeroGrenadeDetonate;
	}

	/// <summary>
	/// Runs on the grenade's onDestroy; settles the outcome and closes the enemy's vulnerability
	/// window.
	/// </summary>
	void OnHeroGrenadeDetonate(Projectile projectile) {
		ResolvedGrenade();
		dangerEnemy.health.Invincible = true;
	}

	private Vector3 bubblePositionCenter = new Vector3(0.5f, 0.75f, 0f);
}
