/*
 * Shows two store badges with counts: one while daily blueprint items are unviewed, the other for
 * live special offers only once they have been viewed. The badges refresh on enable, on currency
 * or offer change events, and whenever polling sees the viewed flag change.
 */
using TMPro;
using UnityEngine;

public class StoreBadge : MonoBehaviour
{
	public void OnEnable()
	{
		this.UpdateBagde();
		VirtualCurrencyManager.onVirtualCurrencyChanged += this.UpdateBagde;
		SpecialOfferManager.onLiveOffersChanged += this.UpdateBagde;
	}

	public void OnDisable()
	{
		// Removing the handlers stops the static events from calling this badge while it is
		// disabled.
		VirtualCurrencyManager.onVirtualCurrencyChanged -= this.UpdateBagde;
		SpecialOfferManager.onLiveOffersChanged -= this.UpdateBagde;
	}

	public void UpdateBagde()
	{
		this.activation.SetActive(!DailyBlueprintItemsManager.HasViewed);
		this.lastViewed = DailyBlueprintItemsManager.HasViewed;
		int purcahsableItemCount = DailyBlueprintItemsManager.GetPurcahsableItemCount();
		this.counter.text = purcahsableItemCount.ToStringLookup("");
		int count = SpecialOfferManager.GetCurrentOffers().Count;
		this.specialActivation.SetActive(count > 0 && DailyBlueprintItemsManager.HasViewed);
		this.specialCounter.text = count.ToStringLookup("");
	}

	private void Update()
	{
		// The viewed flag is polled against the value cached at the last refresh, and any change
		// triggers a full refresh.
		if (this.lastViewed != DailyBlueprintItemsManager.HasViewed)
		{
			this.UpdateBagde();
		}
	}

	public TextMeshPro counter;

	public GameObject activation;

	public TextMeshPro specialCounter;

	public GameObject specialActivation;

	private bool lastViewed;
}
