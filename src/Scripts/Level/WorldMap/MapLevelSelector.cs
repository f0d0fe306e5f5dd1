/*
 * Places one level on the world map as a node in a doubly linked chain of selectors and handles
 * taps on it. Awake links nextLevel back to this node, spawns the info and locked pins, and
 * registers the node as a map landing point, again after every map reset. When tapped, OnSelected
 * routes to LevelUnlockSequence, the locked popup, the start popup or the StartLevel coroutine.
 * Unlocking depends on IsUnlockCriteriaMet, which reads the previous node's completion and the
 * earned medal count. OnEnable refreshes the icon and is also called directly after the debug key
 * paths change unlock state.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class MapLevelSelector : MonoBehaviour
{
	public LevelMapController mapController;
	public LevelDefinition levelDefinition;
	/// <summary>
	/// Only the previous selector's Awake assigns this, so it stays null for the first level in the
	/// chain and until that neighbour has woken.
	/// </summary>
	public MapLevelSelector previousLevel { get; set; }
	public MapLevelSelector nextLevel;			// the next level selector in the chain
	public GameObject levelCompletedEffect;
	public GameObject unlockEffect;
	/// <summary>
	/// Defaults to this node in Awake; its position is what ExtendUnlockedDistance receives when
	/// this level unlocks.
	/// </summary>
	public MapLevelSelector furthestLevelInCurrentWorld;

	public YouAreHereTagSide youAreHereTagSide = YouAreHereTagSide.Right;

	// prefabs
	public MapInfoPin pinPrefab;
	public MapLockedPin lockedPinPrefab;

	MapInfoPin youAreHereInstance;
	MapInfoPin pinInstance;
	MapLockedPin lockedPinInstance;
	MapLevelIcon icon;

	public bool snapToPhysics = true;
	
	public bool IsUnlocked { get { return levelDefinition.IsUnlocked; } }

	/// <summary>
	/// The checks run in order, so an incomplete previous level blocks unlocking even in soak test
	/// mode. Example: requiredMedals 5 with 4 earned gives false, and with 5 earned gives true.
	/// </summary>
	public bool IsUnlockCriteriaMet
	{
		get
		{
			// If the previous level is not complete, this level cannot unlock.
			if (previousLevel != null && previousLevel.levelDefinition.IsComplete == false)
			{
				return false;
			}
			// soak test - all unlocked
			if (DebugSoakTest.IsEnabled)
			{
				return true;
			}

			if (levelDefinition.requiredMedals > LevelController.GetMedalEarnedCount())
			{
				return false;
			}

			return true;
		}
	}

	/// <summary>
	/// The selected level is set before the zoom and menu transition start. The 0.8 second wait is
	/// counted down with TimeController.largestDeltaTime, so at 0.1 per frame it lasts roughly
	/// eight frames before the story run starts.
	/// </summary>
	public IEnumerator StartLevel()
	{
		LevelController.SetSelectedLevel(levelDefinition);
		mapController.ZoomInToLevel(transform);
		UIMenuManager.GetInstance().TransitionMenuBackground((UIMenu)null, UIMenuManager.TransitionType.Forward, UIMenuManager.TransitionOptions.TransitionBoth);

		// wait 0.8s for the level web to open up
		float delay = 0.8f;
		while (delay > 0.0f)
		{
			delay -= TimeController.largestDeltaTime;
			yield return null;
		}

		GameModeController.StartStoryRun("interstitialStartLevel");
	}
	
	/// <summary>
	/// With Left Shift held, both the unlock and complete ids are relocked. With Left Control held,
	/// a locked level is unlocked, or else an unlocked one is marked complete. Either path also
	/// flags the selected level as completed, adds a random mayhem rating, force-completes an
	/// objective and progresses the map. Both paths run before the interactable check, so they work
	/// even while the map ignores taps.
	/// </summary>
	public void OnSelected()
	{
		// DANGER ZONE!
		// cheat to complete mission. shift = revoke, ctrl = complete
		if (Input.GetKey(KeyCode.LeftShift))
		{
			UnlockablesManager.Lock(levelDefinition.unlockId, false);
			UnlockablesManager.Lock(levelDefinition.completeId, false);
			OnEnable();
			return;
		}

		if (Input.GetKey(KeyCode.LeftControl))
		{
			if (!levelDefinition.IsUnlocked)
			{
				UnlockablesManager.Unlock(levelDefinition.unlockId);
			}
			else
			{
				UnlockablesManager.Unlock(levelDefinition.completeId);
			}

			LevelController.SetSelectedLevel(levelDefinition);
			LevelController.SelectedLevelCompleted = true;
			OnEnable();
			HeroRatingManager.AddPendingMayhemRating(Random.Range(10000, 200000));
			MissionObjectivesManager.ForceCompleteObjective();
			mapController.ProgressMap();

			return;
		}

		// DANGER ZONE!
		if (!mapController.IsMapInteractable())
		{
			return;
		}

		// With soak mode touch input, a locked level is ignored, and so is an unlocked level that
		// is not the next one in the progression. The next level is the current level if it is
		// unlocked but incomplete; otherwise it is whatever GetNextLevel returns.
		if (DebugSoakTest.IsEnabled)
		{
			// allow unlocked levels to be played
			// allow the next mission to be played only when progressing though missions (second half of if statement)
			if (!levelDefinition.IsUnlocked 
				&& InputManager.inputData[0].type == InputData.InputDataType.SoakModeTouch)
			{
				return;
			}

			LevelDefinition nextLevelDefinition = null;
			if (LevelController.CurrentLevel != null
				&& LevelController.CurrentLevel.IsUnlocked
				&& !LevelController.CurrentLevel.IsComplete)
			{
				nextLevelDefinition = LevelController.CurrentLevel;
			}
			else
			{
				nextLevelDefinition = LevelController.GetNextLevel(LevelController.CurrentLevel);
			}

			if (nextLevelDefinition != levelDefinition
				&& nextLevelDefinition != null
				&& nextLevelDefinition.IsUnlocked
				&& InputManager.inputData[0].type == InputData.InputDataType.SoakModeTouch)
			{
				return;
			}
		}

		// A locked level that meets the criteria plays the unlock sequence. The locked popup
		// appears only when medals are the blocker, so a level whose previous level is incomplete
		// shows nothing.
		if (!IsUnlocked)
		{
			// try to unlock
			if (IsUnlockCriteriaMet)
			{
				StartCoroutine(LevelUnlockSequence(true));
			}
			else
			{
				// show the locked info popup
				if ((previousLevel == null || previousLevel.levelDefinition.IsComplete) && levelDefinition.requiredMedals > LevelController.GetMedalEarnedCount())
				{
					LevelLockedPopup.Show(this);
				}
			}
		}
		else if (IsUnlocked)
		{
			// Missions open the start popup first; other level types start the level coroutine
			// straight away.
			if (levelDefinition.levelType == LevelType.Mission)
			{
				StartLevelPopup.Show(this);
			}
			else
			{
				StartCoroutine(StartLevel());
			}
		}
	}
	
	void Awake()
	{
		// ensure that we have reference to the linked list				
		if (nextLevel != null)
		{
			nextLevel.previousLevel = this;
		}

		icon = GetComponent<MapLevelIcon>();

		// sanity check
		if (levelDefinition == null)
		{
			gameObject.SetActive(false);
		}

		if (furthestLevelInCurrentWorld == null)
		{
			furthestLevelInCurrentWorld = this;
		}

		// The locked pin is only made for a locked level that needs medals.
		if (!levelDefinition.IsUnlocked && levelDefinition.requiredMedals > 0)
		{
			// The pin is spawned as a child so it can take a local offset of 0.2 above the node.
			// It is then moved to the grandparent; setting transform.parent keeps its world
			// position, so the pin stays above the node without following its transform. The 0.8
			// scale is applied after the move, so it is relative to the new parent.
			lockedPinInstance = ObjectPoolManager.InstantiateChild(lockedPinPrefab, transform, false);
			lockedPinInstance.transform.localRotation = Quaternion.identity;
			lockedPinInstance.transform.localPosition = new Vector3(0.0f, 0.2f, 0.0f);
			lockedPinInstance.transform.parent = lockedPinInstance.transform.parent.parent;
			lockedPinInstance.transform.localScale = Vector3.one * 0.8f;
			lockedPinInstance.Initialise(this);
		}
		
		if (levelDefinition.levelType == LevelType.Mission || levelDefinition.levelType == LevelType.Tutorial)
		{
			// The info pin uses the same spawn, offset and reparent steps, but only for Mission
			// and Tutorial levels.
			pinInstance = ObjectPoolManager.InstantiateChild(pinPrefab, transform, false);
			pinInstance.transform.localRotation = Quaternion.identity;
			pinInstance.transform.localPosition = new Vector3(0.0f, 0.2f, 0.0f);
			pinInstance.transform.parent = pinInstance.transform.parent.parent;
			pinInstance.transform.localScale = Vector3.one * 0.8f;
			pinInstance.Initialise(this);
		}

		// The handler is subscribed and also called at once, so the landing point is added now and
		// again after each map reset.
		mapController.onResetMap += OnResetMap;
		OnResetMap();
	}

	void OnResetMap()
	{
		mapController.AddLandingPoint(this);
	}

	/// <summary>
	/// In soak test mode, the debug button's click chance is 1 for unlocked levels and 0 for locked
	/// ones, so automated taps only hit playable nodes.
	/// </summary>
	public void OnEnable()
	{
		icon.SetIcon();

		if (DebugSoakTest.IsEnabled)
		{
			if (levelDefinition.IsUnlocked == true)
			{
				GetComponent<DebugSoakTestButton>().clickChance = 1.0f;
			}
			else
			{
				GetComponent<DebugSoakTestButton>().clickChance = 0.0f;
			}
		}
	}
	
	/// <summary>
	/// This does nothing if the level is already unlocked. Otherwise it needs the criteria met or
	/// forceUnlock set. OnSelected passes true, but only after the criteria already passed.
	/// </summary>
	public IEnumerator LevelUnlockSequence(bool forceUnlock = false)
	{
		if (!IsUnlocked && (IsUnlockCriteriaMet || forceUnlock))
		{
			// The camera blends to the node, then the coroutine waits 0.5 seconds of scaled time
			// before unlocking.
			mapController.BlendToTarget(transform.position);
			
			float delay = 0.5f;
			while (delay > 0.0f)
			{
				delay -= Time.deltaTime;
				yield return null;
			}

			levelDefinition.Unlock();
			mapController.ExtendUnlockedDistance(furthestLevelInCurrentWorld.transform.position);
			// The node's map camera position is turned into a viewport point and then into a UI
			// camera world point, so the unlock effect appears over the node in UI space.
			Vector3 viewportPoint = mapController.mapCamera.WorldToViewportPoint(transform.position);
			Vector3 worldPoint = UIMenuManager.UICamera.ViewportToWorldPoint(viewportPoint);
			EffectManager.SpawnEffect(unlockEffect, worldPoint, Quaternion.identity, null);
			icon.SetIcon();

			// The unlock is saved at once, after the icon shows the new state.
			LoadSaveManager.Save();
			yield return null;
		}
	}


	/// <summary>
	/// This runs in the editor only. It renames the GameObject to the level's name id, or to "!"
	/// when no definition is set, and picks the gizmo colour by level type.
	/// </summary>
	public void OnDrawGizmos()
	{
		// do not execute when game is playing
		if (Application.isPlaying)
		{
			return;
		}

		string objectName = gameObject.name;
		if (levelDefinition != null)
		{
			objectName = levelDefinition.levelNameId;
			switch (levelDefinition.levelType)
			{
				case LevelType.Briefing:
					Gizmos.color = Color.cyan;
				break;

				case LevelType.Mission:
					Gizmos.color = Color.white;
				break;

				case LevelType.Tutorial:
					Gizmos.color = Color.magenta;
				break;
			}
		}
		else
		{
			objectName = "!";
		}

		
		// The name is only assigned when it differs, so an unchanged node is not written to on
		// every gizmo pass.
		if (objectName != gameObject.name)
		{
			gameObject.name = objectName;
		}
	}

	public void OnDrawGizmosSelected()
	{
	}
}
