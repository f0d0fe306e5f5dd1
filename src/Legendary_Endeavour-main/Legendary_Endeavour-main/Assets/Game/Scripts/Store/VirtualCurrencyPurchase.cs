/*
 * Sits beside an InAppPurchase component and turns a completed purchase into virtual currency.
 * Awake caches that component, registers itself as its description provider, hooks the purchase
 * and refund events and, if allowed, adds itself to VirtualCurrencyManager's offer lists.
 * InitiatePurchase plays a rewarded video for ad offers and otherwise starts billing. OnPurchase
 * credits the stored shortfall for ads, or the current dynamic quantity tagged Purchase for real
 * money and Conversion for anything else. Refunds sink the dynamic quantity.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// <para>Virtual currency offers are linked to an in-app-purchase but are consumed in order to acquire a virtual currency.</para>
/// </summary>
public class VirtualCurrencyPurchase : MonoBehaviour, IInAppPurchaseDescripter
{
	public StatID currencyId;
	public StatCounter statCounter;
	public ObscuredInt quantity;
	public bool includeInOfferPopup = true;
	public bool onlyDisplayInOfferPopupIfFirstItem = false;
	public bool includeShortPluralText = false;
	public string quantityFormat = "#,##0";
	public bool isAdReward = false;

	public string additionalText = "";

	public string calloutText = "";

	/// <summary>
	/// Filled in Awake from the same GameObject; without an InAppPurchase there, Awake fails when
	/// it adds the descripter.
	/// </summary>
	InAppPurchase inAppPurchase;
	public InAppPurchase InAppPurchase
	{
		get {return inAppPurchase;}
	}

	public bool dynamicallyScaleToShortfall;
	/// <summary>
	/// The amount that is shown and credited. Awake starts it at quantity, ChangeQuantity and
	/// ResetQuantity change it, and both refresh the purchase description.
	/// </summary>
	private int dynamicQuantity;
	public string GetCurrencyHeadingString()
	{
		return VirtualCurrencyManager.GetCurrencyIconValueHeading(currencyId, dynamicQuantity);
	}

	public string adPlacement = "";
	/// <summary>
	/// Lower values sort earlier in the manager's lists, so they are listed first and tried first
	/// when covering a shortfall.
	/// </summary>
	public int priority;
	public SoundEffectDefinition purchaseSound;

	public string GetCurrencyIconString(int value)
	{
		return VirtualCurrencyManager.GetCurrencyIconValue(currencyId, value, quantityFormat);
	}

	public string GetCurrencyIconStringLong(int value)
	{
		return VirtualCurrencyManager.GetCurrencyIconPlural(currencyId, value, true);
	}

	public string GetCurrencyString(int value, bool includeValue)
	{
		return VirtualCurrencyManager.GetCurrencyPlural(currencyId, value, includeValue, quantityFormat);
	}

	#region IInAppPurchaseDescripter Member

	public string GetShortDescription()
	{
		string text = GetCurrencyIconString (dynamicQuantity);
		if (!string.IsNullOrEmpty(additionalText))
		{
			// additionalText is a localisation key whose value slot receives the formatted amount.
			text = LocalisationManager.InsertValueString(LocalisationManager.GetLocalisedString(additionalText), text);
		}

		return text;
	}


	public string GetDescription()
	{
		string text = "";

		text = VirtualCurrencyManager.GetCurrencyIconShortPlural(currencyId, dynamicQuantity, true, quantityFormat);
				
		if (!string.IsNullOrEmpty(additionalText))
		{
			text = LocalisationManager.InsertValueString(LocalisationManager.GetLocalisedString(additionalText), text);
		}

		return text;
	}

	public bool HasCalloutText()
	{
		return !string.IsNullOrEmpty(calloutText);
	}

	public string GetLocalisedCalloutText()
	{
		if (!HasCalloutText())
		{
			return "";
		}
		
		return LocalisationManager.GetLocalisedString(calloutText);
	}

	public string GetDescriptionConnector()
	{
		return " ";
	}

	public int desctiptionOrder;
	public int GetDescriptionOrder()
	{
		return desctiptionOrder;
	}
	#endregion

	private void Awake()
	{
		dynamicQuantity = quantity;
		inAppPurchase = GetComponent<InAppPurchase>();
		inAppPurchase.AddDescripter(this);
		inAppPurchase.onPurchased += OnPurchase;
		inAppPurchase.onRefunded += OnRefunded;

		// When this is off, the offer never appears in the manager's lists, so it is never chosen
		// for a shortfall.
		if (includeInOfferPopup)
		{
			VirtualCurrencyManager.AddVirtualCurrencyPurchase(this);
		}
	}

	private void OnPurchase()
	{
		if (purchaseSound != null)
        {
			SoundEffectManager.Play(purchaseSound);
		}

		// An ad offer with a zero shortfall falls through to the branches below and credits
		// dynamicQuantity. A negative shortfall credits its magnitude.
		if (isAdReward && Mathf.Abs(shortfall) > 0)
		{
			VirtualCurrencyManager.SourceCurrency(
				currencyId,
				Mathf.Abs(shortfall),
				VirtualCurrencyManager.VirutalCurrencySourceType.RewardedVideo
				);
		}
        else if (inAppPurchase.currencyType == CurrencyType.RealMoney)
        {
			VirtualCurrencyManager.SourceCurrency(
				currencyId,
				dynamicQuantity,
				VirtualCurrencyManager.VirutalCurrencySourceType.Purchase
				);
		} else
		{
			VirtualCurrencyManager.SourceCurrency(
				currencyId,
				dynamicQuantity,
				VirtualCurrencyManager.VirutalCurrencySourceType.Conversion
				);
		}
	}

	private void OnRefunded()
	{
		VirtualCurrencyManager.SinkCurrency(currencyId, dynamicQuantity, "Refunded currency purchase.");
	}

	private void AdComplete()
	{
		// A rewarded video started without a callback completes without crediting anything.
		if (adCallback != null)
		{
			OnPurchase();
			adCallback(true, "");
		}
	}

	private void AdCanceled()
	{
		if (adCallback != null)
		{
			adCallback(false, "Ad view canceled");
		}
	}

	private void AdError()
	{
		if (adCallback != null)
		{
			adCallback(false, "There was an error viewing the ad.");
		}
	}

	/// <summary>
	/// Stored by InitiatePurchase for the ad callbacks; starting another ad purchase overwrites
	/// both.
	/// </summary>
	int shortfall;
	Action<bool, string> adCallback;

	/// <summary>
	/// Initiates the purchase.
	/// </summary>
	/// <param name="overridePlacement">If set, gives the ability to override the ad placement id</param>
	public void InitiatePurchase(Action<bool, string> callback = null, int shortfall = 0, string overridePlacement = "")
	{
		// If the pruchase is a rewarded video.
		if (isAdReward)
		{
            this.shortfall = shortfall;
            adCallback = callback;

            // The ad placement is the purchase id unless an override is given.
            string usedAdPlacement = inAppPurchase.id;
			if (!string.IsNullOrEmpty(overridePlacement))
			{
				usedAdPlacement = overridePlacement;
			}

			AdManager.ShowRewardedVideo(usedAdPlacement, AdComplete, AdCanceled, AdError);
		}
        else
        {
			// Crediting then arrives through onPurchased, which Awake wired to OnPurchase.
			BillingManager.InitiateInAppPurchase(inAppPurchase, callback);
		}
	}

	public string GetCurrencyNameId()
	{
		return VirtualCurrencyManager.GetCurrencyIconPluralId(currencyId);
	}
    public void ResetQuantity()
    {
		dynamicQuantity = quantity;
		inAppPurchase.UpdateDescription();
	}

	public void ChangeQuantity(int newQuantity)
	{
		dynamicQuantity = newQuantity;
		inAppPurchase.UpdateDescription();
	}
}
