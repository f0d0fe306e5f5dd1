/*
 * Manages a fixed pool of child Objective components, keeps up to three of them active at once and
 * saves their progress through the save system. Awake collects and numbers the objectives, sorts
 * them and builds a parallel list of names that GetObjective searches, then hooks the load and
 * save events. Start or those events then choose or restore the active ids. All state is static
 * and shared: the objective list, the name list and one ObjectivesSaveData record whose activeIds
 * decide which objectives are activated and subscribed. Rerolling pushes skipped objectives later
 * in the sort, so replacements come from further down the list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MissionObjectivesManager : MonoBehaviour
{
    /// <summary>
    /// Caps the active set and sizes the per-slot save arrays; with 3, a load holding five active
    /// ids is trimmed to the first three.
    /// </summary>
    private static int maxActiveObjectives = 3;
    /// <summary>
    /// SyncObjectiveMap keeps this in the same order as objectives, so index i of one names index i
    /// of the other.
    /// </summary>
    private static List<string> objectiveIds = new List<string>();
    private static List<Objective> objectives = new List<Objective>();
    private static int rerollAdditionSortOrder = 20;

    /// <summary>
    /// Raised with the goal after it completes, once its notification is queued.
    /// </summary>
    public static Action<Objective> onGoalComplete;
    public static Action onGoalChanged;

    /// <summary>
    /// Completes only the first incomplete goal in active-slot order, then stops.
    /// </summary>
    public static void ForceCompleteObjective()
    {
        List<Objective> goals = GetCurrentObjectives();

        for (int i = 0; i < goals.Count; i++)
        {
            if (goals[i] != null && !goals[i].IsComplete)
            {
                goals[i].Complete();
                return;
            }
        }
    }

    /// <summary>
    /// Returns the live shared list, not a copy.
    /// </summary>
    public static List<Objective> Objectives
    {
        get
        {
            return objectives;
        }
    }

    /// <summary>
    /// Active ids that no longer resolve to an objective are dropped, so the result can be shorter
    /// than activeIds.
    /// </summary>
    public static List<Objective> GetCurrentObjectives()
    {
        List<Objective> retval = new List<Objective>();

        for (int i = 0; i < saveData.activeIds.Count; i++)
        {
            Objective goal = GetObjective(saveData.activeIds[i]);

            if (goal != null)
            {
                retval.Add(goal);
            }
        }

        return retval;
    }

    /// <summary>
    /// Only resolvable goals count; with three active ids of which two are complete, the third
    /// makes this false, and with none resolvable it is also false.
    /// </summary>
    public static bool CurrentGoalsComplete()
    {
        int activeCount = 0;

        for (int i = 0; i < saveData.activeIds.Count; i++)
        {
            if (GetObjective(saveData.activeIds[i]) == null)
            {
                continue;
            }

            activeCount++;

            if (!GetObjective(saveData.activeIds[i]).IsComplete)
            {
                return false;
            }
        }

        return activeCount > 0;
    }

    /// <summary>
    /// Each occurrence of a name in rerolledIds pushes it later by rerollAdditionSortOrder, so a
    /// goal at base 4 that was rerolled twice sorts as 44.
    /// </summary>
    private static int SortObjectives(Objective left, Objective right)
    {
        string leftId = left.name;
        string rightId = right.name;

        int leftSortOrder = left.sortOrder;
        int rightSortOrder = right.sortOrder;

        for (int i = 0; i < saveData.rerolledIds.Count; i++)
        {
            if (saveData.rerolledIds[i] == leftId)
            {
                leftSortOrder += rerollAdditionSortOrder;
            }

            if (saveData.rerolledIds[i] == rightId)
            {
                rightSortOrder += rerollAdditionSortOrder;
            }
        }

        // On a tie of adjusted orders the base order decides: base 5 rerolled once (25) against
        // base 25 not rerolled puts base 5 first.
        if (leftSortOrder == rightSortOrder)
        {
            return (left.sortOrder.CompareTo(right.sortOrder));
        }

        return leftSortOrder.CompareTo(rightSortOrder);
    }

    private void Awake()
    {
        // Includes inactive children; each objective's sort order becomes its hierarchy index.
        objectives.AddRange(GetComponentsInChildren<Objective>(true));

        for (int i = 0; i < objectives.Count; i++)
        {
            // In the editor, objectives flagged testMe get large negative orders, so they sort
            // ahead of every other objective and are picked first.
            if (Application.isEditor && objectives[i].testMe)
            {
                objectives[i].sortOrder = -1000 + i;
            }
            else
            {
                objectives[i].sortOrder = i;
            }

            objectives[i].Initialise();
        }

        // Must run before any lookup, since GetObjective searches objectiveIds.
        SyncObjectiveMap();

        LoadSaveManager.onCustomMerge += OnMerge;
        LoadSaveManager.onPreSave += OnSave;
        LoadSaveManager.onPostLoad += OnLoad;
        LoadSaveManager.onNewGame += OnNewGame;
    }

    private void OnNewGame()
    {
        // A fresh record discards active, completed and rerolled ids before the objectives are
        // aborted and the first incomplete ones are picked.
        saveData = new ObjectivesSaveData();
        ResetObjectives(); //Objective state etc
        SelectNewObjectives();
    }

    [Serializable]
    public class ObjectivesSaveData //one object for serialisation
    {
        /// <summary>
        /// Indexed by active slot, in step with activeIds, not by objective.
        /// </summary>
        public float[] values = new float[maxActiveObjectives];
        public bool[] completeAndShown = new bool[maxActiveObjectives];
        public List<string> activeIds = new List<string>();
        public List<string> completedIds = new List<string>();
        public List<string> rerolledIds = new List<string>();
    }

    /// <summary>
    /// Replaced wholesale on a new game and on load; everything else reads the state through this
    /// static field.
    /// </summary>
    private static ObjectivesSaveData saveData = new ObjectivesSaveData();

    private static void SyncObjectiveMap()
    {
        // sort the objectives by sort order, so that we can assume objectiveIds[x] = objectives[x].name
        objectives.Sort(SortObjectives);

        objectiveIds.Clear();

        for (int i = 0; i < objectives.Count; i++)
        {
            objectiveIds.Add(objectives[i].name);
        }
    }

    private void Start()
    {
        // When a load has already happened, state is restored from it here; otherwise the first
        // incomplete objectives are chosen.
        if (LoadSaveManager.HasLoaded)
        {
            OnLoad();
        }
        else
        {
            SelectNewObjectives();
        }
    }

    /// <summary>
    /// When both saves carry objectives data, the one with strictly more completed ids wins by
    /// being copied into merge; on a tie, merge keeps its own data.
    /// </summary>
    private void OnMerge(LoadSaveManager.PrivateSaveData primary, LoadSaveManager.PrivateSaveData merge)
    {
        if (primary.globalData.keys.Contains("OBJECTIVES_DATA") && merge.globalData.keys.Contains("OBJECTIVES_DATA"))
        {
            ObjectivesSaveData primarySaveData = JsonUtility.FromJson<ObjectivesSaveData>(primary.globalData.GetValueForKey("OBJECTIVES_DATA"));
            ObjectivesSaveData mergeSaveData = JsonUtility.FromJson<ObjectivesSaveData>(merge.globalData.GetValueForKey("OBJECTIVES_DATA"));

            if (primarySaveData.completedIds.Count > mergeSaveData.completedIds.Count)
            {
                merge.globalData.SetValueForKey("OBJECTIVES_DATA", primary.globalData.GetValueForKey("OBJECTIVES_DATA"));
            }
        }
    }

    private void OnSave()
    {
        // Completion is recorded by id, so it survives after the goal leaves the active set.
        for (int i = 0; i < objectives.Count; i++)
        {
            if (objectives[i].IsComplete && !saveData.completedIds.Contains(objectiveIds[i]))
            {
                saveData.completedIds.Add(objectiveIds[i]);
            }
        }

        // Cleared first so that slots without a resolvable goal save as zero rather than a stale
        // value.
        for (int i = 0; i < saveData.values.Length; i++)
        {
            saveData.values[i] = 0f;
        }

        for (int i = 0; i < saveData.activeIds.Count; i++)
        {
            if (GetObjective(saveData.activeIds[i]) != null)
            {
                saveData.values[i] = GetObjective(saveData.activeIds[i]).value;
                saveData.completeAndShown[i] = GetObjective(saveData.activeIds[i]).CompleteAndShown;
            }
        }

        GlobalDataManager.Set("OBJECTIVES_DATA", saveData);
    }

    private void OnLoad()
    {
        // A save without objectives data is treated as a new game.
        if (!GlobalDataManager.ContainsKey("OBJECTIVES_DATA"))
        {
            OnNewGame();
            return;
        }

        // Aborts and unhooks every objective before the saved state is applied again.
        ResetObjectives(); //Objective state etc
        saveData = GlobalDataManager.Get("OBJECTIVES_DATA", new ObjectivesSaveData());

        if (saveData.activeIds.Count > maxActiveObjectives)
        {
            Debug.LogError("More than max allowed active goals!");
            saveData.activeIds.RemoveRange(maxActiveObjectives, saveData.activeIds.Count - maxActiveObjectives);
        }

        // Completed ids mark their goals as complete and already shown, so they are not announced
        // again and they count in ObjectivesCompletedCount.
        for (int i = 0; i < saveData.completedIds.Count; i++)
        {
            Objective goal = GetObjective(saveData.completedIds[i]);
            if (goal != null)
            {
                goal.state = Objective.ObjectiveState.Complete;
                goal.CompleteAndShown = true;
            }
        }

        if (saveData.activeIds.Count == 0)
        {
            SelectNewObjectives();
        }
        else
        {
            for (int i = 0; i < saveData.activeIds.Count; i++)
            {
                Objective goal = GetObjective(saveData.activeIds[i]);

                if (goal != null)
                {
                    // Progress is restored by slot position, matching how OnSave wrote it.
                    goal.value = saveData.values[i];
                    goal.CompleteAndShown = saveData.completeAndShown[i];
                }
                else
                {
                    Debug.LogError("Objective does not exist. Replacing objective");
                    // An id that no longer matches an objective is swapped for the next eligible
                    // one.
                    ReplaceActiveObjective(saveData.activeIds[i]);
                }
            }
        }

        // Subscribes to and activates the goals listed in activeIds, and deactivates the rest.
        ActivateCurrentObjectives();
    }

    private static void ResetObjectives()
    {
        for (int i = 0; i < objectives.Count; i++)
        {
            // Unsubscribed before Abort, so nothing from an aborted goal reaches the popup or
            // change handlers.
            objectives[i].onComplete -= ShowCompletionPopup;
            objectives[i].onProgressChanged -= OnGoalChanged;
            objectives[i].Abort();
        }
    }

    public static Objective GetObjective(string objectiveId)
    {
        if (!objectiveIds.Contains(objectiveId))
        {
            return null;
        }

        int index = objectiveIds.IndexOf(objectiveId);
        return objectives[index];
    }

    public static int ObjectivesCount
    {
        get
        {
            return Objectives.Count;
        }
    }

    /// <summary>
    /// Counts goals that are both complete and already shown, so a goal that is complete but not
    /// yet shown is left out.
    /// </summary>
    public static int ObjectivesCompletedCount
    {
        get
        {
            int count = 0;

            for (int i = 0; i < objectives.Count; i++)
            {
                if (objectives[i].IsComplete && objectives[i].CompleteAndShown)
                {
                    count++;
                }
            }

            return count;
        }
    }

    /// <summary>
    /// The old goal is unhooked and aborted. Its slot in activeIds is then overwritten with the
    /// first objective in sort order that is not complete, not recorded as completed and not
    /// already active.
    /// </summary>
    public static void ReplaceActiveObjective(string replaceId) //e.g. deactivate and replace a completed goal
    {
        Objective replaceGoal = GetObjective(replaceId);

        if (replaceGoal != null)
        {
            replaceGoal.onComplete -= ShowCompletionPopup;
            replaceGoal.onProgressChanged -= OnGoalChanged;
            replaceGoal.Abort();
        }

        int replaceIndex = saveData.activeIds.IndexOf(replaceId);

        // Find an inactive/uncomplete goal from the list
        string goalId = "";
        Objective goal = null;

        for (int i = 0; i < objectiveIds.Count; i++)
        {
            bool isValid = !objectives[i].IsComplete && !saveData.completedIds.Contains(objectiveIds[i]) && !saveData.activeIds.Contains(objectiveIds[i]);

            if (isValid)
            {
                goalId = objectiveIds[i];
                goal = objectives[i];
            }

            if (goal != null)
            {
                break;
            }
        }

        // If nothing qualifies, the slot gets the empty id and no goal is activated.
        saveData.activeIds[replaceIndex] = goalId;

        // Activate the new goal.
        if (goal != null && goal.state != Objective.ObjectiveState.Active)
        {
            goal.Activate();

            if (goal.IsActive)
            {
                goal.onComplete += ShowCompletionPopup;
                goal.onProgressChanged += OnGoalChanged;
            }
        }

        // Raised even when no replacement was found.
        onGoalChanged?.Invoke();
    }

    /// <summary>
    /// Re-sorts first so that reroll penalties apply, then takes the first incomplete objectives up
    /// to the cap; with objectives 0 and 1 complete, the slots get 2, 3 and 4.
    /// </summary>
    public static void SelectNewObjectives()
    {
        saveData.activeIds.Clear();
        SyncObjectiveMap();

        for (int i = 0; i < objectiveIds.Count; i++)
        {
            if (!objectives[i].IsComplete)
            {
                saveData.activeIds.Add(objectiveIds[i]);
            }

            if (saveData.activeIds.Count >= maxActiveObjectives)
            {
                break;
            }
        }

        ActivateCurrentObjectives();
    }

    private static void ActivateCurrentObjectives()
    {
        for (int i = 0; i < objectives.Count; i++)
        {
            if (saveData.activeIds.Contains(objectives[i].name))
            {
                // Subscribing only for goals that are not already active keeps handlers from being
                // added twice.
                if (!objectives[i].IsActive)
                {
                    objectives[i].onComplete += ShowCompletionPopup;
                    objectives[i].onProgressChanged += OnGoalChanged;
                    objectives[i].Activate();
                }
            }
            else
            {
                if (objectives[i].IsActive)
                {
                    objectives[i].Deactivate();
                    objectives[i].onComplete -= ShowCompletionPopup;
                    objectives[i].onProgressChanged -= OnGoalChanged;
                }
            }
        }

        if (onGoalChanged != null)
        {
            onGoalChanged();
        }
    }

    public static void OnGoalChanged(Objective completedGoal)
    {
        if (onGoalChanged != null)
        {
            onGoalChanged();
        }
    }

    /// <summary>
    /// Signals the change, queues the goal for the notification manager, then raises
    /// onGoalComplete.
    /// </summary>
    public static void ShowCompletionPopup(Objective completedGoal)
    {

        if (onGoalChanged != null)
        {
            onGoalChanged();
        }

        MMNotificationManager.AddPendingNotification(completedGoal);

        if (onGoalComplete != null)
        {
            onGoalComplete(completedGoal);
        }
    }
    
    public static int ObjectivesRemaining()
    {
        int count = 0;

        for (int i = 0; i < objectives.Count; i++)
        {
            if (!objectives[i].IsComplete)
            {
                count++;
            }
        }

        return count;
    }

    /// <summary>
    /// True when some objective is incomplete and the active goals are not all complete; with no
    /// resolvable active goals CurrentGoalsComplete is false, so this can still be true.
    /// </summary>
    public static bool HasObjectivesToReroll()
    {
        return ObjectivesRemaining() > 0 && !CurrentGoalsComplete();
    }

    public static void RerollIncompleteObjectives()
    {
        for (int i = 0; i < saveData.activeIds.Count; i++)
        {
            Objective goal = GetObjective(saveData.activeIds[i]);

            if (goal == null)
            {
                continue;
            }

            if (!goal.IsComplete)
            {
                // Each reroll appends the id again, so an objective that is skipped repeatedly
                // sinks further in the sort.
                saveData.rerolledIds.Add(saveData.activeIds[i]);
            }
        }

        // Keeps the latest thirty entries (the cap of three times ten), dropping the oldest first.
        while (saveData.rerolledIds.Count > maxActiveObjectives * 10)
        {
            saveData.rerolledIds.RemoveAt(0);
        }

        // Re-sorts so that the new penalties decide which objectives the replacements are drawn
        // from.
        SyncObjectiveMap();

        for (int i = 0; i < saveData.activeIds.Count; i++)
        {
            Objective goal = GetObjective(saveData.activeIds[i]);

            if (goal == null)
            {
                continue;
            }

            // Each incomplete slot is replaced in turn; a replacement skips ids that are already
            // active, so no two slots receive the same objective.
            if (!goal.IsComplete)
            {
                // Replace
                ReplaceActiveObjective(saveData.activeIds[i]);
            }
        }
    }
}
