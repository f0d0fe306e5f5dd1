/*
 * Binds one store button to the in-app purchase looked up by storeItemId and shows that purchase's
 * price, description, callout and icon. Start finds the purchase, places its shop icon under
 * iconParent, draws the display once, and then subscribes UpdateDisplay to the purchase's data
 * updates. OnDestroy removes that subscription. When the purchase carries a
 * VirtualCurrencyPurchase component, that component supplies the description and callout and
 * handles clicks; otherwise the purchase itself does.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using TMPro;
using UnityEngine;

public class IAPStoreItem : MonoBehaviour
{
    public ObscuredString storeItemId;

    public TextMeshPro description;
    public TextMeshPro price;

    public Transform iconParent;



    public GameObject callout;
    public TextMeshPro calloutText;

    public UIButton button;

    private InAppPurchase purchase;
    private VirtualCurrencyPurchase vcp;

    // Use this for initialization
    void Start()
    {
        // setup useful stuff now the data should have been loaded
        if (iconParent == null)
        {
            // Without an assigned iconParent, the icon is placed under this object's own
            // transform.
            iconParent = transform;
        }

        purchase = BillingManager.GetInAppPurchase(storeItemId);
        if (purchase != null)
        {
            vcp = purchase.GetComponent<VirtualCurrencyPurchase>();

            ShopItem item = purchase.GetComponent<ShopItem>();
            if (item != null)
            {
                // The icon is spawned at the parent's pose, then parented to it with its scale
                // reset to one and its layer matched to the parent's.
                GameObject icon = GameObject.Instantiate(item.iconPrefab, iconParent.position, iconParent.rotation);
                icon.transform.parent = iconParent;
                icon.transform.localScale = Vector3.one;

                icon.SetLayerRecursively(iconParent.gameObject.layer);
            }
        }
        else
        {
            // A missing purchase is only logged, and UpdateDisplay still runs with price and
            // description left unchanged.
            Debug.LogError("IAPStoreItem does not have a In App Purchase: " + storeItemId);
        }

        UpdateDisplay();

        if (purchase != null)
        {
            // The subscription is added after the first draw, so later price or data updates
            // redraw the item.
            purchase.onDataUpdated += UpdateDisplay;
        }
    }

    void OnDestroy()
    {
        if (purchase != null)
        {
            purchase.onDataUpdated -= UpdateDisplay;
        }
    }

    void UpdateDisplay()
    {

        if (purchase != null)
        {
            price.text = purchase.LocalizedPriceString;
        }

        if (vcp != null)
        {
            description.text = vcp.GetShortDescription();

            if (callout != null)
            {
                // The callout is shown only when there is callout text, but its text is written
                // either way.
                callout.SetActive(vcp.HasCalloutText());
                calloutText.text = vcp.GetLocalisedCalloutText();
            }
        }
        else
        {
            if (purchase != null)
            {
                description.text = purchase.GetDescription();
            }
        }


        if (button != null)
            button.InitialisePressedRenderers(true);
    }

    public void OnClick()
    {
        if (vcp != null)
        {
            vcp.InitiatePurchase();
        }
        else
        {
            if (purchase != null)
            {
                purchase.InitiatePurcahse();
            }
        }
    }
}
