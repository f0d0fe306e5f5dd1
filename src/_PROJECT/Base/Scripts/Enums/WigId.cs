/// <summary>
/// Four wig slots valued 0 to 3; Count equals 4, the number of slots.
/// </summary>
public enum WigId
{
	FullWig,
	HatWig,
	HelmetWig,
	HatWigAlt,
	Count
}
