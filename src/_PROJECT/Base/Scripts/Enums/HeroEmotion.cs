/// <summary>
/// Five hero emotion values; Excitement is 0, the default.
/// </summary>
public enum HeroEmotion
{
	Excitement,
	Scream,
	Confused,
	Effort,
	Chickens
}
