/*
 * Base behaviour for items that change a PowerUp. On Awake it gives the InventoryItem on the same
 * GameObject its description callback. Subclasses override ModifyInternal to change the power-up
 * and GetLocalisedModifierDescriptionInternal to supply text, which is empty by default.
 */
using UnityEngine;

public class PowerUpModifier : MonoBehaviour
{
    private InventoryItem inventoryItem;

    private void Awake()
    {
        // An InventoryItem must be on the same GameObject, or the next line throws.
        inventoryItem = GetComponent<InventoryItem>();
        inventoryItem.getLocalisedItemDescription = GetLocalisedModifierDescription;
    }

    public void Modify(PowerUp powerUp)
    {
        ModifyInternal(powerUp);
    }

    protected virtual void ModifyInternal(PowerUp powerUp)
    {
    }

    private string GetLocalisedModifierDescription()
    {
        return GetCompoundDescription();
    }

    protected virtual string GetLocalisedModifierDescriptionInternal()
    {
        return "";
    }

    private string GetCompoundDescription()
    {
        return GetLocalisedModifierDescriptionInternal();
    }
}
