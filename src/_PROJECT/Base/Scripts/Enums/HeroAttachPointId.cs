/// <summary>
/// Eight hero attach points, from Root at 0 to RightHand at 7.
/// </summary>
public enum HeroAttachPointId
{
	Root,
	Hip,
	Spine,
	Chest,
	Neck,
	Head,
	LeftHand,
	RightHand
}
