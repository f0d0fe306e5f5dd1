/// <summary>
/// Ten trigger points; OnStart is 0 and Custom is last at 9.
/// </summary>
public enum PlayWhen
{
	OnStart,
	OnEnable,
	OnVisible,
	OnCollision,
	OnInput,
	OnInputDown,
	OnInputUp,
	MenuTransitionOn,
	MenuTransitionOff,
	Custom
}
