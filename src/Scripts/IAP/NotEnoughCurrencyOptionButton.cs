/*
 * One offer tile in a currency popup. Initialise binds it to a VirtualCurrencyPurchase, can
 * rescale the quantity to the shortfall, fills the title, callout and price text, and swaps in the
 * icon and materials from the offer's ShopItem. It stores a callback that OnPressed hands the
 * offer back to. For non-ad offers, the price label stays current through a subscription to the
 * product's onDataUpdated, which moves with each re-initialise and is removed on destroy.
 */
using TMPro;
using UnityEngine;

public class NotEnoughCurrencyOptionButton : MonoBehaviour
{
    public bool customFont = true;


    public TextMeshPro title;
    public TextMeshPro buttonText;
    public Transform iconParent;

    public GameObject callout;
    public TextMeshPro calloutText;

    public Renderer itemBackgroundRenderer;

    public ScrollingMenuElement scrollingMenuElement;

    public UIButton button;

    private Transform icon;

    private VirtualCurrencyPurchase purchase;

    private System.Action<VirtualCurrencyPurchase> onPressed;

    public void Initialise(VirtualCurrencyPurchase vcp, System.Action<VirtualCurrencyPurchase> callback, int shortfall = 0)
    {
        onPressed = callback;

        // Tiles are pooled and re-initialised with other offers, so the old product's subscription
        // is dropped first; otherwise it would keep rewriting this label.
        if (purchase != null && purchase.InAppPurchase != null)
            purchase.InAppPurchase.onDataUpdated -= UpdateDisplay;

        purchase = vcp;

        // e.g. a shortfall of 37 sets the quantity to 37, while 0 or less restores the default
        // quantity.
        if (vcp.dynamicallyScaleToShortfall)
        {
            if (shortfall > 0)
            {
                vcp.ChangeQuantity(shortfall);
            }
            else
            {
                vcp.ResetQuantity();
            }
        }

        title.text = LocalisationManager.GetLocalisedString(vcp.GetShortDescription());

        if (callout != null)
        {
            callout.SetActive(vcp.HasCalloutText());

            if (vcp.HasCalloutText())
            {
                calloutText.text = vcp.GetLocalisedCalloutText();
            }
        }



        // Ad offers show the free text and never subscribe, so their InAppPurchase is not touched
        // here.
        if (vcp.isAdReward)
        {
            buttonText.text = LocalisationManager.GetLocalisedString("ID_ITEM_FREE");
        }
        else
        {
            purchase.InAppPurchase.onDataUpdated += UpdateDisplay;
            buttonText.text = purchase.InAppPurchase.LocalizedPriceString;
        }


        // Any icon from a previous offer is destroyed before the new one is created.
        if (icon != null)
        {
            Destroy(icon.gameObject);
            icon = null;
        }

        // When the ShopItem has no icon prefab, fonts and background keep whatever the previous
        // offer set.
        ShopItem source = vcp.GetComponent<ShopItem>();


        if (source.iconPrefab != null)
        {
            if (source.contentText != null && customFont)
            {
                title.fontSharedMaterial = source.contentText;
            }

            if (source.priceText != null && customFont)
            {
                buttonText.fontSharedMaterial = source.priceText;
            }

            icon = ObjectPoolManager.InstantiatePooledChild<Transform>(source.iconPrefab.transform, iconParent);

            // Puts the pooled icon on this tile's layer, so it is drawn under the same layer
            // settings as the tile.
            icon.gameObject.SetLayerRecursively(gameObject.layer);

            if (itemBackgroundRenderer != null)
            {
                itemBackgroundRenderer.sharedMaterial = source.backgroundMaterial;
            }
        }

        if (button != null)
        {
            button.InitialisePressedRenderers(true);
        }
    }


    private void UpdateDisplay()
    {
        buttonText.text = purchase.InAppPurchase.LocalizedPriceString;
    }

    public void OnPressed()
    {
        if (onPressed != null)
        {
            onPressed(purchase);
        }
    }

    void OnDestroy()
    {
        if (purchase != null && purchase.InAppPurchase != null)
            purchase.InAppPurchase.onDataUpdated -= UpdateDisplay;
    }
}
