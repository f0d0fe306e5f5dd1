/*
 * Shop list entry for a real-money product. Initialise takes the InAppPurchase on the shop item,
 * shows its localised description and price, and replaces any previous icon with a pooled copy of
 * the item's prefab. StartPurchase then begins the purchase unless a non-consumable is already
 * owned.
 */
using TMPro;
using UnityEngine;

public class RealMoneyShopItem : ShopMenuItem
{
	public TextMeshPro title;
	public TextMeshPro price;
	public Transform iconParent;
	private Transform icon;
	private InAppPurchase purchase;

	public override void Initialise(ShopItem shopItem) {
		purchase = shopItem.GetComponent<InAppPurchase>();

		// The assembled description is used as a localisation key here.
		title.text = LocalisationManager.GetLocalisedString(purchase.GetDescription());
		price.text = purchase.LocalizedPriceString;

		if (icon != null)
		{
			Destroy(icon.gameObject);
			icon = null;
		}

		if (shopItem.iconPrefab != null)
		{
			icon = ObjectPoolManager.InstantiatePooledChild<Transform>(shopItem.iconPrefab.transform, iconParent, false);
		}
	}

	public void StartPurchase()
	{
		if (purchase != null && !purchase.OwnedAndNonConsumable())
		{
			purchase.InitiatePurcahse();
		}
	}
}
