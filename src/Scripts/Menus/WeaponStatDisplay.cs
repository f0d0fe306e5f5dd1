/*
 * Shows one weapon stat row. DisplayStat activates the row and fills its icon, localised heading,
 * current value and upgrade preview, and Hide deactivates it. WeaponItemPopup fills these rows in
 * order.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class WeaponStatDisplay : MonoBehaviour
{
    public TextMeshPro statName;
    public TextMeshPro value;
    public TextMeshPro upgradeValue;
    public Renderer iconRenderer;

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void DisplayStat(string displayValue, string displayUpgrade, string nameId, Material icon)
    {
        gameObject.SetActive(true);
        iconRenderer.material = icon;
        (statName).text = LocalisationManager.GetLocalisedString(nameId);
        (value).text = displayValue;
        (upgradeValue).text = displayUpgrade;
    }
}
