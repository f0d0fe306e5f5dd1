/// <summary>
/// Armour piece ids numbered from 0; Count equals five, the number of pieces before it.
/// </summary>
public enum ArmourPieceId
{
	Naked,
	Pants,
	Kevlar,
	Helmet,
	RoboMayhem,
	Count
}
