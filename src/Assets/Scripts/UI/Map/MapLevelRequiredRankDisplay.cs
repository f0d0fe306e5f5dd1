/*
 * Shows a localised required-medal label for a level, turns it toward the map camera each frame
 * and fades it with camera distance. Nothing updates until Initialise supplies the map controller.
 */
using TMPro;
using UnityEngine;

public class MapLevelRequiredRankDisplay : MonoBehaviour
{
    public TextMeshPro text;
    LevelMapController mapController;
    public MinMaxValue fadeDistanceRange = new MinMaxValue(15f, 20f);

    public void Initialise(MapLevelSelector selector)
    {
        mapController = selector.mapController;
        text.text = LocalisationManager.GetLocalisedString("[ID_MEDAL_REQUIRED_UNLOCK]", new string[] { ToStringExtensions.ToStringLookup(selector.levelDefinition.requiredMedals, "") });
    }

    private void Update()
    {
        if (mapController == null)
        {
            return;
        }
        // face the userr
        transform.LookAt(transform.position + (transform.position - mapController.mapCamera.transform.position), mapController.mapCamera.transform.up);
        float distance = Vector3.Distance(transform.position, mapController.mapCamera.transform.position);
        // Alpha is one minus GetT of the camera distance.
        float lockedT = 1f - fadeDistanceRange.GetT(distance);
        
        Color rankColour = text.color;
        rankColour.a = lockedT;
        text.color = rankColour;
    }
}
