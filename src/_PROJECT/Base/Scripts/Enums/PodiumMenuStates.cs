/// <summary>
/// Two podium states: Victory is 0, Fail is 1.
/// </summary>
public enum PodiumMenuStates
{
	Victory,
	Fail
}
