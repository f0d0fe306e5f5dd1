/// <summary>
/// Start, Step and Complete take values 0, 1 and 2 in declared order.
/// </summary>
public enum TutorialLogType
{
	Start,
	Step,
	Complete
}
