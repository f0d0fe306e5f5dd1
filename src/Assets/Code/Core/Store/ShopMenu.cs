/*
 * Scrolling store menu listing the ShopItems of chosen categories. Start shows displayCategories
 * unless DisplayItems already ran. Callers can poll WaitForDismiss, which stays true from each
 * enable until Dismiss pops the menu.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShopMenu : MonoBehaviour
{
    public ShopItem.ShopItemCategory[] displayCategories;
    public ScrollingMenu menu;
    public ShopMenuItem storeItemPrefab;

    private bool waitingForDismiss = true;
    private bool displayed = false;

    void Start()
    {
        if (!displayed)
        {
            DisplayItems(displayCategories);
        }
    }

    public void Dismiss()
    {
        GetComponent<UIMenu>().PopTransitionMenu();
        waitingForDismiss = false;
    }

    public bool WaitForDismiss()
    {
        return waitingForDismiss;
    }

    void OnEnable()
    {
        waitingForDismiss = true;
    }

    public void DisplayItemFromCategory(ShopItem.ShopItemCategory category)
    {
        DisplayItems(new ShopItem.ShopItemCategory[] { category });
    }

    public void DisplayItems(params ShopItem.ShopItemCategory[] categories)
    {
        displayed = true;
        List<ShopItem> shopItems = ShopItemManager.GetShopItemsByCategory(categories);

        List<ScrollingMenuElement> elements = new List<ScrollingMenuElement>();
        // Each item gets a pooled instance of its overridePrefab, or of storeItemPrefab when none
        // is set. The ScrollingMenuElement is present because ShopMenuItem requires it.
        for (int i = 0; i < shopItems.Count; i++)
        {
            ShopMenuItem prefabToUse = storeItemPrefab;
            if (shopItems[i].overridePrefab != null)
            {
                prefabToUse = shopItems[i].overridePrefab;
            }
            ShopMenuItem instance = (ShopMenuItem)ObjectPoolManager.InstantiatePooled<ShopMenuItem>(prefabToUse, Vector3.zero, Quaternion.identity);
            instance.Initialise(shopItems[i]);
            elements.Add(instance.GetComponent<ScrollingMenuElement>());
        }

        // Old elements are removed only after all new ones are built, and the scroll position then
        // returns to the start.
        menu.DeleteElements();
        menu.Initialise(elements);
        menu.dragScroll.ResetPosition();
    }
}
