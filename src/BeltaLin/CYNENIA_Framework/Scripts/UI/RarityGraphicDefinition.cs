/*
 * Holds the icon material, text gradient and localisation IDs for one item rarity.
 */
using UnityEngine;
using TMPro;

public class RarityGraphicDefinition : MonoBehaviour
{
    public Material iconMaterial;
    public VertexGradient textGradient;
    public string stringID;
    public string pluralID;

    /// <summary>
    /// The solid text colour is the gradient's top-left corner.
    /// </summary>
    public Color textColor => textGradient.topLeft;

    public string GetLocalisedName()
    {
        return LocalisationManager.GetLocalisedString(stringID);
    }

    public string GetLocalisedPlural(int count, bool includeValue = true)
    {
        return LocalisationManager.GetPluralString(count, pluralID, includeValue);
    }
}
