/*
 * Drives the weapon detail popup. ShowWeapon opens it through the popup manager, and Show stores
 * the item, anchors the 3D weapon display and calls UpdatePopup, which rebuilds the tier, level,
 * button, parts bar, stat and attribute UI from the item. Upgrade and assemble requests go through
 * TryUpgradeWeapon's currency purchase, and only a successful purchase reaches UpgradeWeapon,
 * which starts one of two coroutines. While a coroutine runs, the upgrading flag makes Dismiss and
 * EquipWeapon do nothing. Assembling a blueprint ends by equipping the weapon and closing the
 * popup, while an upgrade ends by refreshing the popup in place.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class WeaponItemPopup : MonoBehaviour
{
    public Animator menuAnimator;
    public AnimationClip menuOff;

    public WeaponUpgradePopup weaponDisplay;
    public Transform centerAnchor;
    public Transform panelAnchor;
    public GameObject leftPanel;
    public GameObject rightPanel;

    public GameObject blueprintsHelp;

    public TextMeshPro weaponTitle;
    public TextMeshPro weaponTier;
    public Renderer teirIcon;
    public Material weaponTierBackground;

    public TextMeshPro weaponLevel;
    public TextMeshPro weaponLevelCount;
    public TextMeshPro weaponLevelTotal;

    public GameObject equip;
    public GameObject equipDisabled;

    public TextMeshPro upgradePrice;

    public TextMeshPro upgradeButtonText;
    public TextMeshPro upgradeButtonText2;
    public GameObject buyUpgrade;

    public TextMeshPro lockedPrice;
    public GameObject lockedUpgrade;

    public InventoryItemBar partsBar;

    [Header("Stats")]
    private WeaponStatDisplay[] displayStats;
    private WeaponAttributeDisplay[] displayAttributes;
    public TextMeshPro xpMultiplier;
    public TextMeshPro xpMultiplier2;
    public TextMeshPro xpMultiplierUpgrade;
    public Material damageStatIcon;
    public Material bulletsPerSecondIcon;
    public Material capacityIcon;
    public Material bulletSpeedIcon;
    public Material chargeTimeIcon;

    public SoundEffectDefinition upgrade_VFX_sequence;
    public SoundEffectDefinition weapon_assemble;

    /// <summary>
    /// Opens the popup by name and then calls Show, so currentItem is set before UpdatePopup or the
    /// editor keys in Update read it.
    /// </summary>
    public static WeaponItemPopup ShowWeapon(WeaponItem displayWeapon, UIMenuManager.StackOptions stackOption = UIMenuManager.StackOptions.Push)
    {
        WeaponItemPopup popup = UIPopupMananger.ShowPopup<WeaponItemPopup>("WeaponItemPopup", stackOption);
        popup.Show(displayWeapon);
        return popup;
    }

    private WeaponItem currentItem;
    /// <summary>
    /// Set false by Show and true by Dismiss, so other code can tell whether the popup was closed.
    /// </summary>
    public bool Dismissed;
    /// <summary>
    /// True only while one of the animation coroutines runs, and it blocks Dismiss and EquipWeapon
    /// during that time.
    /// </summary>
    private bool upgrading;

    /// <summary>
    /// Indexed by the item's tier cast to int, so it needs one entry per tier, in enum order.
    /// </summary>
    public RarityGraphicDefinition[] tierDefinition;

    private void Awake()
    {
        // Collected once here; the parameterless overload skips inactive children, so slots must
        // be active at Awake to be found, even though Hide deactivates them later.
        displayStats = GetComponentsInChildren<WeaponStatDisplay>();
        displayAttributes = GetComponentsInChildren<WeaponAttributeDisplay>();
    }

    public void Show(WeaponItem displayWeapon)
    {
        Dismissed = false;
        currentItem = displayWeapon;

        weaponDisplay.SetAnchor(panelAnchor, 0);
        if (currentItem.IsBlueprint())
        {
            // Freezes the display's animator so the unlock clip holds still until
            // UnlockWeaponAnimation sets the speed back to 1 and plays it.
            weaponDisplay.Animator.speed = 0;
            weaponDisplay.Show(currentItem, weaponDisplay.unlock, false, 0);
        }
        else
        {
            weaponDisplay.Animator.speed = 1; //Reset the animation play speed for going back to non blueprints
            weaponDisplay.Show(currentItem, weaponDisplay.upgrade, false, 0.95f);
        }

        UpdatePopup();
    }

    public void Dismiss()
    {
        if (upgrading)
            return;

        Dismissed = true;
        UIPopupMananger.Dismiss(this, UIMenuManager.TransitionType.Back);
    }

    public void EquipWeapon()
    {
        if (upgrading)
            return;

        currentItem.Equip(true, true);
        Dismiss();
    }

    public void UpgradeWeaponHelpTip()
    {
        string blueprintHelpText = LocalisationManager.GetLocalisedString("ID_WEAPON_UPGRADE_HELP", new string[] { LocalisationManager.GetPluralString(currentItem.GetUpgradePartsRequired(), "PLURAL_BLUEPRINTS", true, "", " ") });
        (blueprintsHelp.GetComponentInChildren<TextMeshPro>()).text = blueprintHelpText;
        // Spawned at the parts bar's position and rotation so the tip appears over the bar it
        // explains.
        Instantiate(blueprintsHelp, partsBar.barAnimator.transform.position, partsBar.barAnimator.transform.rotation);
    }

    public void TryUpgradeWeapon()
    {
        string blueprintPurchasePrompt;

        // The two branches differ only in the prompt key; in both, UpgradeWeapon runs only when
        // the purchase callback reports success.
        if (currentItem.IsBlueprint())
        {
            blueprintPurchasePrompt = LocalisationManager.GetLocalisedString("[ID_ASSEMBLE_ITEM_INFO]", new string[] { currentItem.GetLocalisedName() });
            VirtualCurrencyManager.TryPurchaseWithVirtualCurrency(currentItem.GetUpgradeCurrency(), currentItem.GetUpgradeCost(), currentItem.ItemId, blueprintPurchasePrompt,
                delegate (bool success, string arg2)
                {
                    if (success)
                        UpgradeWeapon();
                }, false, "", true, false);
        }
        else
        {
            blueprintPurchasePrompt = LocalisationManager.GetLocalisedString("[ID_UPGRADE_ITEM_INFO]", new string[] { currentItem.GetLocalisedName() });
            VirtualCurrencyManager.TryPurchaseWithVirtualCurrency(currentItem.GetUpgradeCurrency(), currentItem.GetUpgradeCost(), currentItem.ItemId, blueprintPurchasePrompt,
                delegate (bool success, string arg2)
                {
                    if (success)
                        UpgradeWeapon();
                }, false, "", true, false);
        }
    }

    private void UpgradeWeapon()
    {
        // Ownership is read before Upgrade, so a blueprint that becomes owned through this call
        // still takes the assemble path.
        bool wasNotUnlocked = false;

        if (!currentItem.IsOwned())
            wasNotUnlocked = true;

        currentItem.Upgrade();
        if (wasNotUnlocked)
        {
            SoundEffectManager.Play(weapon_assemble, gameObject, 0f, 0f);
            StartCoroutine(UnlockWeaponAnimation());
        }
        else
        {
            SoundEffectManager.Play(upgrade_VFX_sequence, gameObject, 0f, 0f);
            StartCoroutine(UpgradeWeaponAnimation());
        }
    }

    IEnumerator UnlockWeaponAnimation()
    {
        upgrading = true;

        // Plays the menu-off clip from its start on the default layer, and pushes an empty
        // transition menu that the end of the coroutine pops again.
        menuAnimator.Play(menuOff.name, -1, 0f);
        UIMenuManager.GetInstance().TransitionToMenu("", UIMenuManager.TransitionType.Forward, UIMenuManager.StackOptions.Push, UIMenuManager.TransitionOptions.TransitionBoth);

        // The clip length is also passed here, which is the same span that the loop below waits.
        weaponDisplay.SetAnchor(centerAnchor, menuOff.length);

        float waitForDelay = menuOff.length;

        // Counts down unscaled time, so every wait in this coroutine still ends when
        // Time.timeScale is zero.
        while (waitForDelay > 0)
        {
            waitForDelay -= Time.unscaledDeltaTime;
            yield return null;
        }

        leftPanel.gameObject.SetActive(false);
        rightPanel.gameObject.SetActive(false);

        // Undoes the zero speed set in Show for blueprints; without it the unlock clip would not
        // advance.
        weaponDisplay.Animator.speed = 1;
        weaponDisplay.Animator.Play(weaponDisplay.unlock.name, 0, 0f);

        waitForDelay = weaponDisplay.unlock.length;
        while (waitForDelay > 0)
        {
            waitForDelay -= Time.unscaledDeltaTime;
            yield return null;
        }

        // Cleared before the final Dismiss call, because Dismiss returns early while upgrading is
        // true.
        upgrading = false;

        waitForDelay = 0.5f;
        while (waitForDelay > 0)
        {
            waitForDelay -= Time.unscaledDeltaTime;
            yield return null;
        }

        // Order matters: equip the new weapon, pop the transition menu pushed above, clear the
        // popup stack, then dismiss this popup.
        currentItem.Equip(true, true);
        UIMenuManager.GetInstance().PopTransitionMenu();
        UIPopupMananger.GetInstance().ClearMenuStack(true);
        Dismiss();
    }

    IEnumerator UpgradeWeaponAnimation()
    {
        upgrading = true;
        // Forces the locked and disabled buttons during the animation. UpdatePopup at the end
        // restores them from the item's new state.
        buyUpgrade.gameObject.SetActive(false);
        lockedUpgrade.gameObject.SetActive(true);
        equip.gameObject.SetActive(false);
        equipDisabled.gameObject.SetActive(true);

        weaponDisplay.Animator.speed = 1;
        weaponDisplay.Animator.Play(weaponDisplay.upgrade.name, 0, 0f);

        // A fixed wait in unscaled seconds, not tied to the length of the upgrade clip.
        float waitForDelay = 2.3f;
        while (waitForDelay > 0)
        {
            waitForDelay -= Time.unscaledDeltaTime;
            yield return null;
        }

        upgrading = false;
        SoundEffectManager.Play(partsBar.counterFullSound, gameObject, 0f, 0f);
        UpdatePopup();
    }

    void UpdatePopup()
    {
        bool upgradeBlueprint = currentItem.IsBlueprint();
        bool owned = currentItem.IsOwned();

        teirIcon.sharedMaterial = tierDefinition[(int)currentItem.tier].iconMaterial;
        (weaponTier).color = tierDefinition[(int)currentItem.tier].textGradient.topLeft;
        (weaponTier).text = tierDefinition[(int)currentItem.tier].GetLocalisedName();
        // SetColor writes to the Material object itself, so anything rendering with it picks up
        // these tier colours.
        weaponTierBackground.SetColor("_GradientTop", tierDefinition[(int)currentItem.tier].textGradient.topLeft);
        weaponTierBackground.SetColor("_GradientBottom", tierDefinition[(int)currentItem.tier].textGradient.bottomLeft);

        (weaponTitle).text = currentItem.GetLocalisedName();

        equip.gameObject.SetActive(owned);
        equipDisabled.gameObject.SetActive(!owned);

        //Update Level UI
        bool maxLevel = currentItem.IsMaxLevel;
        bool canUpgrade = currentItem.CanUpgrade;

        weaponLevel.text = LocalisationManager.GetLocalisedString("ID_WEAPON_LEVEL");
        // Clamped to at least 1, so an item at level 0 shows "1". The XP multiplier below shows
        // the raw level.
        weaponLevelCount.text = LocalisationManager.GetLocalisedString(Mathf.Max(1, currentItem.ItemLevel).ToStringLookup(""));
        weaponLevelTotal.text = LocalisationManager.GetLocalisedString("/" + currentItem.MaxLevel.ToStringLookup(""));
        xpMultiplier.SetText(currentItem.ItemLevel.ToString());
        xpMultiplier2.SetText(currentItem.ItemLevel.ToString());
        xpMultiplierUpgrade.enabled = canUpgrade;

        // At max level the bar is shown full (1 of 1), and the button texts and prices are left as
        // they were.
        if (maxLevel)
        {
            partsBar.SetBar(1, 1, false, "ID_ITEM_BAR_MAX_UPGRADE");
        }
        else
        {
            if (owned)
            {
                upgradeButtonText.text = upgradeButtonText2.text = LocalisationManager.GetLocalisedString("ID_UPGRADE");
            }
            else if (upgradeBlueprint)
            {
                upgradeButtonText.text = upgradeButtonText2.text = LocalisationManager.GetLocalisedString("ID_ASSEMBLE");
            }

            // Neither owned nor a blueprint: the bar gets placeholder values and is hidden.
            if (!owned && !upgradeBlueprint)
            {
                partsBar.SetBar(1, 1, true, "ID_BLUEPRINTS");
                partsBar.Hide();
            }
            else
            {
                partsBar.SetBar(currentItem.ItemPartsForCurrentLevel, currentItem.GetUpgradePartsRequired(), currentItem.CanAffordUpgrade(), "ID_ITEM_BAR_BLUEPRINTS_SHORT");
            }

            if (owned || upgradeBlueprint)
            {
                upgradePrice.text = lockedPrice.text = VirtualCurrencyManager.GetCurrencyIconValue(currentItem.GetUpgradeCurrency(), currentItem.GetUpgradeCost(), "#,##0");
            }
        }

        // With maxLevel false, exactly one of these two objects is active; at max level both are
        // hidden.
        buyUpgrade.gameObject.SetActive(!maxLevel && canUpgrade);
        lockedUpgrade.gameObject.SetActive(!maxLevel && !canUpgrade);

        //Hide all stats
        int statIdx = 0;
        // All slots are hidden first, so slots that are not refilled below stay hidden.
        for (int i = 0; i < displayStats.Length; i++)
            displayStats[i].Hide();

        //Hide all Attributes
        for (int i = 0; i < displayAttributes.Length; ++i)
            displayAttributes[i].Hide();

        // statIdx packs the visible stats into the first slots. For example, if damage is hidden,
        // bullets per second takes slot 0, and any stat beyond the slot count is dropped.
        if (displayStats.Length > statIdx && currentItem.damage.showStat)
        {
            displayStats[statIdx].DisplayStat(currentItem.GetDPSDisplayValueString(), currentItem.GetDPSDisplayUpgradeValueString(), currentItem.damage.headingId, damageStatIcon);
            ++statIdx;
        }

        if (displayStats.Length > statIdx && currentItem.bulletsPerSecond.showStat)
        {
            displayStats[statIdx].DisplayStat(currentItem.GetStatDisplayValueString(currentItem.bulletsPerSecond, currentItem.weaponPrefab.bulletsPerSecond, "0.#"), currentItem.GetStatDisplayUpgradeValueString(currentItem.bulletsPerSecond, currentItem.weaponPrefab.bulletsPerSecond, "0.#"), currentItem.bulletsPerSecond.headingId, bulletsPerSecondIcon);
            ++statIdx;
        }

        if (displayStats.Length > statIdx && currentItem.capacity.showStat)
        {
            // Infinite-ammo weapons show the localised infinite text and no upgrade preview.
            if (currentItem.weaponPrefab.infiniteAmmo)
                displayStats[statIdx].DisplayStat(LocalisationManager.GetLocalisedString("ID_INFINITE"), "", currentItem.capacity.headingId, capacityIcon);
            else
                displayStats[statIdx].DisplayStat(currentItem.GetStatDisplayValueString(currentItem.capacity, currentItem.weaponPrefab.ammoMax, "0.#"), currentItem.GetStatDisplayUpgradeValueString(currentItem.capacity, currentItem.weaponPrefab.ammoMax, "0.#"), currentItem.capacity.headingId, capacityIcon);
            ++statIdx;
        }

        if (displayStats.Length > statIdx && currentItem.bulletVelocity.showStat)
        {
            displayStats[statIdx].DisplayStat(currentItem.GetStatDisplayValueString(currentItem.bulletVelocity, currentItem.weaponPrefab.projectileSpeed, "0.#"), currentItem.GetStatDisplayUpgradeValueString(currentItem.bulletVelocity, currentItem.weaponPrefab.projectileSpeed, "0.#"), currentItem.bulletVelocity.headingId, bulletSpeedIcon);
            ++statIdx;
        }

        if (displayStats.Length > statIdx && currentItem.chargeTime.showStat)
        {
            // Charge time shows the prefab's warm-up duration as a plural seconds string and has
            // no upgrade preview.
            displayStats[statIdx].DisplayStat(LocalisationManager.GetPluralString(currentItem.weaponPrefab.warmUpDuration, "PLURAL_TIMER_SECOND", true, "0.#", " "), "", currentItem.chargeTime.headingId, chargeTimeIcon);
            ++statIdx;
        }

        var attributes = new List<WeaponAttribute>(new[] { currentItem.burst, currentItem.headshot1, currentItem.headshot2, currentItem.powerWeapon, currentItem.isSeeker, currentItem.grenadeLauncher, currentItem.scope });
        //Order attributes by unlock level
        attributes.Sort(delegate(WeaponAttribute x, WeaponAttribute y) { return x.unlockLevel.CompareTo(y.unlockLevel); });

        statIdx = 0;
        for (int i = 0; i < attributes.Count; i++)
        {
            // Stops once every attribute slot is used, so any remaining attributes are not shown.
            if (displayAttributes.Length <= statIdx)
                break;

            if (attributes[i].showStat)
            {
                // The third argument is true once the item level reaches unlockLevel. The fourth
                // is true when the attribute unlocks at or before the next level and an upgrade is
                // possible; for example, at level 3 an attribute with unlockLevel 4 is locked but
                // flagged if CanUpgrade.
                displayAttributes[statIdx].DisplayAttribute(attributes[i].headingId, attributes[i].icon, attributes[i].unlockLevel <= currentItem.ItemLevel, attributes[i].unlockLevel <= currentItem.ItemLevel + 1 && currentItem.CanUpgrade, attributes[i].unlockLevel);
                ++statIdx;
            }
        }
    }

    void Update()
    {
        // Editor-only keys. U tops parts up to the amount required (required 10 and current 4 adds
        // 6), and R zeroes the level and parts counters and then notifies OnChanged.
        if (Application.isEditor)
        {
            if (Input.GetKeyDown(KeyCode.U) && currentItem.GetUpgradePartsAvailable() > 0)
            {
                currentItem.AddParts(currentItem.GetUpgradePartsRequired() - currentItem.ItemPartsForCurrentLevel);
                UpdatePopup();
            }

            if (Input.GetKeyDown(KeyCode.R))
            {
                currentItem.ItemLevelCounter.IntValue = 0;
                currentItem.ItemPartsCounter.IntValue = 0;
                currentItem.OnChanged();
                UpdatePopup();
            }
        }
    }
}
