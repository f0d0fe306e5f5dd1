/// <summary>
/// Sound cue ids for animation states; None is 0, the default.
/// </summary>
public enum AnimationStateSound
{
	None,
	Roll,
	Hang,
	Climb,
	Revive,
	Death,
	DeathFall,
	DeathExplode,
	NewItem,
	Surprise
}
