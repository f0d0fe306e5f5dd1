/*
 * Restarts the objective on the same GameObject when the named restart event arrives, but only
 * while that objective is active and not yet complete; it listens to the shared static event
 * stream only during the active state.
 */
using UnityEngine;

public class ObjectiveRestartOnEvent : MonoBehaviour
{
    public string restartEvent;

    Objective objective;

    void Awake() 
    {
        objective = GetComponent<Objective>();
        objective.onStateChanged += OnStateChanged;

        // Runs the state check once so an objective that is already active starts listening.
        OnStateChanged(objective);
    }


    bool tracking = false;
    void OnStateChanged(Objective objective)
    {
        if ( !tracking && objective.state == Objective.ObjectiveState.Active)
        {
            tracking = true;
            Objective.onObjectEvent += OnObjectiveEvent;
        }
        else if (tracking && objective.state != Objective.ObjectiveState.Active)
        {
            tracking = false;
            Objective.onObjectEvent -= OnObjectiveEvent;
        }
    }

    void OnObjectiveEvent(string eventId, float value )
    {
        if (eventId != restartEvent )
            return;
            
        if( !objective.IsComplete )
            objective.Restart();
    }
}
