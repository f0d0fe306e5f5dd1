/*
 * Shows a popup for buying the blueprints of one daily shop item with coins, either one at a time
 * or all that remain. ShowWeaponParts opens it only while the item still has blueprints left, and
 * Show then stores the index, loads the weapon item and fills the labels through UpdatePopup.
 * TryBuyOne and TryBuyAll start a coin purchase and pass BuyOne or BuyAll as its callback. On
 * success the callback records the purchase with DailyBlueprintItemsManager, adds the parts to the
 * item, refreshes the popup and signals the item change. UpdatePopup dismisses the popup itself
 * once no blueprints remain, so a successful buy-all closes it.
 */
using TMPro;
using UnityEngine;

public class DailyBlueprintsPopup : MonoBehaviour
{
    public InventoryItemCarouselElement weaponDisplay;
    public TextMeshPro weaponTitle;
    public TextMeshPro partsCounter;

    public TextMeshPro buyAllPrice;
    public TextMeshPro buyAllText;

    public TextMeshPro buyOnePrice;
    public TextMeshPro buyOneText;

    public InventoryItemBar partsBar;
    private WeaponItem currentItem;

    public StretchyBubbleBackground background;
    public GameObject dismissButton;
    private int dailyItemIndex;
    public bool Dismissed;

    /// <summary>
    /// Returns null and shows nothing when the item at dailyItemIndex has no blueprints remaining,
    /// so callers must check the result.
    /// </summary>
    public static DailyBlueprintsPopup ShowWeaponParts(int dailyItemIndex)
    {
        if (DailyBlueprintItemsManager.GetDailyBlueprintsItemBlueprintsRemaining(dailyItemIndex) > 0)
        {
            DailyBlueprintsPopup popup = UIPopupMananger.ShowPopup<DailyBlueprintsPopup>("DailyBlueprintsPopup", UIMenuManager.StackOptions.Push);
            popup.Show(dailyItemIndex);

            return popup;
        }
        return null;
    }

    public void Show(int dailyItemIndex)
    {
        this.dailyItemIndex = dailyItemIndex;
        Dismissed = false;

        // currentItem has to be set before UpdatePopup runs, because UpdatePopup reads its name,
        // level and parts.
        currentItem = DailyBlueprintItemsManager.GetDailyBlueprintItem(dailyItemIndex);

        weaponDisplay.Initialise(currentItem);

        UpdatePopup();

        // Regenerates the title mesh now, so that the background fitted next measures the new
        // title and not the previous text.
        weaponTitle.ForceMeshUpdate();

        // The bubble is fitted to its content first, and only then is the popup centred using that
        // fitted size.
        background.MakeBubbleFitContent();
        GenericPopup.CenterPopup(gameObject, background, dismissButton);
    }

    public void Dismiss()
    {
        // Dismissed lets other code poll whether the popup has closed, whether through the button
        // or because UpdatePopup found nothing left.
        Dismissed = true;
        UIPopupMananger.Dismiss<DailyBlueprintsPopup>(this, UIMenuManager.TransitionType.Forward);
    }

    private void UpdatePopup()
    {
        int blueprintsRemaining = DailyBlueprintItemsManager.GetDailyBlueprintsItemBlueprintsRemaining(dailyItemIndex);
        // Once nothing remains, for example after BuyAll takes every blueprint, the popup closes
        // and the labels are left untouched.
        if (blueprintsRemaining <= 0)
        {
            Dismiss();
            return;
        }

        weaponTitle.text = currentItem.GetLocalisedName();
        bool canBuild = currentItem.IsMaxLevel;
        bool canUpgrade = currentItem.CanUpgrade;

        // At max level the bar is forced to a full 1 of 1 with the max-upgrade text instead of
        // showing real part counts.
        if (canBuild)
        {
            partsBar.SetBar(1, 1, false, "ID_ITEM_BAR_MAX_UPGRADE");
        }
        else
        {
            // Otherwise the bar shows parts owned at this level against parts needed, for example
            // 3 of 10, and is styled by whether the upgrade is affordable.
            partsBar.SetBar(currentItem.ItemPartsForCurrentLevel, currentItem.GetUpgradePartsRequired(), currentItem.CanAffordUpgrade(), "ID_ITEM_BAR_BLUEPRINTS_SHORT");
        }

        partsCounter.text = LocalisationManager.GetLocalisedString("ID_DAILY_BLUEPRINTS_COUNTER", blueprintsRemaining.ToStringLookup());

        // Buy All
        buyAllPrice.text = VirtualCurrencyManager.GetCurrencyIconValue(StatID.CurrencyCoins, DailyBlueprintItemsManager.GetDailyBlueprintItemTotalPrice(dailyItemIndex));
        buyOnePrice.text = VirtualCurrencyManager.GetCurrencyIconValue(StatID.CurrencyCoins, DailyBlueprintItemsManager.GetDailyBlueprintItemPrice(dailyItemIndex));
        // The buy-all label is pluralised on the remaining count, for example 4, while the buy-one
        // label always uses the singular form for 1.
        buyAllText.text = LocalisationManager.GetLocalisedString("ID_DAILY_BLUEPRINTS_BUY", LocalisationManager.GetPluralString(blueprintsRemaining, "PLURAL_BLUEPRINTS", true, "", " "));
        buyOneText.text = LocalisationManager.GetLocalisedString("ID_DAILY_BLUEPRINTS_BUY", LocalisationManager.GetPluralString(1, "PLURAL_BLUEPRINTS", true, "", " "));




    }

    public void TryBuyOne()
    {
        string itemDescription = LocalisationManager.GetLocalisedString("ID_PURCHASE_ITEM_BLUEPRINTS_INFO", "1", currentItem.GetLocalisedName(), LocalisationManager.GetPluralString(1, "PLURAL_BLUEPRINTS", false, "", " "));
        // Nothing changes until BuyOne is called back with success; the purchase is tagged with
        // the item id and charged the single-blueprint price.
        VirtualCurrencyManager.TryPurchaseWithVirtualCurrency(StatID.CurrencyCoins, DailyBlueprintItemsManager.GetDailyBlueprintItemPrice(dailyItemIndex), "DAILY_BLUEPRINTS_" + currentItem.ItemId, itemDescription, BuyOne);
    }
    void BuyOne(bool success, string error)
    {
        // On failure the error is ignored and the popup stays as it was.
        if (success)
        {
            // The purchase is recorded first so that UpdatePopup reads the reduced remaining count
            // and closes the popup if this was the last blueprint.
            DailyBlueprintItemsManager.Purchase(dailyItemIndex);
            currentItem.ItemPartsCounter.Increment();
            UpdatePopup();
            currentItem.OnChanged();
        }
    }

    public void TryBuyAll()
    {
        // The count shown in the confirmation text is read when the request is made, and the full
        // remaining price is charged.
        int partsToPurchased = DailyBlueprintItemsManager.GetDailyBlueprintsItemBlueprintsRemaining(dailyItemIndex);

        string itemDescription = LocalisationManager.GetLocalisedString("ID_PURCHASE_ITEM_BLUEPRINTS_INFO", partsToPurchased.ToStringLookup(), currentItem.GetLocalisedName(), LocalisationManager.GetPluralString(partsToPurchased, "PLURAL_PARTS", false, "", " "));
        VirtualCurrencyManager.TryPurchaseWithVirtualCurrency(StatID.CurrencyCoins, DailyBlueprintItemsManager.GetDailyBlueprintItemTotalPrice(dailyItemIndex), "DAILY_PARTS_" + currentItem.ItemId, itemDescription, BuyAll);
    }
    void BuyAll(bool success, string error)
    {
        if (success)
        {
            // The parts added are the count that PurchaseAll returns, not the count shown when the
            // request was made.
            int partsToPurchased = DailyBlueprintItemsManager.PurchaseAll(dailyItemIndex);
            currentItem.ItemPartsCounter.Add(partsToPurchased);

            UpdatePopup();
            currentItem.OnChanged();
        }
    }

}
