/*
 * Keeps a static registry of shop items and answers category queries over it. Items join and leave
 * through AddShopItem and RemoveShopItem, and GetShopItemsByCategory gathers items matching any
 * requested category into one shared list, sorted by request order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ShopItemManager : MonoBehaviour
{
	/// <summary>
	/// No duplicate check, so an item added twice is stored twice.
	/// </summary>
	public static void AddShopItem(ShopItem newItem)
	{
		ShopItemManager.shopItems.Add(newItem);
	}

	public static void RemoveShopItem(ShopItem newItem)
	{
		if (ShopItemManager.shopItems.Contains(newItem))
		{
			ShopItemManager.shopItems.Remove(newItem);
		}
	}

	public static List<ShopItem> GetShopItemsByCategory(params ShopItem.ShopItemCategory[] categories)
	{
		ShopItemManager.scratchList.Clear();
		for (int i = 0; i < categories.Length; i++)
		{
			ShopItem.ShopItemCategory cat = categories[i];
			for (int j = 0; j < ShopItemManager.shopItems.Count; j++)
			{
				List<ShopItem.ShopItemCategory> categories2 = ShopItemManager.shopItems[j].categories;
				for (int k = 0; k < categories2.Count; k++)
				{
					if (categories2[k] == cat)
					{
						// An item matching several requested categories is listed once.
						if (!ShopItemManager.scratchList.Contains(ShopItemManager.shopItems[j]))
						{
							ShopItemManager.scratchList.Add(ShopItemManager.shopItems[j]);
						}
						break;
					}
				}
			}
		}
		// The first requested category held by only one item ranks that item first; if both hold
		// it, the lower index in their own categories wins, then lower priority.
		ShopItemManager.scratchList.Sort(delegate(ShopItem one, ShopItem two)
		{
			for (int k = 0; k < categories.Length; k++)
			{
				if (one.categories.Contains(categories[k]) && !two.categories.Contains(categories[k]))
				{
					return -1;
				}
				if (!one.categories.Contains(categories[k]) && two.categories.Contains(categories[k]))
				{
					return 1;
				}
				if (one.categories.Contains(categories[k]) && two.categories.Contains(categories[k]))
				{
					int oneIndex = one.categories.IndexOf(categories[k]);
					int twoIndex = two.categories.IndexOf(categories[k]);
					if (oneIndex == twoIndex)
					{
						return one.priority.CompareTo(two.priority);
					}
					return oneIndex.CompareTo(twoIndex);
				}
			}
			return 0;
		});
		return ShopItemManager.scratchList;
	}

	private static List<ShopItem> shopItems = new List<ShopItem>();

	/// <summary>
	/// Every query clears and returns this same list, so the next call overwrites earlier results.
	/// </summary>
	private static List<ShopItem> scratchList = new List<ShopItem>();
}
