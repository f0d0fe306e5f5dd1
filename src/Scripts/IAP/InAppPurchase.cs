/*
 * Represents one purchasable product as a component. On Awake it registers with BillingManager,
 * builds a title key from its id, and binds two stat counters, one for purchases and one for
 * verified purchases, keyed by id and by id plus ".verified". Its description is joined from a
 * list of descriptor objects sorted by order, and it is rebuilt when the language changes; each
 * rebuild raises onDataUpdated for listeners such as price labels. InitiatePurcahse sends
 * virtual-currency items through VirtualCurrencyManager and fulfils them via BillingManager, and
 * sends other items to BillingManager's real-money flow. The purchase and refund callbacks adjust
 * the counters, then fire the per-instance and static events.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;
using UnityEngine;

public class InAppPurchase : MonoBehaviour, IInAppPurchaseDescripter
{
	public enum ProductType
	{
		Consumable,
		Nonconsumable,
	}

	/// <summary>
	/// Consumable products can be bought again and again; for the other type, a positive purchase
	/// count blocks InitiatePurcahse and stops the counter from rising again.
	/// </summary>
	public ProductType productType;
	public string id = "";

	/// <summary>
	/// Read only for the editor price string, where it is shown as a currency amount in the current
	/// culture, e.g. 99 becomes 0.99.
	/// </summary>
	public ObscuredInt USDCents = 99;

	public CurrencyType currencyType;
	public StatID virtualCurrencyId;
	/// <summary>
	/// Charged only when currencyType is VirtualCurrency, and replaced by 0 when InitiatePurcahse
	/// is called with isPriceZero.
	/// </summary>
	public ObscuredInt virtualCurrencyPrice = 100;

	private List<IInAppPurchaseDescripter> descripters = new List<IInAppPurchaseDescripter>();
	private string description = "";
	private string titleId = "";

	/// <summary>
	/// Key of the verified stat counter, e.g. id "coin.pack" gives "coin.pack.verified".
	/// </summary>
	public string verifiedId => id + ".verified";

	public System.Action onPurchased;
	public System.Action onRefunded;
	public System.Action onDataUpdated;

	public static System.Action<InAppPurchase> onPurchase;
	public static System.Action<InAppPurchase> onRefund;

	/// <summary>
	/// Both counters stay null until Awake runs, so the ownership checks return false before then.
	/// </summary>
	private StatCounter purchasedCount;
	private StatCounter purchasedVerifiedCount;

	// Descriptor management
	public void ClearDescripters()
	{
		descripters.Clear();
		UpdateDescription();
	}

	public void AddDescripter(IInAppPurchaseDescripter descripter)
	{
		descripters.Add(descripter);
		// Sorting after each add keeps the list in GetDescriptionOrder order for
		// UpdateDescription. List.Sort is not stable, so descriptors with equal order may swap
		// places.
		descripters.Sort((one, two) => (one.GetDescriptionOrder()).CompareTo(two.GetDescriptionOrder()));
		UpdateDescription();
	}

	private void OnLanguageChanged(string code)
	{
		UpdateDescription();
	}

	/// <summary>
	/// Builds the text by placing each descriptor's connector before its own text, e.g. "A", then
	/// connector " + " and "B" gives "A + B", and then notifies listeners.
	/// </summary>
	public void UpdateDescription()
	{
		description = "";
		for(int i = 0; i < descripters.Count; i++)
		{
			// The connector is skipped while nothing has been written yet, so a leading descriptor
			// with empty text also drops the next descriptor's connector.
			if (description != "")
			{
				description += descripters[i].GetDescriptionConnector();
			}
			description += descripters[i].GetDescription();
		}
		OnDataUpdated();
	}

	/// <summary>
	/// The key is built in Awake, but it is resolved on each read, so the title follows the current
	/// language.
	/// </summary>
	public string Title => LocalisationManager.GetLocalisedString(titleId);

	// IInAppPurchaseDescripter
	public string GetDescription()
	{
		return description;
	}

	public string GetDescriptionConnector()
	{
		return "";
	}

	public int GetDescriptionOrder()
	{
		return 0;
	}

	/// <summary>
	/// For virtual currency, the amount is inserted into the currency icon string with thousands
	/// separators, e.g. 1500 becomes "1,500". For real money, the editor shows the USD-cents value;
	/// elsewhere price is still empty at the check below, so the ID_NO_PRICE text is returned.
	/// </summary>
	public string LocalizedPriceString {
		get
		{
			string price = "";

			if (currencyType == CurrencyType.VirtualCurrency)
			{
				string currencyIcon = LocalisationManager.GetLocalisedString(VirtualCurrencyManager.GetCurrencyIconValueId(virtualCurrencyId));
				price = LocalisationManager.InsertValueString(currencyIcon, new string[] { virtualCurrencyPrice.ToString("#,##0") });
			}
			else
			{
				if (Application.isEditor)
                        return (1.0f * USDCents * 0.01f).ToString("c2");

				if (price == null || price == "")
				{
					price = LocalisationManager.GetLocalisedString("ID_NO_PRICE");
				}
			}
			return price;
		}
	}

	public bool OwnedAndNonConsumable()
	{
		// A consumable never counts as owned here, however many times it was bought.
		return purchasedCount != null && purchasedCount.IntValue > 0 && productType != ProductType.Consumable;
	}

	public bool Owned()
	{
		return purchasedCount != null && purchasedCount.IntValue > 0;
	}

	public bool VerifiedOwnedAndNonConsumable()
	{
		return purchasedVerifiedCount != null && purchasedVerifiedCount.IntValue > 0 && productType != ProductType.Consumable;
	}

	public bool VerifiedOwned()
	{
		return purchasedVerifiedCount != null && purchasedVerifiedCount.IntValue > 0;
	}

	void Awake()
	{
		// e.g. id "coin.pack" becomes "ID_TITLE_COIN_PACK".
		titleId = ("ID_TITLE_" + id.Replace(".", "_")).ToUpper();

		// Registration happens only in play mode, while the counters and language subscription
		// below are set up in every case.
		if (Application.isPlaying)
			BillingManager.AddInAppPurchase(this);

		purchasedCount = StatCounter.GetStatCounter(id);
		purchasedVerifiedCount = StatCounter.GetStatCounter(verifiedId);

		LocalisationManager.onLanguageChanged += OnLanguageChanged;

		// Notifies listeners once at start-up, before any descriptor may have been added.
		OnDataUpdated();
	}

	public void OnPurhased()
	{
		// Consumables are always counted. An already owned non-consumable keeps its count, but
		// both events still fire.
		if (!OwnedAndNonConsumable())
		{
			purchasedCount.Increment();
		}

		if (onPurchased != null)
		{
			onPurchased();
		}

		if (onPurchase != null)
		{
			onPurchase(this);
		}
	}


	/// <summary>
	/// Only the verified counter moves here, under the same non-consumable rule as OnPurhased, and
	/// no events are raised.
	/// </summary>
	public void OnPurchaseVerified()
	{
		if (!VerifiedOwnedAndNonConsumable())
		{
			purchasedVerifiedCount.Increment();
		}
	}


	public void OnRefunded()
	{
		// The count is decremented only while it is above zero, so refunds never push it below
		// zero, and the events fire only when a decrement happened.
		if (Owned())
		{
			purchasedCount.Decrement();

			if (onRefunded != null)
			{
				onRefunded();
			}

			if (onRefund != null)
			{
				onRefund(this);
			}
		}
	}


	public void OnDataUpdated()
	{
		if (onDataUpdated != null)
		{
			onDataUpdated();
		}
	}

	/// <summary>
	/// For virtual currency, the purchase info text is built from this product's description, and a
	/// successful charge is fulfilled through BillingManager with the source "virtual_currency"; a
	/// failure only logs the error.
	/// </summary>
	public void InitiatePurcahse(bool isPriceZero = false)
	{
		if (!OwnedAndNonConsumable())
		{
			if (currencyType == CurrencyType.VirtualCurrency)
			{
				string itemToPurchaseInfo = LocalisationManager.InsertValueString(LocalisationManager.GetLocalisedString("[ID_PURCHASE_ITEM_INFO]"), new string[] { GetDescription() });

				// The zero-price path makes the same request with price 0 and the same item id and
				// fulfilment.
				if (isPriceZero)
				{
					VirtualCurrencyManager.TryPurchaseWithVirtualCurrency(virtualCurrencyId, 0, id, itemToPurchaseInfo, (success, error) =>
					{
						if (success)
						{
							BillingManager.ForfillPurchase(this, "virtual_currency");
						}
						else
						{
							Debug.Log(error);
						}
					});

					return;
				}

				VirtualCurrencyManager.TryPurchaseWithVirtualCurrency(virtualCurrencyId, virtualCurrencyPrice, id, itemToPurchaseInfo, (success, error) =>
				{
					if (success)
					{
						BillingManager.ForfillPurchase(this, "virtual_currency");
					}
					else
					{
						Debug.Log(error);
					}
				});


				return;
			}

			// Products not priced in virtual currency go to the real-money billing flow.
			BillingManager.InitiateInAppPurchase(this);
		}
		else
		{
			// An owned non-consumable only logs an error, and nothing is charged.
			Debug.LogError("InAppPurchase is already owned");
		}
	}
}
