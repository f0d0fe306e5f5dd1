/*
 * Restarts the objective on the same GameObject at each level start while it is active and
 * incomplete, subscribing to the level-start event on entering the active state and unsubscribing
 * on leaving it.
 */
using UnityEngine;

public class ObjectiveRestartOnLevelStart : MonoBehaviour
{
    Objective objective;

    void Awake() 
    {
        objective = GetComponent<Objective>();
        objective.onStateChanged += OnStateChanged;

        OnStateChanged(objective);
    }


    /// <summary>
    /// Guards against a double subscription when several state changes report Active in a row.
    /// </summary>
    bool tracking = false;
    void OnStateChanged(Objective objective)
    {
        if ( !tracking && objective.state == Objective.ObjectiveState.Active)
        {
            tracking = true;

            LevelController.onLevelStart += RestartObjective;
        }
        else if (tracking && objective.state != Objective.ObjectiveState.Active)
        {
            tracking = false;
      
            LevelController.onLevelStart -= RestartObjective;        
        }
    }

    void RestartObjective()
    {
        if (!objective.IsComplete)
            objective.Restart();
    }
}
