/*
 * Lays out the current special offers' store placements around offerLocationCenter, rebuilding
 * them on each PopulateOffers call. It hides the panel when nothing can be shown.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpecialOffersPanel : MonoBehaviour {

    private List<ScrollingMenuElement> placements = new List<ScrollingMenuElement>();

    public Transform offerLocationCenter;

    public void ClearPlacements()
    {
        for (int i = 0; i < placements.Count; i++)
        {
            placements[i].gameObject.SetActive(false);
            // Detaching before Destroy matters because Unity destroys the object only at the end
            // of the frame, so it would otherwise still sit under the panel.
            placements[i].transform.SetParent(null);
            GameObject.Destroy(placements[i].gameObject);
        }

        placements.Clear();
    }

    public void PopulateOffers()
    {
        ClearPlacements();

        List<SpecialOffer> offers = SpecialOfferManager.GetCurrentOffers();

        if (offers.Count == 0)
        {
            gameObject.SetActive(false);
            return;
        }
        bool hasActiveOffer = false;
        gameObject.SetActive(true);

        for (int i = 0; i < offers.Count; i++)
        {
            ScrollingMenuElement placement = offers[i].GetStorePlacement();
            // Offers without a placement are skipped but still count toward offers.Count and the
            // index used for layout.
            if (placement == null)
                continue;
            hasActiveOffer = true;
            placements.Add(placement);
            placement.transform.SetParent(offerLocationCenter);
            placement.transform.localPosition = new Vector3(0, 0, 0);
            placement.CalculateDimensions();

            Vector3 dimensions = placement.GetDimensions();
            // Two offers sit half their own width either side of center; with width 4 they land at
            // -2 and +2. Three offers go to -width, 0 and +width, with the middle one left at
            // center. Any other count leaves all of them at center.
            if (offers.Count == 2)
            {
                if (i == 0)
                {
                    placement.transform.localPosition = new Vector3(-dimensions.x * 0.5f, 0, 0);
                }

                if (i == 1)
                {
                    placement.transform.localPosition = new Vector3(dimensions.x * 0.5f, 0, 0);
                }
            }

            if (offers.Count == 3)
            {
                if (i == 0)
                {
                    placement.transform.localPosition = new Vector3(-dimensions.x * 1, 0, 0);
                }

                if (i == 2)
                {
                    placement.transform.localPosition = new Vector3(dimensions.x * 1, 0, 0);
                }
            }
        }

        gameObject.SetActive(hasActiveOffer);
    }
}
