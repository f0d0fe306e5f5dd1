/// <summary>
/// Callout kinds; Inactive is 0, the default for an unset field.
/// </summary>
public enum ActionCalloutText
{
	Inactive,
	Hide,
	Action,
	Reload,
	Rescue,
	Sneak,
	TimeBomb,
	RunNGun,
	TakeCover,
	Gunship,
	Destroy,
	ZeroG
}
