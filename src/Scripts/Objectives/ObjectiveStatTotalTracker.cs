/*
 * Mirrors a stat counter's current value into the objective on the same GameObject while that
 * objective is active, so progress equals the stat's running total and not a count since
 * activation.
 */
using UnityEngine;

public class ObjectiveStatTotalTracker : MonoBehaviour
{
    public StatID statToTrack;

    StatCounter counter;
    Objective objective;

    void Awake() 
    {
        // The counter is looked up once here, so statToTrack must be set before Awake.
        counter = StatCounter.GetStatCounter(statToTrack);

        objective = GetComponent<Objective>();
        objective.onStateChanged += OnStateChanged;

        OnStateChanged(objective);
    }


    bool tracking = false;
    void OnStateChanged(Objective objective)
    {
        if (!tracking && objective.state == Objective.ObjectiveState.Active)
        {
            tracking = true;
            counter.onChanged += OnStatChanged;

            // Copies the counter's present value at once instead of waiting for its next change.
            OnStatChanged(counter, counter.FloatValue, counter.FloatValue);
        }
        else if (tracking && objective.state != Objective.ObjectiveState.Active)
        {
            tracking = false;
            counter.onChanged -= OnStatChanged;
        }
    }

    void OnStatChanged(StatCounter counter, float oldValue, float newValue)
    {
        if (objective.state == Objective.ObjectiveState.Active)
        {
            objective.value = newValue;
            objective.OnProgressChanged();
        }
    }
}
