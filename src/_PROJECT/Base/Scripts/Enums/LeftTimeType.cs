/// <summary>
/// Three values: Gems is 0, Coins 1, Energy 2.
/// </summary>
public enum LeftTimeType
{
	Gems,
	Coins,
	Energy
}
