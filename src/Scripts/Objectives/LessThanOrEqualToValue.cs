/*
 * Completes the owning objective once its value falls to or below target, checking when the
 * criterion is initialised and again after each progress change; percentage, progress and
 * remaining values are all read from the objective's value.
 */
using UnityEngine;


public class LessThanOrEqualToValue : MonoBehaviour, ObjectiveCriteria
{
    public float target = 1;

    Objective objective;

    public void Initialise( Objective owner )
    {
        objective = owner;

        objective.onProgressChanged += OnProgressChanged;

        OnProgressChanged(objective);
    }

    void OnProgressChanged( Objective obj )
    {
        if (objective.IsComplete)
            return;

        if (objective.value <= target)
            objective.Complete();
    }

    public float GetCompletionPercentage()
    {
        if (target == 0)
            return 1.0f;
        // A target of 0 always reports 1; otherwise, with target 5 and value 20 this gives 0.25,
        // and any value of 5 or less gives 1.
        return objective.value <= target ? 1.0f : target / objective.value;
    }

    public float GetProgress()
    {
        return objective.value;
    }

    public float GetProgressRemaining()
    {
        return Mathf.Max(0, objective.value - target);
    }

    public float GetObjectiveTarget()
    {
        return target;
    }

    public Objective GetObjective()
    {
        return objective;
    }

}
