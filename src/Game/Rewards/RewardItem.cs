/*
 * Pairs an inventory item with how many of it a reward grants.
 */
using UnityEngine;

public struct RewardItem
{
	public int count;
	public InventoryItem item;

	public RewardItem(InventoryItem newItem, int rewardCount)
	{
		item = newItem;
		count = rewardCount;
	}
}
