/*
 * Runs the danger-shot tutorial. When the tutorial sequence starts, it hooks hero events and shows
 * an intro bubble whose dismissal starts the enemy sequence. The spawned enemy is made invincible
 * and set up to fire single danger shots, and a coroutine repeats a slowed, explained shot until
 * the hero avoids one or a wait times out. Hero callbacks and deflections clear
 * waitForDangerBulletOutcome to end each round. The enemy is then made killable, a closing bubble
 * appears and both sequences end, while OnTutorialEnd unhooks everything and hides the indicators.
 */
using System.Collections;
using UnityEngine;
using TMPro;

public class DangerShotTutorial2 : MonoBehaviour {

	public SpeechBubble bubblePrefab;

	private SpeechBubble bubble;

	/// <summary>
	/// Position passed to each bubble's Show; the health bubbles use it lowered by 0.15 on y.
	/// </summary>
	private Vector3 bubblePositionCenter = new Vector3(0.5f, 0.775f, 0f);

	private Vector3 bubblePositionCenter2 = new Vector3(0.5f, 0.775f, 0f);

	public SequencedEnemy sequencedEnemy;

	public LevelSequence tutorialSequence;

	public LevelSequence enemySequence;

	private Hero hero;

	enum DangerShotTutorialState {
		None,
		Shooting,
		Warning,
		AvoidComplete,
		AvoidAgain,
		Complete
	}

	private DangerShotTutorialState state;

	private Enemy dangerEnemy;

	private float dangerWarningTime;

	void Awake() {
		sequencedEnemy.onEnemySpawned += OnEnemySpawned;

		tutorialSequence.onSequenceStart += OnTutorialStart;
		tutorialSequence.onSequenceEnd += OnTutorialEnd;
	}

	/// <summary>
	/// Setup runs only while hero is null. OnTutorialEnd clears hero, so a later start hooks the
	/// events again without subscribing twice.
	/// </summary>
	void OnTutorialStart(LevelSequence sequence) {
		if (hero == null) {
			TutorialManager.MarkTutorialStart("TUTORIAL_DANGER_SHOT");

			hero = Hero.GetHero();
			hero.ArmourController.onLostArmour += OnHeroLostArmour;
			hero.onDangerBulletInProximity += OnDangerBulletInProximity;
			hero.onDeath += OnHeroDeath;
			hero.onRevive += OnHeroRevive;
			hero.onRespawn += OnHeroRespawn;
			hero.onEnterCover += OnHeroEnterCover;

			// Create a speech bubble.
			if (bubble != null) {
				bubble.ForceDismiss();
				bubble = null;
			}
			bubble = GameObject.Instantiate<SpeechBubble>(bubblePrefab) as SpeechBubble;
			bubble.Show("ID_TUTORIAL_DANGER_01", bubblePositionCenter, false, SpeechBubbleTagPosition.Right, SpeechBubbleTagPosition.Right, PopupAvatarType.Default, 0.5f, true);
			// The enemy sequence waits until the player dismisses the intro bubble.
			bubble.onDismiss = ContinueTutorial;
		}

		// Fetched on every start; Update does nothing until both are set.
		vulnerableIndicator = VulnerableIndicator.instance;
		safeIndicator = SafeIndicator.instance;
	}

	private GameObject vulnerableIndicator;

	private GameObject safeIndicator;

	void ContinueTutorial() {
		enemySequence.StartSequence();
		state = DangerShotTutorialState.None;
	}

	/// <summary>
	/// Removes the enemy, launcher and hero subscriptions, drops any bubble, restores normal time
	/// scale and hides both indicators.
	/// </summary>
	void OnTutorialEnd(LevelSequence sequence) {
		if (sequencedEnemy != null) {
			sequencedEnemy.onEnemySpawned -= OnEnemySpawned;
		}

		if (dangerLauncher != null) {
			dangerLauncher.onLaunchedDangerShot -= OnLaunchedDangerShot;
			dangerLauncher = null;
		}

		if (hero != null) {
			hero.ArmourController.onLostArmour -= OnHeroLostArmour;
			hero.onDangerBulletInProximity -= OnDangerBulletInProximity;
			hero.onDeath -= OnHeroDeath;
			hero.onRevive -= OnHeroRevive;
			hero.onRespawn -= OnHeroRespawn;
			hero.onEnterCover -= OnHeroEnterCover;
		}

		if (bubble != null) {
			bubble.ForceDismiss();
			bubble = null;
		}

		StopSlowMotion();

		hero = null;
		vulnerableIndicator.SetActive(false);
		safeIndicator.SetActive(false);
	}

	/// <summary>
	/// Sets the launcher's burst to 1..1 and its danger-shot chance to 1. The enemy stays
	/// invincible until the coroutine clears the flag after the avoid loop.
	/// </summary>
	void OnEnemySpawned(Enemy enemy) {

		dangerEnemy = enemy;
		dangerEnemy.health.Invincible = true;
		dangerEnemy.onDestroyed += OnEnemyDestroyed;
		dangerLauncher = dangerEnemy.GetComponent<EnemyBulletLauncher>();
		dangerLauncher.onLaunchedDangerShot += OnLaunchedDangerShot;
		dangerLauncher.burst.SetMinMax(1f, 1f);
		dangerLauncher.dangerShotChance = 1f;
		dangerWarningTime = dangerLauncher.dangerWarningTime;
		StartCoroutine(DangerBulletTutorial());
	}

	private bool waitForDangerBulletOutcome;

	private int bulletAvoidCount;

	IEnumerator DangerBulletTutorial() {
		bulletAvoidCount = 0;
		if (dangerEnemy != null) {
			yield return new WaitForSeconds(dangerEnemy.SpawnParameters.spawnAnimation.length);
		}

		// Each pass is one round. bulletAvoidCount rises only when a proximity report says the
		// bullet won't impact or the 4 s wait runs out, so deflections, armour loss and revives
		// repeat the round.
		while (bulletAvoidCount == 0) {
			if (hero != null) {
				// While the hero is dead, the round waits until IsAlive is true again.
				while (!hero.IsAlive) {
					yield return null;
				}
			}

			while (bubble != null && !bubble.Dismissed) {
				yield return null;
			}

			// Fire a few rounds from the enemy.
			if (dangerEnemy != null) {
				dangerEnemy.PrepareShot(0);
				waitForDangerBulletOutcome = true;
				// Realtime waits are unaffected by the time scale changes this coroutine makes.
				yield return new WaitForSecondsRealtime(dangerWarningTime);

				// Slow motion.
				slowMotion = true;
				// Blends to half speed over 0.3, then allows 0.1 s of real time before the
				// explanation bubble. The slowMotion flag lets StopSlowMotion undo only this
				// slowdown.
				TimeController.BlendToTimeScale(0.5f, 0.3f);
				yield return new WaitForSecondsRealtime(0.1f);
			}


			if (bubble != null) {
				bubble.ForceDismiss();
				bubble = null;
			}
			bubble = GameObject.Instantiate<SpeechBubble>(bubblePrefab) as SpeechBubble;
			bubble.pauseGame = true;
			bubble.Show("ID_TUTORIAL_DANGER_03", bubblePositionCenter, false, SpeechBubbleTagPosition.Right, SpeechBubbleTagPosition.Right, PopupAvatarType.Default, 0.5f, true);

			// wait for bubble to get dismissed...
			while (bubble != null && !bubble.Dismissed) {
				yield return null;
			}

			// wait for hero to deflect or destroy the bullet coming at him.
			float maxWaitTime = 4f;
			while (waitForDangerBulletOutcome) {
				maxWaitTime -= Time.deltaTime;
				if (maxWaitTime <= 0f) {
					bulletAvoidCount++;
					waitForDangerBulletOutcome = false;
				}
				yield return null;
			}

			StopSlowMotion();
			// After a round with no avoid, waits 1 s of game time before firing again.
			if (bulletAvoidCount == 0) {
				yield return new WaitForSeconds(1f);
			}
		}

		// Continue to reveal new enemies until finished...
		if (dangerEnemy != null) {
			dangerEnemy.health.Invincible = false;
			// wait for the enemy to die.
			while (dangerEnemy != null && dangerEnemy.health.IsAlive) {
				yield return null;
			}
		}

		if (bubble != null) {
			bubble.ForceDismiss();
			bubble = null;
		}
		bubble = GameObject.Instantiate<SpeechBubble>(bubblePrefab) as SpeechBubble;
		bubble.Show("ID_TUTORIAL_DANGER_04", bubblePositionCenter2, false, SpeechBubbleTagPosition.Right, SpeechBubbleTagPosition.Right, PopupAvatarType.Default, 0.5f, true);

		// Wait for pop-ups to disappear.
		while (bubble != null && !bubble.Dismissed) {
			yield return null;
		}

		TutorialManager.MarkTutorialComplete("TUTORIAL_DANGER_SHOT");

		if (tutorialSequence != null) {
			tutorialSequence.EndSequence();
		}

		if (enemySequence != null) {
			enemySequence.EndSequence();
		}
	}

	private int coverCount;

	/// <summary>
	/// Counts cover entries only in the Shooting state; from the second one on, the current bubble
	/// becomes dismissable.
	/// </summary>
	private void OnHeroEnterCover() {
		if (state == DangerShotTutorialState.Shooting) {
			coverCount++;
			// give the player time to hit all the enemies...
			if (coverCount >= 2) {
				bubble.Dismissable = true;
			}
		}
	}

	/// <summary>
	/// Clears the enemy and the launcher so that the coroutine's null checks skip them and no
	/// handler stays on a destroyed object.
	/// </summary>
	void OnEnemyDestroyed() {
		if (dangerEnemy != null) {
			dangerEnemy.onDestroyed -= OnEnemyDestroyed;
			dangerEnemy = null;
		}

		if (dangerLauncher != null) {
			dangerLauncher.onLaunchedDangerShot -= OnLaunchedDangerShot;
			dangerLauncher = null;
		}
	}

	private int deflections = 0;

	/// <summary>
	/// Hooked on each danger projectile by OnLaunchedDangerShot and unhooked at its first
	/// interception. The first deflection ends the wait at once without counting an avoid. From the
	/// second on, a deflection bubble is shown and the wait ends only when it is dismissed.
	/// deflections keeps counting across all rounds.
	/// </summary>
	void DeflectedProjectile(Projectile projectile) {
		projectile.onIntercepted -= DeflectedProjectile;
		deflections++;

		if (deflections > 1) {
			if (bubble != null) {
				bubble.ForceDismiss();
				bubble = null;
			}

			bubble = GameObject.Instantiate<SpeechBubble>(bubblePrefab) as SpeechBubble;
			bubble.Show("ID_TUTORIAL_DANGER_DEFLECTION_01", bubblePositionCenter, false, SpeechBubbleTagPosition.Right, SpeechBubbleTagPosition.Right, PopupAvatarType.Default, 0.5f, true);
			bubble.onDismiss += WaitForDangerBulletOutcomeOver;
		} else {
			waitForDangerBulletOutcome = false;
		}
	}

	void WaitForDangerBulletOutcomeOver() {
		waitForDangerBulletOutcome = false;
	}

	private bool slowMotion;

	/// <summary>
	/// Blends back to time scale 1 over 0.3 only if slowMotion is set, so repeated calls from
	/// several handlers do nothing.
	/// </summary>
	void StopSlowMotion() {
		if (slowMotion) {
			TimeController.BlendToTimeScale(1f, 0.3f);
			slowMotion = false;
		}
	}

	void OnHeroRespawn() {
		// On respawn, clean up the bubble so the player never receives a hard lock.
		if (bubble != null) {
			bubble.ForceDismiss();
			bubble = null;
		}
	}

	/// <summary>
	/// A revive ends the current round's wait without counting an avoid, so the loop fires again.
	/// </summary>
	void OnHeroRevive() {
		waitForDangerBulletOutcome = false;
	}

	/// <summary>
	/// Replaces any bubble with a lowered health bubble and restores normal speed.
	/// </summary>
	void OnHeroDeath() {
		// dismiss the existing bubble...
		if (bubble != null) {
			bubble.ForceDismiss();
			bubble = null;
		}

		// Create a speech bubble.
		bubble = GameObject.Instantiate<SpeechBubble>(bubblePrefab) as SpeechBubble;
		bubble.Show("ID_TUTORIAL_HEALTH_03", bubblePositionCenter - new Vector3(0, 0.15f, 0f), false, SpeechBubbleTagPosition.Right, SpeechBubbleTagPosition.Right, PopupAvatarType.Distressed, 1f, false);

		StopSlowMotion();
	}

	/// <summary>
	/// Any armour loss ends slow motion and drops the current bubble. If the armour controller
	/// still lives, the round's wait ends and a lowered bubble appears: HEALTH_01 while armour
	/// remains, HEALTH_02 when none is left.
	/// </summary>
	void OnHeroLostArmour() {
		StopSlowMotion();
		if (bubble != null) {
			bubble.ForceDismiss();
			bubble = null;
		}
		state = DangerShotTutorialState.AvoidComplete;

		if (hero.ArmourController.IsAlive) {
			if (!hero.ArmourController.HasArmour) {
				waitForDangerBulletOutcome = false;
				// dismiss the existing bubble...
				if (bubble != null) {
					bubble.ForceDismiss();
					bubble = null;
				}

				// Create a speech bubble.
				bubble = GameObject.Instantiate<SpeechBubble>(bubblePrefab) as SpeechBubble;
				bubble.Show("ID_TUTORIAL_HEALTH_02", bubblePositionCenter - new Vector3(0, 0.15f, 0f), false, SpeechBubbleTagPosition.Right, SpeechBubbleTagPosition.Right, PopupAvatarType.Distressed, 1f, true);

			} else if (hero.ArmourController.HasArmour) {
				waitForDangerBulletOutcome = false;
				// dismiss the existing bubble...
				if (bubble != null) {
					bubble.ForceDismiss();
					bubble = null;
				}

				// Create a speech bubble.
				bubble = GameObject.Instantiate<SpeechBubble>(bubblePrefab) as SpeechBubble;
				bubble.Show("ID_TUTORIAL_HEALTH_01", bubblePositionCenter - new Vector3(0, 0.15f, 0f), false, SpeechBubbleTagPosition.Right, SpeechBubbleTagPosition.Right, PopupAvatarType.Distressed, 1f, true);
			}
		}
	}

	private EnemyBulletLauncher dangerLauncher;

	/// <summary>
	/// Each danger bullet gets its own interception hook, which DeflectedProjectile removes.
	/// </summary>
	void OnLaunchedDangerShot(EnemyBulletLauncher launcher, Projectile projectile) {
		projectile.onIntercepted += DeflectedProjectile;
	}

	/// <summary>
	/// A report with willImpact false ends the wait and counts an avoid, which ends the round loop.
	/// </summary>
	private void OnDangerBulletInProximity(Projectile projectile, bool willImpact) {
		if (!willImpact) {
			waitForDangerBulletOutcome = false;
			bulletAvoidCount++;
		}
	}

	/// <summary>
	/// Both indicators require the hero to be alive and in the None gameplay state, with no
	/// undismissed bubble. The vulnerable one shows out of cover, the safe one in cover.
	/// </summary>
	private void Update() {
		if (hero == null) {
			return;
		}

		if (vulnerableIndicator == null || safeIndicator == null) {
			return;
		}

		bool bubbleAllowIndicators = (bubble == null || bubble.Dismissed);

		// The vulnerable indicator is updated only while one of the two is already showing, so
		// this never switches it on from both off. The safe one is always kept in sync.
		if (vulnerableIndicator.activeSelf || safeIndicator.activeSelf) {
			// Comparing first skips SetActive when nothing changes.
			if (vulnerableIndicator.activeSelf != ((hero.IsAlive && hero.GamePlayState == HeroGamePlayState.None && !hero.InCover) && bubbleAllowIndicators)) {
				vulnerableIndicator.SetActive((hero.IsAlive && hero.GamePlayState == HeroGamePlayState.None && !hero.InCover) && bubbleAllowIndicators);
			}
		}

		if (safeIndicator.activeSelf != ((hero.IsAlive && hero.GamePlayState == HeroGamePlayState.None && hero.InCover) && bubbleAllowIndicators)) {
			safeIndicator.SetActive((hero.IsAlive && hero.GamePlayState == HeroGamePlayState.None && hero.InCover) && bubbleAllowIndicators);
		}
	}

	/// <summary>
	/// If the component is disabled mid-tutorial, hides the indicators and restores time scale.
	/// Hero subscriptions remain until OnTutorialEnd.
	/// </summary>
	private void OnDisable() {
		if (vulnerableIndicator != null) {
			vulnerableIndicator.SetActive(false);
		}
		if (safeIndicator != null) {
			safeIndicator.SetActive(false);
		}

		StopSlowMotion();
	}
}
