/// <summary>
/// Hostage animation states; Spawn is 0 and DefaultState is last at 3.
/// </summary>
public enum HostageAnimationState
{
	Spawn,
	Idle,
	Rescued,
	DefaultState
}
