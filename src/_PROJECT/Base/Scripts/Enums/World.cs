/// <summary>
/// None is 0 and the default; the worlds Ocean through Moon take values 1 to 5.
/// </summary>
public enum World
{
	None,
	Ocean,
	Jungle,
	Alpine,
	RocketBase,
	Moon
}
