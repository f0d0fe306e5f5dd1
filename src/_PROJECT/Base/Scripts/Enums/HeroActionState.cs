/// <summary>
/// Three hero action states; None is 0 and is the default.
/// </summary>
public enum HeroActionState
{
	None,
	Disabled,
	PreviousState
}
