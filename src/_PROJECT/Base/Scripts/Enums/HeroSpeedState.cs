/// <summary>
/// Hero movement states; Stopped is 0 and LadderStopped is 7.
/// </summary>
public enum HeroSpeedState
{
	Stopped,
	Walk,
	Run,
	Roll,
	Jump,
	Explode,
	LadderClimb,
	LadderStopped
}
