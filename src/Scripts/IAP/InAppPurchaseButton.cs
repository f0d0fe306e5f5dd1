/*
 * Labels a button with the price of the product named by iapId, falling back to the ID_NO_PRICE
 * text when that product is missing or billing is not ready. On click it starts a real-money
 * purchase only when BillingManager allows one.
 */
using TMPro;
using UnityEngine;

public class InAppPurchaseButton : MonoBehaviour
{
	public string iapId;
	public TextMeshPro buttonText;
	private InAppPurchase iap;

	void OnEnable()
	{
		// The lookup runs on every enable, so the label is refreshed each time the button
		// reappears.
		iap = BillingManager.GetInAppPurchase(iapId);

		string itemPrice = "";

		if (iap != null && BillingManager.IsReady)
		{
			itemPrice = iap.LocalizedPriceString;
		}
		else
		{
			itemPrice = LocalisationManager.GetLocalisedString("ID_NO_PRICE");
		}
		buttonText.text = itemPrice;

	}

	public void OnClick()
	{
		if (iap != null && BillingManager.CanStartPurchase)
		{
			BillingManager.InitiateInAppPurchase(iap);
		}
	}
}
