/// <summary>
/// Never is 0, so an unassigned value means Never; Custom, OnEnter and OnExit follow as 1 to 3.
/// </summary>
public enum TriggerWhen
{
	Never,
	Custom,
	OnEnter,
	OnExit
}
