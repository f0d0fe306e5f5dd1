/*
 * Holds the data for one crate payout: coins, gems, reward items and an ad-bonus flag.
 */
using System.Collections.Generic;

public class RewardsCrateRewards
{
	public bool showAdBonus;

	public int coins;

	public int gems;

	public List<RewardItem> rewardItems;
}
