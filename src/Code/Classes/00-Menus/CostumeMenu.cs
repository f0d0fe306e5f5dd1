/*
 * onTrial holds the one unowned item being previewed, or null. TryOn is the single path that
 * applies a choice: owned items are equipped and saved, unowned ones go into onTrial, and then
 * every HeroCostume and label is refreshed. Leaving the menu calls TryOn(null) through the UIMenu
 * hook, which drops any preview.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

// The "CostumeMenu" UIMenu: the podium turns to the costume camera and the helmets and kevlars are tried on in turn.
// Owned ones are worn; others are shown on the hero with their price until bought (InventoryItem.TryPurcahseItem).
public class CostumeMenu : MonoBehaviour
{
	public TextMeshPro helmetName;
	public TextMeshPro kevlarName;
	public GameObject buyButton;
	public TextMeshPro buyPrice;

	InventoryItem onTrial;

	void Awake()
	{
		// Needs a UIMenu on the same GameObject.
		GetComponent<UIMenu>().onTransitionOff += transition => TryOn(null);
	}

	public void DisplayCostumeMenu()
	{
		PodiumMenuBackground.TransitionsToCostumeState();
		TryOn(null);
	}

	public void NextHelmet()
	{
		TryOn(Next(LoadoutManager.helmetItems, LoadoutManager.EquippedHelmet));
	}

	public void NextKevlar()
	{
		TryOn(Next(LoadoutManager.kevlarItems, LoadoutManager.EquippedKevlar));
	}

	public void BuyItemOnTrial()
	{
		InventoryItem item = onTrial;
		// The local copy means the callback tries on the item that was bought, even if onTrial has
		// changed by then. Once bought the item is owned, so TryOn equips it.
		item.TryPurcahseItem((success, error) =>
		{
			if (success)
			{
				TryOn(item);
			}
		});
	}

	/// <summary>
	/// Starts from the trial item if it is of type T, otherwise from the equipped one, and wraps
	/// around the end of the list. With three helmets and index 2 equipped, the next is index 0. An
	/// item not in the list gives IndexOf -1, which also leads to index 0.
	/// </summary>
	T Next<T>(List<T> items, T equipped) where T : InventoryItem
	{
		int start = items.IndexOf(onTrial as T ?? equipped);
		return items[(start + 1) % items.Count];
	}

	void TryOn(InventoryItem item)
	{
		// Owned items are never kept on trial, so the buy button only appears for items that can
		// still be bought.
		onTrial = item != null && !item.IsOwned() ? item : null;
		if (item != null && item.IsOwned())
		{
			item.Equip();
			LoadSaveManager.MarkDirty();
		}
		foreach (HeroCostume costume in FindObjectsOfType<HeroCostume>())
		{
			// Each costume is reset to the saved loadout before the trial item is laid over it, so
			// switching from a helmet trial to a kevlar one drops the helmet preview.
			costume.UpdateCostumeFromLoadout();
			if (onTrial is HelmetItem)
			{
				costume.PreviewHelmetItem((HelmetItem)onTrial);
			}
			else if (onTrial is KevlarItem)
			{
				costume.PreviewKevlarItem((KevlarItem)onTrial);
			}
		}
		if (helmetName != null)
		{
			helmetName.text = (onTrial as HelmetItem ?? LoadoutManager.EquippedHelmet).GetLocalisedName();
		}
		if (kevlarName != null)
		{
			kevlarName.text = (onTrial as KevlarItem ?? LoadoutManager.EquippedKevlar).GetLocalisedName();
		}
		if (buyButton != null)
		{
			buyButton.SetActive(onTrial != null);
			// buyPrice is only updated when buyButton is assigned.
			buyPrice.text = onTrial != null ? onTrial.GetLocalisedPurchasePriceString() : "";
		}
	}
}
