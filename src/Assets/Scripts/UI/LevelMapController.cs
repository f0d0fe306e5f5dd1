/*
 * Drives a level-select map whose camera slides along a spline, using one parameter t between the
 * start and end nodes. Touch drags set a velocity that friction slows each frame. On release the
 * camera eases to the nearest registered landing point, and it cannot stay past the furthest
 * unlocked point. The displayed position is always currentT + blendingTOffset: blends move
 * currentT at once and put the jump into the offset, which SmoothDamp then returns to zero. When
 * the map is shown, a progression coroutine plays completion, reward, objective and unlock
 * sequences in selector order. Sky colours, moon tint, pin visibility and zoom all follow the
 * displayed position each frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class LevelMapController : MonoBehaviour
{
	public Transform cameraPositionNode;
	public Camera mapCamera;
	/// <summary>
	/// Set only in OnEnableMap, so GetMapCamera needs that to have run on some instance first.
	/// </summary>
	static LevelMapController instance;
	public YouAreHereTag youAreHerePrefab;
	YouAreHereTag youAreHerePin;
	public Spline cameraSpline;
    public Transform startNode;
    public Transform endNode;
    public ProxyLayerMask mapInputPhyicsLayer;
    /// <summary>
    /// Search step passed to every GetClosestPointParam call, which converts world positions into
    /// spline parameters.
    /// </summary>
    float step = 0.001f;
    float endT = 1.0f;
	/// <summary>
	/// Fraction of velocity removed each frame, not scaled by time, so 0.1 leaves 90% each frame.
	/// </summary>
	float friction = 0.1f;
	/// <summary>
	/// SmoothDamp time used to pull blendingTOffset back to zero.
	/// </summary>
	float blendTime = 0.3f;
	public float scrollSpeed = 0.01f;

	List<MapLevelSelector> mapLevelSelectors = new List<MapLevelSelector>();

    [Header("Sky")]
    public Gradient moonColor;
    public Gradient skyColour1;
    public Gradient skyColour2;
    public Gradient starsFade;
    public AnimationCurve starsScroll;
    public AnimationCurve starsDistance;
    public Material defaultSkyMaterial;
    Material skyMaterial;
    public Renderer skyRenderer;
    Vector3 skyDefaultLocalPosition;

    public UIMenu mapMenu;
    MaterialPropertyBlock moonBlock;
	public Renderer[] moonRenderers;

    int iterations;
	float startT;
	float currentT;
	float blendingTOffset;
    /// <summary>
    /// Multiplies mapObjectives.mapCameraMoveScalar to shift the camera sideways along its right
    /// axis.
    /// </summary>
    float objectivesShift = 1.0f;

    float velocity = 0.0f;
	float blendingTVelocity = 0.0f;
    bool scrollingMap = false;
    /// <summary>
    /// Upper bound for where the camera may come to rest. It only grows through
    /// ExtendUnlockedDistance and goes back to startT in ResetUnlockedDistance.
    /// </summary>
    float furthestUnlockedT = 0.0f;

    public System.Action onResetMap;
	public System.Action onMapEnable;
	public System.Action onMapEnable2;
    public Coin xpToken;
    public MapObjectives mapObjectives;
    

    public static Camera GetMapCamera()
    {
		return instance.mapCamera;
    }

    /// <summary>
    /// Runs after a save is loaded. While the menu is active, onResetMap also carries OnEnableMap,
    /// so the map is rebuilt for the loaded data.
    /// </summary>
    void ResetMap()
    {
        ResetUnlockedDistance();

		if (onResetMap != null)
			onResetMap();
    }

    void OnDestroy()
	{
        // skyMaterial is a per-instance copy made in Awake, so it is destroyed here with the
        // component.
        if (skyMaterial != null)
        {
            DestroyImmediate(skyMaterial);
            skyMaterial = null;
        }

        LoadSaveManager.onPostLoad -= ResetMap;
        mapMenu.onActivated -= OnTransitionOn;
        mapMenu.onDeactivated -= OnTransitionOff;
    }

    /// <summary>
    /// OnDrawGizmos also calls this in edit mode on every repaint. So the old sky material is
    /// destroyed before a copy is made, and handlers are removed before being added so they are
    /// never registered twice.
    /// </summary>
    void Awake()
    {
        
        if (moonBlock == null)
        {
            moonBlock = new MaterialPropertyBlock();
        }

        if (skyRenderer != null)
        {
            if (skyMaterial != null)
            {
                DestroyImmediate(skyMaterial);
            }
            skyRenderer.sharedMaterial = skyMaterial = new Material(defaultSkyMaterial);
            skyDefaultLocalPosition = skyRenderer.transform.localPosition;
        }

        cameraSpline.UpdateSpline();

        // All three values start at the start node's parameter, so before any unlock the camera
        // can only rest at the start.
        currentT = startT = furthestUnlockedT = cameraSpline.GetClosestPointParam(startNode.position, iterations, 0.0f, 1.0f, step);

        blendingTOffset = 0.0f;

        endT = cameraSpline.GetClosestPointParam(endNode.position, iterations, 0.0f, 1.0f, step);

        LoadSaveManager.onPostLoad -= ResetMap;
        mapMenu.onActivated -= OnTransitionOn;
        mapMenu.onDeactivated -= OnTransitionOff;
        LoadSaveManager.onPostLoad += ResetMap;
        mapMenu.onActivated += OnTransitionOn;
        mapMenu.onDeactivated += OnTransitionOff;

        mapLevelSelectors.AddRange(GetComponentsInChildren<MapLevelSelector>());

		// The pin is only created in play mode, so edit-mode calls from OnDrawGizmos do not spawn
		// objects.
		if(Application.isPlaying)
		{
			if (youAreHerePin == null)
			{
				youAreHerePin = Instantiate(youAreHerePrefab, transform);
                youAreHerePin.transform.parent = transform;
            }
		}

		ResetMap();
    }

	/// <summary>
	/// Makes the initial camera placement in OnEnableMap happen once per component lifetime. Later
	/// enables keep wherever the player left the camera.
	/// </summary>
	bool mapCameraPositionSet = false;

	public bool IsMapInteractable()
	{
		// Input is blocked while a zoom target is set or any progression sequence runs; the flag
		// is static and shared by all instances.
		return !ZoomingToLevel && !ShowingProgrssionSequence;
	}

    /// <summary>
    /// Entry point when the map menu activates. It registers this instance, cancels any zoom and
    /// queues a progression pass.
    /// </summary>
    public void OnEnableMap()
    {
		instance = this;
        zoomTarget = null;

        if (!mapCameraPositionSet)
		{
			currentLevelSelector = null;

			// Prefers the level just played and falls back to the highest unlocked one. One of
			// them must have a selector, or the next dereference fails.
			if (LevelController.CurrentLevel != null)
			{
				currentLevelSelector = GetMapLevelSelector(LevelController.CurrentLevel);
			}

			if (currentLevelSelector == null)
			{
				currentLevelSelector = GetMapLevelSelector(LevelController.GetHighestUnlockedLevel());
			}

			// Unlocks the camera range up to the last level of that world before placing the
			// camera, because SetPosition clamps to furthestUnlockedT.
			ExtendUnlockedDistance(currentLevelSelector.furthestLevelInCurrentWorld.transform.position);
			SetPosition(currentLevelSelector.transform.position);
			mapCameraPositionSet = true;
		}

		youAreHerePin.Hide();

		ProgressMap();
    }

    /// <summary>
    /// Linear search, returning the first selector whose definition matches or null.
    /// </summary>
    MapLevelSelector GetMapLevelSelector(LevelDefinition levelDefinition)
    {
        return mapLevelSelectors.Find(delegate (MapLevelSelector obj)
        {
            return obj.levelDefinition == levelDefinition;
        });
    }

    void OnEnable()
	{
		MissionObjectivesManager.onGoalComplete += OnObjectiveComplete;
	}

	void OnDisable()
	{
		MissionObjectivesManager.onGoalComplete -= OnObjectiveComplete;
	}

	public void OnObjectiveComplete(Objective objective)
	{
        // Completions that arrive while a sequence is already running are ignored. That sequence
        // re-reads every selector's state as it goes.
        if (ShowingProgrssionSequence)
		{
            return;
        }

		ProgressMap();
    }

    public void ProgressMap()
	{ 
		// Each call starts a new coroutine; only the guard in OnObjectiveComplete keeps them from
		// overlapping.
		StartCoroutine(ProgressionSequence());
	}

    static bool ShowingProgrssionSequence = false;


    MapLevelSelector currentLevelSelector;

    /// <summary>
    /// Coroutine run each time the map is shown or an objective completes. Selectors are handled in
    /// list order, which is the child order from GetComponentsInChildren.
    /// </summary>
    IEnumerator ProgressionSequence()
    {
        youAreHerePin.Hide();
        youAreHerePinActive = false;
        ShowingProgrssionSequence = true;

        // Waits for menu transitions to finish so the effects play on a visible map.
        while (UIMenuManager.GetInstance().Transitioning)
        {
            yield return null;
        }

        MapLevelSelector nextLevelSelector = null;

        if (LevelController.CurrentLevel != null)
        {
            currentLevelSelector = GetMapLevelSelector(LevelController.CurrentLevel);
        }

        float delay = 0.0f;
        // A countdown shared by both wait loops below. Once the first loop has used it up, the
        // second does not wait again.
        float onScreenDelay = 0.5f;

        bool heroRatingTallied = false;

        for (int i = 0; i < mapLevelSelectors.Count; i++)
        {
            // Refreshes each selector's state before its unlock status is read.
            mapLevelSelectors[i].OnEnable();

			if(mapLevelSelectors[i].IsUnlocked)
			{
				ExtendUnlockedDistance(mapLevelSelectors[i].furthestLevelInCurrentWorld.transform.position);
			}

            if (currentLevelSelector == mapLevelSelectors[i])
            {
                if(LevelController.SelectedLevelCompleted)
                {
                    while(onScreenDelay > 0.0f)
                    {
                        onScreenDelay -= Time.deltaTime;
                        yield return null;
                    }

                    Instantiate(currentLevelSelector.levelCompletedEffect, currentLevelSelector.transform.position, currentLevelSelector.transform.rotation);
                    delay = 0.5f;
                }

                while (onScreenDelay > 0.0f)
                {
					onScreenDelay -= Time.deltaTime;
					yield return null;
				}

                if (HasEarnedMissionProgress)
				{
					HasEarnedMissionProgress = false;
                    // Maps the selector's world position through the map camera's viewport into
                    // the UI camera's world space, so the coins appear over the selector on the UI
                    // layer.
                    Vector3 vpPos = mapCamera.WorldToViewportPoint(currentLevelSelector.transform.position);
                    Vector3 targetPos = UIMenuManager.UICamera.ViewportToWorldPoint(vpPos);
                    xpToken.SpawnCoins(CoinTweenTarget.HeroRatingTweenTarget, targetPos, 5, 0.05f, true, UIMenuManager.UICamera, false);
                    delay = 0.3f;

                    while (delay > 0.0f)
                    {
                        delay -= Time.deltaTime;
                        yield return null;
                    }

                    heroRatingTallied = true;
					// Marks the tally as done so the fallback tally at the end is skipped.
					yield return StartCoroutine(HeroRatingManager.StartTally());
                }
				
				yield return StartCoroutine(mapObjectives.GoalCompleteSequence());
            }

            while(delay > 0.0f)
            {
                delay -= Time.deltaTime;
                yield return null;
            }


            // Acts only on selectors that are locked but now meet their criteria, playing their
            // unlock sequence one after another.
            if (!mapLevelSelectors[i].IsUnlocked && mapLevelSelectors[i].IsUnlockCriteriaMet)
            {
				ExtendUnlockedDistance(mapLevelSelectors[i].furthestLevelInCurrentWorld.transform.position);

                // Waits until any camera blend has settled below 0.001 before the unlock plays.
                while (Mathf.Abs(blendingTOffset) > 0.001f)
                {
                    yield return null;
                }

                delay = 0.5f; // Give it time for the camera to move to the target  

                while (delay > 0.0f)
                {
                    delay -= Time.deltaTime;
                    yield return null;
                }

                // Keeps the first level unlocked in this pass as the place to move the camera
                // afterwards.
                if (nextLevelSelector == null)
                {
					nextLevelSelector = mapLevelSelectors[i];
                }

                yield return StartCoroutine(mapLevelSelectors[i].LevelUnlockSequence(false));
			}
        }

        // Refreshes every selector again so icons reflect unlocks made during the loop.
        for (int i = 0; i < mapLevelSelectors.Count; i++)
        {
            mapLevelSelectors[i].OnEnable();
        }

        if (nextLevelSelector != null)
        {
			// Eases toward that level. BlendToPosition snaps to the nearest landing point, not the
			// exact selector position.
			BlendToTarget(nextLevelSelector.transform.position);

            while (Mathf.Abs(blendingTOffset) > 0.001f)
            {
                yield return null;
            }
        }

        // Both flags clear only after the camera has settled, so input stays blocked until then.
        LevelController.SelectedLevelCompleted = false;

        ShowingProgrssionSequence = false;

        // You are here sequencing
        LevelDefinition currentLevel = LevelController.GetHighestUnlockedLevel();

        // Once the last level is a final cutscene or a completed final boss, the pin stays off.
        if (currentLevel.levelType == LevelType.FinalCutScene || (currentLevel.isFinalBoss && currentLevel.IsComplete))
        {
            youAreHerePinActive = false;
        }
        else
        {
            youAreHerePin.Hide();
            // Marks the pin as hidden so Update shows it again once the camera comes within range.
            showingYouAreHere = false;
            youAreHerePinActive = true;
        }

        // Fallback tally for pending hero rating progress when no mission reward triggered one
        // above.
        if (!heroRatingTallied && HeroRatingManager.PendingProgress > 0 && HeroRatingManager.ProgressPercent < 1.0f)
		{
			yield return StartCoroutine(HeroRatingManager.StartTally());
		}
    }

    public static void EarnMissionProgress()
    {
        // Static flag read and cleared by the next ProgressionSequence on the current selector.
        HasEarnedMissionProgress = true;
    }

	static bool HasEarnedMissionProgress = false;

	void OnTransitionOn(UIMenuManager.TransitionType transition)
	{
		// Lets a post-load ResetMap re-run OnEnableMap while this menu is active; OnTransitionOff
		// removes it, which keeps the add and remove paired.
		onResetMap += OnEnableMap;
		OnEnableMap();
	}

	void OnTransitionOff(UIMenuManager.TransitionType transition)
	{
		onResetMap -= OnEnableMap;
    }

    bool youAreHerePinActive = false;

	/// <summary>
	/// Each frame: reads touch input, integrates velocity, holds the camera inside the unlocked
	/// range, then updates sky, zoom and pin.
	/// </summary>
	void Update()
    {
        List<InputData> inputData = InputManager.inputData;

        //Filter out any soak mode touch inputs, they're only used for defining distraction locations.
        for(int i = (inputData.Count - 1); i > -1; i--)
        {
            //If this is a soak mode touch then remove it from the input data.
            if (inputData[i].type == InputData.InputDataType.SoakModeTouch)
                inputData.RemoveAt(i);
        }

        // Only the first input is used, and it is marked processed so the same touch is not used
        // twice.
        if (!ShowingProgrssionSequence && !UIMenuManager.GetInstance().Transitioning && !ZoomingToLevel && inputData.Count > 0)
        {
            if (!inputData[0].processed)
            {
                InputData userInput = inputData[0];

                userInput.processed = true;

                if (userInput.phase == TouchPhase.Began)
                {
                    scrollingMap = true;
                    // Folds the blend offset into currentT so a new drag starts from where the
                    // camera is shown and cancels any running blend.
                    currentT = currentT + blendingTOffset;
                    blendingTVelocity = 0.0f;
                    blendingTOffset = 0.0f;
				}

                float target = currentT;

                if (userInput.phase == TouchPhase.Moved)
				{
					Vector2 delta = userInput.deltaPosition;
					// Converts the vertical drag into a change in t. Example: 100 px on a 1000 px
					// screen with scrollSpeed 0.01 gives pc 0.1 and target = currentT + 0.001.
					float pc = ((delta.y) / Screen.height);
					target = currentT + (scrollSpeed * pc);
				}

				if (userInput.phase == TouchPhase.Ended)
                {
					scrollingMap = false;
                    ProjectLanding();
                }
                else
                {
                    if (scrollingMap)
                    {
                        float diff = target - currentT;

                        if (TimeController.inverseDeltaTime > 0)
                        {
                            // Velocity is the negated change per second. In the example, at 60 fps
                            // it is -0.06, so t moves 0.001 against the drag direction this frame.
                            velocity = -diff * TimeController.inverseDeltaRealtime;
                        }
                    }
                }
            }
        }

        currentT += velocity * TimeController.deltaRealtime;
        

        currentT = Mathf.Clamp(currentT, startT, endT);

        // After release, any overrun past the unlocked limit moves into the offset. Example:
        // currentT 0.52 and limit 0.50 make currentT 0.50 and add 0.02 to the offset, which then
        // springs back with the old velocity.
        if(!scrollingMap && currentT > furthestUnlockedT)
        {
            blendingTVelocity = velocity;
            velocity = 0.0f;

            blendingTOffset += currentT - furthestUnlockedT;
            currentT = furthestUnlockedT;
        }
		blendingTOffset = Mathf.SmoothDamp(blendingTOffset, 0.0f, ref blendingTVelocity, blendTime);

        cameraPositionNode.position = cameraSpline.GetPositionOnSpline(currentT + blendingTOffset);
        cameraPositionNode.rotation = cameraSpline.GetOrientationOnSpline(currentT + blendingTOffset);

        float lastVelocity = velocity;
        velocity = velocity - (velocity * friction);

        // Velocity is cleared when its sign differs from the previous frame's value.
        if (Mathf.Sign(velocity) != Mathf.Sign(lastVelocity))
        {
            velocity = 0.0f;
        }
		
		SampleGradients(currentT + blendingTOffset);

		// handle camera zooming
		float zoomT = 0.0f;
		const float camDist = 6f;
		// Base camera spot is 6 units behind its parent along the view direction, shifted sideways
		// by the objectives panel.
		Vector3 currCamPos = mapCamera.transform.parent.position - mapCamera.transform.forward * camDist;
        currCamPos = currCamPos + (mapCamera.transform.right * objectivesShift * mapObjectives.mapCameraMoveScalar);
		Vector3 zoomTargetPosition = currCamPos;
		if (zoomTarget != null)
		{
			// zoomT goes from 0 to 1 over the one second after zoomStart. The camera first eases
			// across to 6 units behind the target (sinusoidal out), then blends in to 0.5 units
			// from it (sinusoidal in).
			zoomT = Mathf.InverseLerp(zoomStart, zoomStart + 1f, TimeController.largestTimeSinceStartUp);
            zoomTargetPosition = zoomTarget.position - mapCamera.transform.forward * 0.5f;
			currCamPos = Vector3.Lerp(currCamPos, zoomTarget.position - mapCamera.transform.forward * camDist, Easing.Sinusoidal.Out(zoomT));
        }

		mapCamera.transform.position = Vector3.Lerp(currCamPos,zoomTargetPosition,Easing.Sinusoidal.In(zoomT));

        if (youAreHerePin != null && youAreHerePinActive)
        {
            float distance = Vector3.Distance(youAreHerePin.transform.position, mapCamera.transform.position);

            if (showingYouAreHere)
            {
                // Hides above 20 units and shows below 18. The gap keeps the pin from flickering
                // when the camera sits near one threshold.
                if (distance > 20f)
                {
                    youAreHerePin.Hide();
                    showingYouAreHere = false;
                }
            }
            else if (!showingYouAreHere && distance < 18f)
            {
                LevelDefinition currentLevel = LevelController.GetHighestUnlockedLevel();

                if (currentLevel.levelType == LevelType.FinalCutScene || (currentLevel.isFinalBoss && currentLevel.IsComplete))
                {
                    youAreHerePinActive = false;
                }
                else
                {
                    MapLevelSelector levelSelector = GetMapLevelSelector(currentLevel);
                    youAreHerePin.Show(levelSelector);
                    youAreHerePinActive = true;
                    showingYouAreHere = true;
                }
            }

            // Faces the pin along the camera's forward and up axes, so it reads as a billboard.
            youAreHerePin.transform.LookAt(youAreHerePin.transform.position + mapCamera.transform.forward, mapCamera.transform.up);
        }
    }

    /// <summary>
    /// Starts true so the first pin update only hides the pin if it is too far away.
    /// </summary>
    private bool showingYouAreHere = true;

    /// <summary>
    /// Uses the spline parameter directly as gradient and curve time, so sky colours follow the
    /// camera's position along the map.
    /// </summary>
    void SampleGradients(float t)
    {
        if (skyMaterial != null)
        {
            skyMaterial.SetColor("_Gradient1", skyColour1.Evaluate(t));
            skyMaterial.SetColor("_Gradient2", skyColour2.Evaluate(t));
            skyMaterial.SetFloat("_StarsFade", starsFade.Evaluate(t).a);
            skyMaterial.SetFloat("_StarsScroll", starsScroll.Evaluate(t));
        }

        if (moonBlock != null && moonRenderers != null)
        {
            // A shared property block tints every moon renderer without making new material
            // instances.
            moonBlock.SetColor("_Color", moonColor.Evaluate(t));

            for (int i = 0; i < moonRenderers.Length; i++)
            {
                moonRenderers[i].SetPropertyBlock(moonBlock);
            }
        }

        if (skyRenderer != null && Application.isPlaying)
        {
            Vector3 newPos = skyDefaultLocalPosition;
            // Scales only the depth of the sky's default position. Example: a default z of 100 and
            // a curve value of 0.5 give z 50.
            newPos.z = skyDefaultLocalPosition.z * starsDistance.Evaluate(t);
            skyRenderer.transform.localPosition = newPos;
        }
    }

	void OnDrawGizmos()
	{
        // Editor-only preview: rebuilds spline values through Awake, snaps the camera node onto
        // the spline and applies the sky for that point.
        if (!Application.isPlaying)
		{
            Awake();

            float closestPoint = cameraSpline.GetClosestPointParam(cameraPositionNode.position, iterations, startT, endT, step);
            Vector3 closestPosition = cameraSpline.GetPositionOnSpline(closestPoint);

            if (Event.current.shift || Event.current.command || Event.current.control)
            {
                RaycastHit hit;

                // GUI mouse y runs down from the top, so it is flipped into screen pixels before
                // the ray is cast.
                Vector2 mousePosition = new Vector2(Event.current.mousePosition.x, Camera.current.pixelHeight - Event.current.mousePosition.y);

                if (Physics.Raycast(Camera.current.ScreenPointToRay(mousePosition), out hit))
                {
                    closestPoint = cameraSpline.GetClosestPointParam(hit.point, iterations, startT, endT, step);
                    closestPosition = cameraSpline.GetPositionOnSpline(closestPoint);
                }
            }

            cameraPositionNode.position = closestPosition;
            cameraPositionNode.rotation = cameraSpline.GetOrientationOnSpline(closestPoint);

            SampleGradients(closestPoint);

        }
	}

    List<MapLevelSelector> landingSelectors = new List<MapLevelSelector>();
    List<float> landingPoints = new List<float>();

    public void BlendToTarget(Vector3 position)
	{
        cameraSpline.UpdateSpline();
        scrollingMap = false;
		// The search is limited to the unlocked range, and Min also caps the result at
		// furthestUnlockedT.
		float closestPoint = Mathf.Min(cameraSpline.GetClosestPointParam(position, iterations, startT, furthestUnlockedT, step), furthestUnlockedT);
		
		BlendToPosition(closestPoint);
    }

    /// <summary>
    /// Places the camera at once with no blend. The result is clamped to the unlocked range but
    /// does not snap to a landing point.
    /// </summary>
    public void SetPosition(Vector3 position)
	{
        cameraSpline.UpdateSpline();
        scrollingMap = false;
        blendingTOffset = 0.0f;
        float closestPoint = Mathf.Min(cameraSpline.GetClosestPointParam(position, iterations, startT, furthestUnlockedT, step), furthestUnlockedT);
		currentT = closestPoint;
    }

    /// <summary>
    /// Only moves the limit forward and returns true when it grew. The search covers the whole
    /// spline, not just the unlocked part.
    /// </summary>
    public bool ExtendUnlockedDistance(Vector3 position)
	{
        float closestPoint = cameraSpline.GetClosestPointParam(position, iterations, startT, endT, step);

        if (closestPoint > furthestUnlockedT)
        {
			furthestUnlockedT = closestPoint;
			return true;
        }

		return false;
    }

    public void ResetUnlockedDistance()
    {
		furthestUnlockedT = startT;
    }

    public bool ZoomingToLevel { get { return zoomTarget != null; } }
    float zoomStart;
    Transform zoomTarget;

    public void ZoomInToLevel(Transform position)
	{
        zoomStart = TimeController.largestTimeSinceStartUp;
        zoomTarget = position;		
	}
    
    /// <summary>
    /// Predicts where a flick would coast: t + velocity × 0.9 × 0.2. Above 0.01 the landing is
    /// chosen in the flick direction; otherwise the nearest point is used.
    /// </summary>
    void ProjectLanding()
    {
        float target = currentT + (velocity * (1.0f - friction) * 0.2f);

        if (Mathf.Abs(velocity) > 0.01f)
        {
            BlendToPosition(target, velocity);
        }
        else
        {
            BlendToPosition(target);
        }

        velocity = 0.0f;
    }

	/// <summary>
	/// At least one landing point must be registered, because index 0 is used even when the list is
	/// empty. currentT jumps to the landing point, and the difference goes into the offset so the
	/// shown position does not move. Example: from 0.40 to 0.45 the offset gains -0.05, then eases
	/// to zero.
	/// </summary>
	public void BlendToPosition(float target)
	{
        float lastPosition = currentT;
        int index = GetNearestLandingPoint(target);

        currentT = landingPoints[index];

        blendingTOffset += lastPosition - currentT;
        blendingTVelocity += 0.0f;
    }

	public void BlendToPosition(float target, float tVelocity)
	{
        float lastPosition = currentT;
        int index = GetNearestLandingPoint(target, tVelocity);

        currentT = landingPoints[index];

        blendingTOffset += lastPosition - currentT;
        // Adds the flick velocity to the blend so the ease continues the motion instead of
        // starting from rest.
        blendingTVelocity += tVelocity;
    }

    /// <summary>
    /// landingPoints and landingSelectors are appended together, so the same index refers to one
    /// selector in both.
    /// </summary>
    public void AddLandingPoint(MapLevelSelector landingSelector)
    {
        float landingPoint = cameraSpline.GetClosestPointParam(landingSelector.transform.position, iterations, startT, endT, step);
        landingPoints.Add(landingPoint);
        landingSelectors.Add(landingSelector);
    }

    int GetNearestLandingPoint(float point)
    {
        int closestIndex = 0;
        float closestDistance = float.MaxValue;

        for (int i = 0; i < landingPoints.Count; i++)
        {
            float dist = Mathf.Abs(landingPoints[i] - point);

            if (dist < closestDistance)
            {
                closestIndex = i;
                closestDistance = dist;
            }
        }

        return closestIndex;
    }

	/// <summary>
	/// Starts from the overall nearest point, then prefers the nearest point that lies on the
	/// direction's side of currentT. Mathf.Sign returns 1 for zero, so a point equal to currentT
	/// counts as being ahead.
	/// </summary>
	int GetNearestLandingPoint(float point, float direction)
	{
		int closestIndex = GetNearestLandingPoint(point);

		float closestDistance = float.MaxValue;

		for (int i = 0; i < landingPoints.Count; i++)
		{
            if (Mathf.Sign(direction) == Mathf.Sign(landingPoints[i] - currentT))
            {
                float dist = Mathf.Abs(landingPoints[i] - point);

                if (dist < closestDistance)
                {
                    closestIndex = i;
                    closestDistance = dist;
                }
            }
		}

		return closestIndex;
	}
}
