/*
 * Inspector data describing the coins, eagles and items a case gives as rewards.
 */
using UnityEngine;

public class RewardContainer : MonoBehaviour
{
	public MinMaxValue coins;

	public MinMaxValue eagles;

	public int maxUniqueItems;

	public int numRewardItems;

	public bool adBonusItem = true;

	public ItemRarity atLeastOneOfTeir;

	public int totalOfTeir = 1;

	public InventoryItem[] specificItems;

	/// <summary>
	/// Caps the guaranteed count at the blueprints available for that tier, e.g. 3 requested with 2
	/// available gives 2.
	/// </summary>
	public int TotalOfTeir => Mathf.Min(totalOfTeir, LoadoutManager.GetBlueprintsAvailable(atLeastOneOfTeir));
}
