/*
 * Holds an objective's numeric value and its Disabled/Active/Complete state, and leaves the
 * completion test to an ObjectiveCriteria component on the same GameObject. Trackers add to value
 * and call OnProgressChanged; the criterion hears the callback and answers by calling Complete.
 * The GameObject is kept active only while the state is Active. A static channel broadcasts named
 * game events and queues them while objectives are not activated. The rest builds localised
 * briefing and progress text and decides whether the objective applies to a given level.
 */
using UnityEngine;
using System.Collections.Generic;

public class Objective : MonoBehaviour
{
    #region state
    public enum ObjectiveState
    {
        Disabled,
        Active,
        Complete,
    }

    public enum ProgressDisplayType
    {
        None,
        ShowProgressRemaining,
        ShowNothing,
    }

    public static class ObjectiveEvents
    {
        public const string MedalsEarned = "MedalsEarned";
        public const string Highscore = "Highscore";
        public const string CoinsDoubled = "CoinsDoubled";
        public const string MayhemDoubled = "MayhemDoubled";
    }

    [Header("State")]
    public float value = 0;
    public ObjectiveState state = ObjectiveState.Disabled;
    public bool testMe = false;
    #endregion

    #region events

    public System.Action<Objective> onProgressChanged;

    public System.Action<Objective> onActivate;

    public System.Action<Objective> onDeactivate;

    public System.Action<Objective> onComplete;

    public System.Action<Objective> onAbort;

    public System.Action<Objective> onStateChanged;

    /// <summary>
    /// The two lists run in parallel: an event id and its parameter share an index, so both are
    /// added and cleared together.
    /// </summary>
    static List<string> delayedEvents = new List<string>();
    static List<float> delayedEventParameters = new List<float>();
    static bool ObjectivesActivated = true;
    public static void ActivateObjectives()
    {
        // The flag is set before replaying, so queued events go straight to onObjectEvent instead
        // of being queued again, and they fire in the order they were raised.
        ObjectivesActivated = true;
        if (delayedEvents.Count > 0)
        {
            for (int i = 0; i < delayedEvents.Count; ++i)
                TriggerObjectiveEvent(delayedEvents[i], delayedEventParameters[i] );

            delayedEvents.Clear();
            delayedEventParameters.Clear();
        }
    }
    public static void TriggerObjectiveEvent(string eventId, float value = 1f)
    {
        if (string.IsNullOrEmpty(eventId))
            return;

        // While objectives are not activated, the event is stored for ActivateObjectives rather
        // than dropped.
        if ( !ObjectivesActivated )
        {
            delayedEvents.Add(eventId);
            delayedEventParameters.Add(value);
            return;
        }

        if (onObjectEvent != null)
            onObjectEvent(eventId, value);
    }

    public static System.Action<string, float> onObjectEvent;

    #endregion

    #region Properties
    public int sortOrder { get; set; }

    public string pluralFormat = "#,##0";
    public ProgressDisplayType progressDisplayType = ProgressDisplayType.ShowProgressRemaining;
    public int testPluralValue = 123;

    public bool IsDisabled
    {
        get { return state == ObjectiveState.Disabled; }
    }

    public bool IsActive
    {
        get { return state == ObjectiveState.Active; }
    }

    public bool IsComplete
    {
        get { return state == ObjectiveState.Complete; }
    }

    /// <summary>
    /// This only acts from Active, so repeated calls fire onComplete once. onStateChanged fires
    /// before onComplete, and CompleteAndShown is reset to false.
    /// </summary>
    public void Complete()
    {
        if (state == ObjectiveState.Active)
        {
            CompleteAndShown = false;
            ChangeState(ObjectiveState.Complete);
            if( onComplete != null)
                onComplete(this);
        }
    }

    public bool CompleteAndShown { get; set; }

    /// <summary>
    /// The state is initialised lazily on first use. The GameObject is then made active only for
    /// the Active state, so completing, deactivating or aborting switches it off.
    /// </summary>
    public void ChangeState( ObjectiveState newState )
    {
        // On a first Activate, the criterion is initialised while the state is still Disabled. Its
        // Complete call is therefore ignored, so an already-met criterion completes only on the
        // next progress change.
        if (!initialised)
            Initialise();
        
        gameObject.SetActive( newState == ObjectiveState.Active );

        state = newState;

        if( onStateChanged != null )
            onStateChanged( this );
    }

    bool initialised = false;

    public void Initialise()
    {   
        // This runs once unless OnDrawGizmos clears the flag. It needs a component implementing
        // ObjectiveCriteria on the same GameObject, whose Initialise hooks onProgressChanged. The
        // briefing id comes from the GameObject name: a GameObject named X gives ID_OBJECTIVE_X.
        if (!initialised)
        {
            briefingString = "ID_OBJECTIVE_" + name;
            CompleteAndShown = false;

            objectiveCriteria = GetComponent<ObjectiveCriteria>();
            objectiveCriteria.Initialise(this);

            // The GameObject is switched off here only in play mode; ChangeState switches it back
            // on for Active.
            if (Application.isPlaying)
                gameObject.SetActive(false);

            initialised = true;
        }
    }

    #endregion

    #region Criteria
    ObjectiveCriteria objectiveCriteria;
    public ObjectiveCriteria ObjectiveCriteria
    {
        get { return objectiveCriteria; }
    }

    #endregion

    #region Actions
    /// <summary>
    /// Only a Disabled objective can be activated; a Complete one stays complete.
    /// </summary>
    public void Activate()
    {
        if (state != ObjectiveState.Disabled)
            return;

        ChangeState(ObjectiveState.Active);

        if (onActivate != null)
            onActivate(this);
    }

    /// <summary>
    /// Only an Active objective is deactivated, and value is kept, unlike Abort.
    /// </summary>
    public void Deactivate()
    {
        if (state != ObjectiveState.Active)
            return;

        ChangeState(ObjectiveState.Disabled);

        if (onDeactivate != null)
            onDeactivate(this);
    }

    /// <summary>
    /// This resets value and disables the objective from any state, including Complete, without
    /// raising onProgressChanged.
    /// </summary>
    public void Abort()
    {
        value = 0f;
        ChangeState(ObjectiveState.Disabled);

        if (onAbort != null)
            onAbort(this);
    }

    public void OnProgressChanged()
    {
        if (onProgressChanged != null)
            onProgressChanged(this);
    }

    /// <summary>
    /// Unlike Abort, this keeps the state and raises onProgressChanged, so the criterion re-checks
    /// the zeroed value. With LessThanOrEqualToValue and a non-negative target, that completes an
    /// Active objective at once.
    /// </summary>
    public void Restart()
    {
        value = 0f;
        OnProgressChanged();
    }
    #endregion

    #region UI Strings
    [Header("UI String Ids")]

    public string briefingString;

    public string pluralString;

    #endregion

    #region Editor

    [Header("Translation Preview")]

    public string briefingStringPreview;
    public string progressRemainingStringPreview;
    public string pluralStringZeroPreview;
    public string pluralStringOnePreview;
    public string pluralStringTestPreview;

    public string GetBrifingAndProgressStringByDisplayType()
    {
        if (  progressDisplayType == ProgressDisplayType.ShowProgressRemaining  )
            return GetBrifingAndProgressRemainingString();

        // NOTE: right now ProgressDisplayType.None and ProgressDisplayType.ShowNothing have identical behaviour
        // and GetBriefingString is the fallback behaviour for both .None and .ShowNothing
        return GetBriefingString();
    }

    public string GetBriefingString()
    {
        string pluralVal = LocalisationManager.GetPluralString ( ObjectiveCriteria.GetObjectiveTarget(),pluralString,true,pluralFormat," "  );
        return LocalisationManager.InsertValueString( LocalisationManager.GetLocalisedString(briefingString), new string[]{pluralVal} );
    }

    /// <summary>
    /// Remaining progress is appended only once some progress exists and the objective is not
    /// complete; it is wrapped in nobr tags.
    /// </summary>
    public string GetBrifingAndProgressRemainingString()
    {
        if (ObjectiveCriteria.GetProgress() > 0 && !IsComplete)
            return GetBriefingString() + " <nobr>" + GetProgressRemainingString() + "</nobr>";

        return GetBriefingString();
    }

    /// <summary>
    /// The remaining amount is formatted with pluralFormat: 1500 with the default #,##0 gives
    /// 1,500.
    /// </summary>
    public string GetProgressRemainingString()
    {
        if (IsComplete)
        {
            return LocalisationManager.GetLocalisedString("ID_OBJECTIVE_PROGRESS_COMPLETE");
        }
        else
        {
            return LocalisationManager.InsertValueString
            (
                LocalisationManager.GetLocalisedString("ID_OBJECTIVE_PROGRESS_REMAINING"),
                new string[] { ObjectiveCriteria.GetProgressRemaining().ToString(pluralFormat) }
            );
        }   
    }


    /// <summary>
    /// This works in edit mode only. It clears initialised on each call so Initialise reruns, and
    /// the preview fields reflect the current name, criterion and plural settings.
    /// </summary>
    void OnDrawGizmos()
    {
        if ( !Application.isPlaying )
        {
            initialised = false;
            Initialise();
            briefingStringPreview = GetBriefingString();
            progressRemainingStringPreview = GetProgressRemainingString();
            if (pluralString != null)
            {
                pluralStringZeroPreview = LocalisationManager.GetPluralString(0, pluralString, true, pluralFormat, " ");
                pluralStringOnePreview = LocalisationManager.GetPluralString(1, pluralString, true, pluralFormat, " ");
                pluralStringTestPreview = LocalisationManager.GetPluralString(testPluralValue, pluralString, true, pluralFormat, " ");
            }
        }
    }

    #endregion

    #region mission triggering
    [Header("Hints")]
    public Scene[] hintLevels;
    public Scene[] noHintLevels;

    public bool armouryGoalHint = false;

    ObjectiveTrackerEvent requirements;

    /// <summary>
    /// All four checks must pass. Without an ObjectiveTrackerEvent, the world and weapon checks
    /// pass. An empty hintLevels allows every level, while any match in noHintLevels rejects the
    /// level.
    /// </summary>
    public bool IsObjectiveMission(LevelDefinition level)
    {
        // The component is cached after it is first found; if it is absent, the lookup repeats on
        // each call.
        if (requirements == null)
            requirements = GetComponent<ObjectiveTrackerEvent>();

        bool passesWorldsCheck = true;
        if (requirements != null && requirements.requiredWorldId != World.None)
        {
            passesWorldsCheck = requirements.requiredWorldId == level.world;
        }

        bool heroHasWeapon = true;
        if (requirements != null)
        {
            heroHasWeapon = requirements.HeroHasValidWeapon();
        }

        bool isHintlevel = hintLevels.Length == 0;
        for (int i = 0; i < hintLevels.Length; ++i)
        {
            if (level.sceneIndex == SceneHelper.Index(hintLevels[i]))
            {
                isHintlevel = true;
                break;
            }
        }
    
        bool isNoHintlevel = true;
        for (int i = 0; i < noHintLevels.Length; ++i)
        {
            if (level.sceneIndex == SceneHelper.Index(noHintLevels[i]))
            {
                isNoHintlevel = false;
                break;
            }
        }

        return heroHasWeapon && isNoHintlevel && isHintlevel && passesWorldsCheck;
    }

    public bool RequiresMode( GameMode mode )
    {
        if (requirements == null)
            requirements = GetComponent<ObjectiveTrackerEvent>();

        // Returns false when there is no ObjectiveTrackerEvent.
        return requirements != null && requirements.requiredGameMode == mode;
    }

    public bool IsArmouryObjective()
    {
        if( requirements == null )
            requirements = GetComponent<ObjectiveTrackerEvent>();

        // When a valid weapon is required, the objective counts as armoury only while the hero
        // lacks one; otherwise the inspector flag decides.
        if (requirements != null && requirements.RequiresValidWeapon())
            return !requirements.HeroHasValidWeapon();

        return armouryGoalHint;
    }

    #endregion

}
