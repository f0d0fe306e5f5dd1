public enum LeftTimeType
{
	Gems,
	Coins
}
