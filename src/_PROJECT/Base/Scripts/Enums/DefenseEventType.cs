/// <summary>
/// Single-member enum: RewardCaseShopItemBoxText, with value 0.
/// </summary>
public enum DefenseEventType
{
	RewardCaseShopItemBoxText
}
