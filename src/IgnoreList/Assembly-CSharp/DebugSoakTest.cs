/*
 * Drives automated soak testing in debug builds. It feeds synthetic touches into InputManager and
 * runs timed coroutines that swap weapons and costumes, damage the hero's armour, and restart or
 * load levels. The static entry points act on the single instance recorded in Start, so they do
 * nothing until Start has run. GameplaySoak starts a touch with StartNewTouch and then advances it
 * each frame through UpdateTouch. StartNewTouch aims at screen points that UpdateOnScreenTargets
 * gathers from shootables and from buttons registered by DebugSoakTestButton. The touch timing and
 * position fields are shared by these methods and by OnDrawGizmos.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DebugSoakTest : MonoBehaviour {

	private static DebugSoakTest instance;
	
	/// <summary>
	/// Every coroutine loop checks this flag, so clearing it ends those loops at their next check.
	/// </summary>
	private static bool SoakEnabled;

	/// <summary>
	/// Start and end of the current synthetic touch, in TouchTime seconds and in screen pixels;
	/// newTouchTime is when the next touch begins.
	/// </summary>
	private float currentTouchTimeStart;
	private float currentTouchTimeEnd;
	private float newTouchTime;
	private Vector3 currentTouchPositionStart = Vector3.zero;
	private Vector3 currentTouchPositionEnd = Vector3.zero;

	public bool randomiseWeapons;
	public bool randomiseCostumes;
	public bool randomiseDamage;
	public static bool randomiseRetartLevel;

	public static bool defaultSoakOnInEditor;
	public static bool repeatLevelSoak;

	private static Camera uiCamera;

	/// <summary>
	/// Outside debug builds the component disables itself and never records the instance, so every
	/// static entry point returns early.
	/// </summary>
	private void Start() {
		if ( !DebugMajorMayhem.IsDebugBuild ) {
			enabled = false;
			return;
		}
		instance = this;
		uiCamera = UIMenuManager.UICamera;

		if ( Application.isEditor && defaultSoakOnInEditor ) {
			StartGameplaySoak( false );
		}
	}
	
	public static bool IsEnabled {
		get { return SoakEnabled; }
	}

	/// <summary>
	/// Random.value never exceeds 1, so with 1.01 moveToPosition stays false and each touch starts
	/// and ends at the same point, on a target when one is available.
	/// </summary>
	private float targetPriortiy = 1.01f;

	/// <summary>
	/// Screen-space points, refreshed by UpdateOnScreenTargets before each new touch.
	/// </summary>
	private List<Vector3> onScreenTargets = new List<Vector3>();

	/// <summary>
	/// Collects candidate tap points. The first pass takes live, damageable priority targets that
	/// the aim camera can see. If none are found, the second pass takes any visible live target,
	/// keeping soakTarget ones even when they are invincible or take no damage. UI buttons are then
	/// added to whichever list resulted.
	/// </summary>
	private void UpdateOnScreenTargets() {

		onScreenTargets.Clear();

		if ( Camera.main != null ) {
			var allTargets = Shootable.Targets;

			for( int i = 0; i < allTargets.Count; i++ ) {
				var target = allTargets[i];
				if ( !target ) {
					continue;
				}
				if ( !target.isActiveAndEnabled ) {
					continue;
				}
				if ( target.gameObject.layer == LayerManager.disabledLayer ) {
					continue;
				}
				if ( !target.targetType.priorityTarget ) {
					continue;
				}
				if ( !HeroCamera.Instance.aimCamera.WorldPointInViewport( target.TargetingTransform.position ) ) {
					continue;
				}
				if ( target.Health ) {
					if ( target.Health.Invincible || target.damageMultiplier <= 0 ) {
						continue;
					}
				}
				if ( target.Health ) {
					if ( !target.Health.IsAlive ) {
						continue;
					}
				}
				onScreenTargets.Add( HeroCamera.Instance.aimCamera.WorldToScreenPoint( target.TargetingTransform.position ) );
			}
			if ( onScreenTargets.Count == 0 ) {
				for( int i = 0; i < allTargets.Count; i++ ) {
					var target = allTargets[i];
					if ( !target ) {
						continue;
					}
					if ( !target.isActiveAndEnabled ) {
						continue;
					}
					if ( target.gameObject.layer == LayerManager.disabledLayer ) {
						continue;
					}
					if ( !target.targetType.target ) {
						continue;
					}
					if ( !HeroCamera.Instance.aimCamera.WorldPointInViewport( target.TargetingTransform.position ) ) {
						continue;
					}
					if ( target.Health ) {
						if ( !target.soakTarget ) {
							if ( target.Health.Invincible || target.damageMultiplier <= 0 ) {
								continue;
							}
						}
					}
					if ( target.Health ) {
						if ( !target.Health.IsAlive ) {
							continue;
						}
					}
					onScreenTargets.Add( HeroCamera.Instance.aimCamera.WorldToScreenPoint( target.TargetingTransform.position ) );
				}
			}
		}

		// Destroyed buttons are pruned in place, and i-- keeps the index on the element that
		// shifted into the removed slot.
		for( int i = 0; i < DebugSoakTestButton.targets.Count; i++ ) {
			if ( DebugSoakTestButton.targets[i] == null ) {
				DebugSoakTestButton.targets.RemoveAt( i );
				i--;
				continue;
			}
			// clickChance is rolled on each refresh, so a button with 0.25 is offered for roughly
			// one touch in four.
			if ( Random.value > DebugSoakTestButton.targets[i].clickChance ) {
				continue;
			}
			var targetTestCamera = uiCamera;
			if ( DebugSoakTestButton.targets[i].cam != null ) {
				targetTestCamera = DebugSoakTestButton.targets[i].cam;
			}
			if ( uiCamera != null ) {
				// The collider's bounds centre is used instead of the transform position when a
				// collider exists.
				Vector3 wp = DebugSoakTestButton.targets[i].transform.position;
				if ( DebugSoakTestButton.targets[i].Collider != null ) {
					wp = DebugSoakTestButton.targets[i].Collider.bounds.center;
				}
				if ( targetTestCamera.WorldPointInViewport( wp ) ) {
					onScreenTargets.Add( targetTestCamera.WorldToScreenPoint( wp ) );
				}
			}
		}
	}

	private void StartNewTouch() {
		// A DebugTimeControl of 0 stops new touches entirely, and the previous touch and timing
		// fields are left as they were.
		if ( TimeController.DebugTimeControl == 0 ) {
			return;
		}
		
		UpdateOnScreenTargets();
		
		currentTouchTimeStart = TouchTime;
		float duration = Random.Range( 0f, 1f );
		if ( screenshotMode ) {
			duration = Random.Range( 0.01f, 0.01f );
		}
		// Hold time is duration to the fourth power divided by the time control, so short taps
		// dominate: duration 0.5 at control 1 gives 0.0625 s, and control 2 halves that. Mathf.Max
		// avoids a division by zero.
		currentTouchTimeEnd = currentTouchTimeStart + (duration * duration * duration * duration) / Mathf.Max( 0.0001f, TimeController.DebugTimeControl );
		// The next touch starts up to 0.33 s after this one ends, scaled the same way; tutorials
		// and an empty weapon add further delay.
		newTouchTime = currentTouchTimeEnd + Random.Range( 0, 0.33f ) / Mathf.Max( 0.0001f, TimeController.DebugTimeControl );
		if ( TutorialManager.TutorialLevelActive || TutorialManager.TutorialSectionActive ) {
			newTouchTime += Random.Range( 0.333f, 0.666f );
		}
		if ( Hero.GetHero() != null && !Hero.GetHero().Weapon.HasAmmo() ) {
			newTouchTime += Random.Range( 0.5f, 0.666f );
		}
		
		bool moveToPosition = Random.value > targetPriortiy;
		if ( !screenshotMode && ( onScreenTargets.Count == 0 || moveToPosition ) ) {
			// A random pixel is picked by taking a random integer modulo the screen size; in
			// screenshot mode with no targets, the previous start position is kept instead.
			currentTouchPositionStart = new Vector3( Random.Range( 0, int.MaxValue ) % Screen.width, Random.Range( 0, int.MaxValue ) % Screen.height, 0 );
		} else if ( onScreenTargets.Count > 0 ) {
			currentTouchPositionStart = onScreenTargets[Random.Range( 0, onScreenTargets.Count )];
		}
		
		if ( moveToPosition ) {
			currentTouchPositionEnd = new Vector3( Random.Range( 0, int.MaxValue ) % Screen.width, Random.Range( 0, int.MaxValue ) % Screen.height, 0 );
		} else {
			currentTouchPositionEnd = currentTouchPositionStart;
		}
		
		// Each touch begins as a fresh FingerTouch in the Began phase at the start position.
		touch = new InputData();
		touch.deltaTime = 0;
		touch.frameCount = 0;
		touch.frameTime = 0;
		touch.id = 0;
		touch.phase = TouchPhase.Began;
		touch.phaseTime = 0;
		touch.processed = false;
		touch.position = currentTouchPositionStart;
		touch.startPosition = currentTouchPositionStart;
		touch.tapCount = 0;
		touch.totalDeltaPosition = Vector3.zero;
		touch.totalTime = 0;
		touch.wasTap = false;
		touch.valid = true;
		touch.type = InputData.InputDataType.FingerTouch;
	}

	/// <summary>
	/// Advances the touch by one frame. A touch that was Canceled on the previous call is dropped
	/// here by setting touch to null, and GameplaySoak forwards nothing until StartNewTouch creates
	/// another.
	/// </summary>
	private void UpdateTouch() {
		if ( touch.phase == TouchPhase.Canceled ) {
			touch = null;
			return;
		}
		
		touch = new InputData( touch );
		touch.type = InputData.InputDataType.SoakModeTouch;
		
		
		var lastPhase = touch.phase;
		
		// Past the end time the touch is cancelled; otherwise it is Moved if start and end differ
		// by more than 0.05 pixels, and Stationary if not.
		if ( TouchTime > currentTouchTimeEnd ) {
			touch.phase = TouchPhase.Canceled;
		} else if ( Vector3.Distance( currentTouchPositionStart, currentTouchPositionEnd ) > 0.05f ) {
			touch.phase = TouchPhase.Moved;
		} else {
			touch.phase = TouchPhase.Stationary;
		}

		if ( touch.phase == TouchPhase.Canceled ) {
			touch.processed = false;
			// A touch with less than 0.3 s of accumulated frame time is reported as a tap.
			if ( touch.totalTime < 0.3f ) {
				touch.wasTap = true;
			}
			return;
		}
		
		// progress runs from 0 to 1 across the hold window; deltaPosition is taken against the
		// previous frame's position before that position is overwritten.
		float progress = Mathf.InverseLerp( currentTouchTimeStart, currentTouchTimeEnd, TouchTime );
		
		touch.deltaPosition = Vector3.Lerp( currentTouchPositionStart, currentTouchPositionEnd, progress ) - touch.position;
		touch.position = Vector3.Lerp( currentTouchPositionStart, currentTouchPositionEnd, progress );
		touch.deltaTime = TimeController.deltaRealtime;
		touch.frameCount++;
		touch.frameTime = Time.frameCount;
		// phaseTime restarts whenever the phase changes.
		if ( lastPhase != touch.phase ) {
			touch.phaseTime = 0;
		}
		touch.phaseTime += touch.deltaTime;
		touch.processed = false;
		touch.totalTime += touch.deltaTime;
	}

	private InputData touch = new InputData();

	private bool screenshotMode { get { return DebugMajorMayhem.ScreenshotMode; } }
	/// <summary>
	/// Screenshot mode times touches with scaled game time so they follow Time.timeScale; otherwise
	/// real time is used.
	/// </summary>
	private float TouchTime {
		get {
			if ( screenshotMode ) {
				return Time.time;
			}
			return Time.realtimeSinceStartup;
		}
	}

	/// <summary>
	/// Waits ten minutes of unscaled time, then keeps waiting in ten-minute steps until a HUD menu
	/// is current. It then restarts the run if randomiseRetartLevel is set and waits another ten
	/// minutes.
	/// </summary>
	private IEnumerator RandomLevelRestart() {
		while ( SoakEnabled ) {
			float delay = 60.0f * 10.0f;
			while ( delay > 0 ) {
				delay -= Time.unscaledDeltaTime;
				yield return null;
			}


			while ( !UIMenuManager.GetInstance().IsCurrentMenu( "HUDMenu" ) && !UIMenuManager.GetInstance().IsCurrentMenu( "HUDSimpleMenu" ) ) {
				delay = 60.0f * 10.0f;
				while ( delay > 0 ) {
					delay -= Time.unscaledDeltaTime;
					yield return null;
				}
			}
			
			if( randomiseRetartLevel ) {
				GameModeController.RestartRun( "" );

				delay = 60.0f * 10.0f;
				while ( delay > 0 ) {
					delay -= Time.unscaledDeltaTime;
					yield return null;
				}
			}
		}
	}
	
	private float humanTimer = 0;

	/// <summary>
	/// Any non-soak input sets humanTimer to 5 s, which pauses synthetic touches until it runs
	/// down. The current touch is advanced before a new one may start, and a new one replaces it
	/// only once newTouchTime has passed.
	/// </summary>
	private IEnumerator GameplaySoak() {
		while ( SoakEnabled ) {
			if ( InputManager.inputData.Count > 0 ) {
				for( int i = 0; i < InputManager.inputData.Count; i++ ) {
					if ( InputManager.inputData[i].type != InputData.InputDataType.SoakModeTouch ) {
						humanTimer = 5;
						break;
					}
				}
			}
			if ( humanTimer > 0 ) {
				humanTimer -= TimeController.deltaRealtime;
				yield return null;
				continue;
			}
			
			if ( touch != null ) {
				if ( TouchTime > currentTouchTimeStart ) {
					UpdateTouch();
					if ( touch != null ) {
						InputManager.AddFakeTouch( touch );
					}
				}
			}

			if ( TouchTime > newTouchTime ) {
				StartNewTouch();
				if ( touch != null ) {
					InputManager.AddFakeTouch( touch );
				}
			}
			
			yield return null;
		}
	}
	
	/// <summary>
	/// Every 60 s, switches to the next weapon when randomiseWeapons is set.
	/// </summary>
	private IEnumerator RandomiseWeapons() {
		while ( SoakEnabled ) {
			float delay = 60f;
			while ( delay > 0 ) {
				delay -= Time.unscaledDeltaTime;
				yield return null;
			}

			if ( randomiseWeapons ) {
				DebugChangeWeapon.NextWeapon();
			}
		}
	}

	/// <summary>
	/// Alternates kevlar and helmet changes, 45 s apart, when randomiseCostumes is set.
	/// </summary>
	private IEnumerator RandomiseCostumes() {
		while ( SoakEnabled ) {
			float delay = 45f;
			while ( delay > 0 ) {
				delay -= Time.unscaledDeltaTime;
				yield return null;
			}

			if ( randomiseCostumes ) {
				DebugChangeWeapon.NextKevlar();
			}

			delay = 45f;
			while ( delay > 0 ) {
				delay -= Time.unscaledDeltaTime;
				yield return null;
			}

			if ( randomiseCostumes ) {
				DebugChangeWeapon.NextHelmet();
			}
		}
	}

	/// <summary>
	/// Damages the hero's armour every 5 s when randomiseDamage is set and a hero exists.
	/// </summary>
	private IEnumerator RandomiseDamage() {
		while ( SoakEnabled ) {
			float delay = 5f;
			while ( delay > 0 ) {
				delay -= Time.unscaledDeltaTime;
				yield return null;
			}
			if ( randomiseDamage && Hero.GetHero() != null ) {
				Hero.GetHero().ArmourController.Damage();
			}
		}
	}

	private void OnDrawGizmos() {
		if ( touch != null ) {
			if ( uiCamera == null ) {
				uiCamera = UIMenuManager.UICamera;
			}
			if ( uiCamera == null ) {
				return;
			}
			Gizmos.color = Color.green;

			{
				// Draws the current interpolated touch point as a sphere, converting screen pixels
				// to world space at depth 5 through the UI camera.
				float progress = Mathf.InverseLerp( currentTouchTimeStart, currentTouchTimeEnd, TouchTime );
				Vector3 wp = Vector3.Lerp( currentTouchPositionStart, currentTouchPositionEnd, progress );
				wp.z = 5;
				wp = uiCamera.ScreenToWorldPoint( wp );
				Gizmos.DrawSphere( wp, 0.03f );

				Vector3 wp1 = Vector3.Lerp( currentTouchPositionStart, currentTouchPositionEnd, progress );
				wp1.z = 5;
				wp1 = uiCamera.ScreenToWorldPoint( currentTouchPositionStart );
				Vector3 wp2 = Vector3.Lerp( currentTouchPositionStart, currentTouchPositionEnd, progress );
				wp2.z = 5;
				wp2 = uiCamera.ScreenToWorldPoint( currentTouchPositionStart );
				Gizmos.DrawLine( wp1, wp2 );
			}
			
		}
	}

	/// <summary>
	/// Steps through the main menu, the armoury and the level map, waiting for loading plus 1 s at
	/// each. It then starts a story run for every scene index from Beach01 to MoonBoss01 inclusive,
	/// waiting 5 s after each load, and finally returns to the main menu.
	/// </summary>
	private IEnumerator LoadingSoak() {
		SoakEnabled = true;
		// -1 keeps the screen awake for the whole soak; 180 later restores a three-minute sleep
		// timeout.
		Screen.sleepTimeout = -1;

		UIFlowController.ShowMainMenu();
		while ( LoadingController.IsLoading ) {
			yield return null;
		}

		float delay = 1f;
		while ( delay > 0 ) {
			delay -= Time.unscaledDeltaTime;
			yield return null;
		}

		UIFlowController.ShowArmoury( UIMenuManager.TransitionType.Forward, null, true, true );
		while ( LoadingController.IsLoading ) {
			yield return null;
		}

		delay = 1f;
		while ( delay > 0 ) {
			delay -= Time.unscaledDeltaTime;
			yield return null;
		}

		UIFlowController.ShowLevelMap( UIMenuManager.TransitionType.Forward, null, false, false );
		while ( LoadingController.IsLoading ) {
			yield return null;
		}

		delay = 1f;
		while ( delay > 0 ) {
			delay -= Time.unscaledDeltaTime;
			yield return null;
		}

		for( int i = SceneHelper.Index( Scene.Beach01 ); i <= SceneHelper.Index( Scene.MoonBoss01 ); i++ ) {
			LevelController.SetSelectedLevelByName( SceneHelper.GetNameFromIndex( i ) );
			GameModeController.StartStoryRun( "" );
			while ( LoadingController.IsLoading ) {
				yield return null;
			}
			delay = 5;
			while ( delay > 0 ) {
				delay -= Time.unscaledDeltaTime;
				yield return null;
			}
		}

		UIFlowController.ShowMainMenu();

		SoakEnabled = false;
		Screen.sleepTimeout = 180;
	}

	/// <summary>
	/// Unlike StopSoak, this skips the debug-build check and also restores the screen sleep
	/// timeout.
	/// </summary>
	public static void DisableSoak() {
		if ( instance == null ) {
			return;
		}
		instance.StopAllCoroutines();
		SoakEnabled = false;
		Screen.sleepTimeout = 180;
	}

	public static void StartGameplaySoak( bool resetGame ) {
		if ( !DebugMajorMayhem.IsDebugBuild ) {
			return;
		}
		if ( instance == null ) {
			return;
		}
		// Stopping all coroutines first keeps repeated calls from stacking duplicate loops;
		// SoakEnabled must be set before the coroutines start because each loop checks it.
		instance.StopAllCoroutines();
		SoakEnabled = true;
		Screen.sleepTimeout = -1;
		if ( resetGame ) {
			DebugMajorMayhem.StartNewUserFlow();
		}
		instance.StartCoroutine( instance.RandomiseWeapons() );
		instance.StartCoroutine( instance.RandomiseCostumes() );
		instance.StartCoroutine( instance.RandomiseDamage() );
		instance.StartCoroutine( instance.GameplaySoak() );
		instance.StartCoroutine( instance.RandomLevelRestart() );
	}

	public static void StopSoak() {
		if ( !DebugMajorMayhem.IsDebugBuild ) {
			return;
		}
		if ( instance == null ) {
			return;
		}
		instance.StopAllCoroutines();
		SoakEnabled = false;
	}

	public static void StartLoadingSoak() {
		if ( !DebugMajorMayhem.IsDebugBuild ) {
			return;
		}
		if ( instance == null ) {
			return;
		}
		instance.StopAllCoroutines();
		// LoadingSoak sets SoakEnabled itself once it begins running.
		instance.StartCoroutine( instance.LoadingSoak() );
	}


}
