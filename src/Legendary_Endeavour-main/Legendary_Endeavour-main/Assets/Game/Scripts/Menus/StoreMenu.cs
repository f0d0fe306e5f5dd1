/*
 * Builds the ordered list of store sections for a scrolling menu and scrolls it to a requested
 * section. Awake draws one random value per instance, and that value decides for the instance's
 * lifetime whether blueprints or cases come first. UpdateAllElements refreshes the offers panel
 * and the shared currentOffers list, which UpdateMenuElements reads to decide whether the special
 * offers section is shown. ShowStoreFocused opens the popup, rebuilds it and then jumps to a
 * section. Dismiss closes it and pairs StoreExit with the StoreEnter call made on opening.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Global store menus.
/// </summary>
public class StoreMenu : MonoBehaviour 
{
	public SpecialOffersPanel specialOffersPanel;
	public ScrollingMenuElement specialOffersElement;
	public ScrollingMenuElement blueprintsElement;
	public ScrollingMenuElement coinsElement;
	public ScrollingMenuElement energyElement;
	public ScrollingMenuElement casesElement;
	public ScrollingMenuElement restoreAccountButton;
	public ScrollingMenu scrollingMenu;
	public UIDragScroll scroller;

	List<ScrollingMenuElement> elements = new List<ScrollingMenuElement>();
	List<SpecialOffer> currentOffers = new List<SpecialOffer>();
	private float randomiseItemsOrder;

	private void Awake()
	{
		// Reseeds Unity's global random state from whole seconds since startup, so menus created
		// within the same second get the same section order.
		Random.InitState ((int)(Time.time));
		// A value above 0.5 puts blueprints before cases.
		randomiseItemsOrder = Random.value;
		// currentOffers is still empty here, so the special offers section stays hidden until
		// UpdateAllElements runs.
		UpdateMenuElements ();
	}

	private void OnEnable()
	{
		DailyBlueprintItemsManager.UpdateDailyStore (); // Check if daily items update has passed to force update for rare daily item.
		DailyBlueprintItemsManager.StoreView();
		UpdateAllElements ();

		LoadSaveManager.SaveToDisk();

		Objective.TriggerObjectiveEvent ("VisitStore", 1);
	}

	public static void ShowStore()
	{
		ShowStoreFocused(StoreSection.SpecialOffers);
	}

	public static void ShowStoreFocused(StoreSection focusSection)
	{
		StoreMenu storeMenu = UIPopupMananger.ShowPopup<UIMenu>("StoreMenu").GetComponent<StoreMenu>();
		// Rebuilding first makes sure the section Focus targets is already in the menu.
		storeMenu.UpdateAllElements ();
		storeMenu.Focus(focusSection, false);

		DynamicOfferManager.StoreEnter ();
	}

	public void UpdateAllElements()
	{
		specialOffersPanel.PopulateOffers ();

		// This list is shared with UpdateMenuElements, which hides the offers section when it is
		// empty.
		currentOffers = SpecialOfferManager.GetCurrentOffers ();

		UpdateMenuElements ();
	}

	public void UpdateMenuElements()
	{
		// The list is rebuilt from scratch on each call, so repeated updates never add duplicates.
		elements.Clear ();

		if (currentOffers.Count > 0)
		{
			elements.Add(specialOffersElement);
		}

		if (randomiseItemsOrder > 0.5f) {
			elements.Add (blueprintsElement);
			elements.Add (casesElement);
		} else {
			elements.Add (casesElement);
			elements.Add (blueprintsElement);
		}
		elements.Add(coinsElement);
		if (EnergyManager.EnergyMode == EnergyMode.StandardEnergy)
		{
			elements.Add (energyElement);
		}

		scrollingMenu.HideElements ();
		scrollingMenu.Initialise (elements);
	}

	public void Focus(StoreSection focusSection, bool blend = true)
	{
		// Blueprints is the fallback target. It is used for SpecialOffers with no active offer,
		// for Energy outside standard mode, and for GemsAd, which also moves down by an offset of
		// 3.
		ScrollingMenuElement element = blueprintsElement;
		float focusOffset = 0;
		switch (focusSection) 
		{
		case StoreSection.SpecialOffers:
			// Default to the first offer
			if (SpecialOfferManager.HasActiveOffer())
			{
				element = specialOffersElement;
			}
			break;
		case StoreSection.DailyBlueprints:
			element = blueprintsElement;
			break;
		case StoreSection.GemsAd:
			focusOffset = 3;
			break;
		case StoreSection.Coins:
			element = coinsElement;
			break;
		case StoreSection.Energy:
			if (EnergyManager.EnergyMode == EnergyMode.StandardEnergy)
			{
				element = energyElement;
			}
			break;
		case StoreSection.SuperCases:
			element = casesElement;
			break;
		}

		if (blend)
		{
			scrollingMenu.BlendToPosition(element, new Vector3(0, focusOffset, 0));
		} else
		{
			scrollingMenu.SetPositionToElement(element, new Vector3(0, focusOffset, 0));
		}
	}

	public void ShowDailyBlueprints(int index)
	{
		DailyBlueprintsPopup.ShowWeaponParts(index);
	}

	public void Dismiss()
	{
		UIPopupMananger.Dismiss<StoreMenu>(this, UIMenuManager.TransitionType.Forward);

		DynamicOfferManager.StoreExit();
	}
}
