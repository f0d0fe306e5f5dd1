/// <summary>
/// Contract for tracking an Objective's numeric target and progress once Initialise has bound the
/// owning objective.
/// </summary>
public interface ObjectiveCriteria
{
    void Initialise(Objective owner);

    float GetObjectiveTarget();

    float GetProgress();

    float GetProgressRemaining();

    float GetCompletionPercentage();

    Objective GetObjective();
}
