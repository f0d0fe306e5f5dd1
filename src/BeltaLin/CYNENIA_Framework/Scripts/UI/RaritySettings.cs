/*
 * Maps an item rarity value to its graphic definition by array position.
 */
using UnityEngine;
using TMPro;

public class RaritySettings : MonoBehaviour
{
    public VertexGradient greyScale;

    public RarityGraphicDefinition[] graphicDefinitions;

    public RarityGraphicDefinition GetRaritySettings(ItemRarity rarity)
    {
        int index = (int) rarity;
        // Rarities beyond the array use the last definition. An empty array or a negative value
        // returns null.
        index = Mathf.Min(index, graphicDefinitions.Length - 1);

        if (index < 0)
            return null; // error, no rarity definition found
        return graphicDefinitions[index];
    }
}
