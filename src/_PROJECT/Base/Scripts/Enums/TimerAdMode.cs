/// <summary>
/// Two timer ad modes: SpeedUpTime is 0 and the default, and SkipTime is 1.
/// </summary>
public enum TimerAdMode
{
	SpeedUpTime,
	SkipTime
}
