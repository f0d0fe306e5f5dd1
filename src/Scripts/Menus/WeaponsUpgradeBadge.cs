/*
 * Shows the number of affordable weapon upgrades and refreshes it on currency and hint-objective
 * events, subscribing while enabled and unsubscribing when disabled. While the armoury objective
 * hint is active, the badge's activation object stays hidden.
 */
using TMPro;
using UnityEngine;

public class WeaponsUpgradeBadge : MonoBehaviour
{
    public TextMeshPro counter;
    public GameObject activation;

    public GameObject armouryObjectiveHint;

    public void OnEnable()
    {
        // Running the handler once on enable sets the hint and badge for the current objective
        // before any event fires.
        HintObjectiveChanged(MapObjectives.hintObjective);
        VirtualCurrencyManager.onVirtualCurrencyChanged += UpdateBagde;
        MapObjectives.onHintObjectiveChanged += HintObjectiveChanged;
    }

    public void OnDisable()
    {
        VirtualCurrencyManager.onVirtualCurrencyChanged -= UpdateBagde;
        MapObjectives.onHintObjectiveChanged -= HintObjectiveChanged;
    }

    void HintObjectiveChanged(Objective objective)
    {
        if (armouryObjectiveHint != null)
        {
            if (objective != null)
                armouryObjectiveHint.SetActive(objective.IsArmouryObjective());
            else
                armouryObjectiveHint.SetActive(false);
        }

        UpdateBagde();
    }

    void UpdateBagde()
    {
        // The counter text is set even when the badge is hidden; a count of 0 also hides it.
        activation.SetActive((armouryObjectiveHint == null || !armouryObjectiveHint.activeSelf) && LoadoutManager.GetAffordableWeaponUpgradesCount() > 0);
        int upgradeCount = LoadoutManager.GetAffordableWeaponUpgradesCount();
        counter.text = upgradeCount.ToStringLookup("");
    }
}
