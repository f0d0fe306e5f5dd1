/*
 * Drives one weapon card in a scrolling inventory carousel. Initialise binds a WeaponItem, mounts
 * its model and subscribes to item, language, focus, loadout and currency changes, and each of
 * these paths ends in QuickUpdate. QuickUpdate rebuilds the price tag, lock icon, progress bar,
 * background material and tier labels from the item's ownership, blueprint and offer state.
 * SetActiveElements also greys or un-greys the 3D model and re-measures the menu element. OnClick
 * uses the same state to choose between an offer, a purchase, an info popup and the weapon screen.
 */
using System;
using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;
using TMPro;
using UnityEngine;

[RequireComponent(typeof(ScrollingMenuElement))]
public class InventoryItemCarouselElement : MonoBehaviour
{
	public WeaponItem WeaponItem { get; set; }

	/// <summary>
	/// Must run before any focus, loadout or item event reaches this card, because
	/// SetActiveElements reads WeaponItem without a null check.
	/// </summary>
	public void Initialise(WeaponItem item)
	{
		this.expiredString = LocalisationManager.GetLocalisedString("ID_EXPIRING_OFFER_SUB_TEXT");
		this.unlockedMaterialBlock = new MaterialPropertyBlock();
		this.lockedMaterialBlock = new MaterialPropertyBlock();
		// A grey scalar of 1 fully greys any renderer given this block. The unlocked block sets no
		// properties, so it carries no grey override.
		this.lockedMaterialBlock.SetFloat(Constants.ShaderProperties.GreyScalarId, 1f);
		// Captured once so UpdateIcon can reset the model's pose each time it remounts a weapon.
		this.defaultRotation = this.weaponUIMount.mount.parent.localRotation;
		this.WeaponItem = item;
		this.WeaponItem.onChanged += this.UpdateIcon;
		LocalisationManager.onLanguageChanged += this.OnLanguageChanged;
		this.menuElement = base.GetComponent<ScrollingMenuElement>();
		this.menuElement.onFocusChanged += this.OnFocusChanged;
		LoadoutManager.onWeaponChanged += this.OnWeaponChanged;
		// The first icon build also runs SetActiveElements and QuickUpdate, so the card is fully
		// drawn after this call.
		this.UpdateIcon();
	}

	private void OnEnable()
	{
		// QuickUpdate returns early when WeaponItem is still null, so enabling before Initialise
		// is harmless. The currency subscription is paired with the removal in OnDisable.
		this.QuickUpdate();
		VirtualCurrencyManager.onVirtualCurrencyChanged += this.QuickUpdate;
	}

	private void OnDisable()
	{
		VirtualCurrencyManager.onVirtualCurrencyChanged -= this.QuickUpdate;
	}

	private void OnLanguageChanged(string code)
	{
		this.QuickUpdate();
	}

	private void UpdateIcon()
	{
		if (this.WeaponItem == null)
		{
			return;
		}
		// The rotation is reset before the new model is mounted, so a card that was spun earlier
		// starts again from the pose captured in Initialise.
		this.weaponUIMount.mount.parent.localRotation = this.defaultRotation;
		if (this.WeaponItem != null)
		{
			if (this.WeaponItem.IsBlueprint() || this.forceBlueprint)
			{
				this.weaponUIMount.MountBlueprintOfWeapon(this.WeaponItem.ModifiedWeaponPrefab);
			}
			else
			{
				this.weaponUIMount.MountInstanceOfWeapon(this.WeaponItem.ModifiedWeaponPrefab);
			}
		}
		// When this card's weapon is the equipped one, the hero's in-scene weapon is rebuilt from
		// the modified prefab so that both views match.
		if (Hero.GetHero() != null && LoadoutManager.EquippedWeapon.ItemId == this.WeaponItem.ItemId)
		{
			Hero.GetHero().ChangeWeaponFromPrefab(this.WeaponItem.ModifiedWeaponPrefab, false);
		}
		this.SetActiveElements();
	}

	private void OnDestroy()
	{
		if (this.WeaponItem != null)
		{
			this.WeaponItem.onChanged -= this.UpdateIcon;
			this.WeaponItem = null;
		}
		LoadoutManager.onWeaponChanged -= this.OnWeaponChanged;
		this.menuElement.onFocusChanged -= this.OnFocusChanged;
	}

	private void OnFocusChanged(ScrollingMenuElement focusElement)
	{
		this.SetActiveElements();
	}

	private void QuickUpdate()
	{
		if (this.WeaponItem == null)
		{
			return;
		}
		// canBuy means the blueprint is unlocked, the item is not owned, and the item itself is
		// not a blueprint. blueprintLocked covers cards whose blueprint has not been unlocked yet.
		bool canBuy = this.WeaponItem.IsBlueprintUnlocked() && !this.WeaponItem.IsOwned() && !this.WeaponItem.IsBlueprint();
		bool blueprintLocked = !this.WeaponItem.IsBlueprintUnlocked();
		this.weaponOffer = WeaponOffer.GetActiveOfferForWeapon(this.WeaponItem);
		// Offers that cannot repeat show the last-chance text once their timer runs out. Every
		// other offer shows the expiring text.
		if (this.weaponOffer != null && !this.weaponOffer.canRepeat)
		{
			this.expiredString = LocalisationManager.GetLocalisedString("ID_LAST_CHANCE_OFFER_SUB_TEXT");
		}
		else
		{
			this.expiredString = LocalisationManager.GetLocalisedString("ID_EXPIRING_OFFER_SUB_TEXT");
		}
		bool hasOffer = this.weaponOffer != null;
		// The price tag and the special panel are hidden first; only the offer branch and the
		// purchasable branch turn them back on.
		this.priceTag.SetActive(false);
		this.upgradeIconRenderer.gameObject.SetActive((this.WeaponItem.CanUpgrade || this.WeaponItem.IsOwned()) && !this.WeaponItem.IsMaxLevel);
		this.lockedIcon.SetActive(blueprintLocked && !hasOffer);
		if (this.lockedIconName != null)
		{
			this.lockedIconName.text = this.WeaponItem.GetLocalisedName();
			this.lockedIconName.gameObject.SetActive(blueprintLocked || canBuy);
		}
		// Stopping coroutines here means at most one UpdateSpecial loop runs, even though
		// QuickUpdate is called from many events.
		base.StopAllCoroutines();
		this.specialObject.SetActive(false);
		if (hasOffer)
		{
			this.bar.SetBar(this.WeaponItem.ItemPartsForCurrentLevel, this.WeaponItem.GetUpgradePartsRequired(), this.WeaponItem.CanAffordUpgrade(), "ID_ITEM_BAR_BLUEPRINTS_SHORT");
			this.bar.Hide();
			this.specialObject.SetActive(true);
			this.specialTimer.text = LocalisationManager.GetTimerString(SpecialOfferManager.GetOfferTimeLeft(this.weaponOffer), 1, 2, true);
			this.priceTag.SetActive(true);
			this.priceText.fontSharedMaterial = this.weaponOffer.GetPriceOnTopMaterial(this.priceText.fontSharedMaterial);
			this.priceText.text = this.weaponOffer.GetLocalizedPriceString();
			// A coroutine cannot be started on an inactive behaviour, so the countdown starts only
			// when the card is live. OnEnable calls QuickUpdate again, which starts it at that
			// point.
			if (base.isActiveAndEnabled)
			{
				base.StartCoroutine(this.UpdateSpecial());
			}
		}
		else if (canBuy)
		{
			this.bar.SetBar(this.WeaponItem.ItemPartsForCurrentLevel, this.WeaponItem.GetUpgradePartsRequired(), this.WeaponItem.CanAffordUpgrade(), "ID_ITEM_BAR_BLUEPRINTS_SHORT");
			this.bar.Hide();
			if (this.WeaponItem.canBePurchased)
			{
				this.priceTag.SetActive(true);
				this.priceText.fontSharedMaterial = VirtualCurrencyManager.GetCurrencyTextMaterial(this.WeaponItem.purchaseCurrency);
				this.priceText.text = VirtualCurrencyManager.GetCurrencyIconValue(this.WeaponItem.purchaseCurrency, this.WeaponItem.price, "#,##0");
			}
		}
		else if (blueprintLocked)
		{
			this.bar.SetBar(this.WeaponItem.ItemPartsForCurrentLevel, this.WeaponItem.GetUpgradePartsRequired(), this.WeaponItem.CanAffordUpgrade(), "ID_ITEM_BAR_BLUEPRINTS_SHORT");
			this.bar.Hide();
		}
		else if (this.WeaponItem.IsMaxLevel)
		{
			// At max level the bar is shown as full (1 of 1) with the max-upgrade label, and the
			// real part counts are not used.
			this.bar.SetBar(1, 1, false, "ID_ITEM_BAR_MAX_UPGRADE");
		}
		else
		{
			this.bar.SetBar(this.WeaponItem.ItemPartsForCurrentLevel, this.WeaponItem.GetUpgradePartsRequired(), this.WeaponItem.CanAffordUpgrade(), "ID_ITEM_BAR_BLUEPRINTS_SHORT");
		}
		this.tickIcon.SetActive(false);
		if (this.levelText != null)
		{
			this.levelText.gameObject.SetActive(this.WeaponItem.IsOwned());
			this.levelText.text = LocalisationManager.GetLocalisedString("ID_WEAPON_LEVEL_SHORT", new string[]
			{
				this.WeaponItem.ItemLevel.ToStringLookup("")
			});
		}
		// Background priority, first match wins: upgradable and affordable, then upgradable, then
		// unlocked or on offer, and otherwise locked. Example: a locked blueprint that has an
		// active offer and cannot upgrade gets upgradeNotAvailabeMaterial, not lockedMaterial.
		if (this.WeaponItem.CanUpgrade && this.WeaponItem.IsAffordable())
		{
			for (int i = 0; i < this.backgroundRenderers.Length; i++)
			{
				this.backgroundRenderers[i].sharedMaterial = this.upgradeAffordableMaterial;
			}
		}
		else if (this.WeaponItem.CanUpgrade)
		{
			for (int j = 0; j < this.backgroundRenderers.Length; j++)
			{
				this.backgroundRenderers[j].sharedMaterial = this.upgradeAvailableMaterial;
			}
		}
		else if (!blueprintLocked || hasOffer)
		{
			for (int k = 0; k < this.backgroundRenderers.Length; k++)
			{
				this.backgroundRenderers[k].sharedMaterial = this.upgradeNotAvailabeMaterial;
			}
		}
		else
		{
			for (int l = 0; l < this.backgroundRenderers.Length; l++)
			{
				this.backgroundRenderers[l].sharedMaterial = this.lockedMaterial;
			}
		}
		if (this.weaponTier != null && this.teirIcon != null)
		{
			// The tier's integer value indexes rarityDefinitions, so that array needs an entry for
			// every tier value in use.
			int tierIndex = (int)this.WeaponItem.tier;
			this.teirIcon.sharedMaterial = this.rarityDefinitions[tierIndex].iconMaterial;
			this.weaponTier.colorGradient = this.rarityDefinitions[tierIndex].textGradient;
			this.weaponTier.text = this.rarityDefinitions[tierIndex].GetLocalisedName();
		}
	}

	private void OnWeaponChanged(bool newWeaponEffect)
	{
		this.SetActiveElements();
	}

	private void SetActiveElements()
	{
		// The model is greyed only when the item is neither owned nor upgradable, the same test
		// OnClick uses to choose the locked-item branch.
		bool flag = !this.WeaponItem.IsOwned() && !this.WeaponItem.CanUpgrade;
		this.QuickUpdate();
		// The renderers are collected each time, because UpdateIcon may have mounted a different
		// model under this parent.
		Renderer[] componentsInChildren = this.weaponUIMount.mount.parent.GetComponentsInChildren<Renderer>();
		for (int i = 0; i < componentsInChildren.Length; i++)
		{
			if (flag)
			{
				componentsInChildren[i].SetPropertyBlock(this.lockedMaterialBlock);
			}
			else
			{
				componentsInChildren[i].SetPropertyBlock(this.unlockedMaterialBlock);
			}
		}
		// The menu element is re-measured after the visible children may have changed.
		this.menuElement.CalculateDimensions();
	}

	public void OnClick()
	{
		if (this.menuElement == null)
		{
			return;
		}
		// The 0.1f margin is passed to the parent menu. A tap on a card that sits past the top or
		// bottom edge only centres it, and the tap takes no other action.
		bool offTheTop = this.menuElement.parentMenu.IsOffTheTop(this.menuElement, 0.1f);
		bool offTheBottom = this.menuElement.parentMenu.IsOffTheBottom(this.menuElement, 0.1f);
		if (offTheTop || offTheBottom)
		{
			this.menuElement.CenterOnElement();
			return;
		}
		if (!this.WeaponItem.IsOwned() && !this.WeaponItem.CanUpgrade)
		{
			// In the editor, holding Left Shift while tapping a locked card adds one part instead
			// of opening any popup.
			if (Application.isEditor && Input.GetKey(KeyCode.LeftShift))
			{
				this.WeaponItem.AddParts(1);
				return;
			}
			// weaponOffer is the value cached by the most recent QuickUpdate, so an active special
			// offer takes precedence over a normal purchase.
			if (this.weaponOffer != null)
			{
				SpecialOfferManager.ShowOffer(this.weaponOffer, "WeaponButtonSpecial");
				return;
			}
			if (this.WeaponItem.IsBlueprintUnlocked() && this.WeaponItem.canBePurchased)
			{
				// The shared purchaseOffer is filled in with this weapon's id, currency and price
				// just before it is shown, so each card can reuse it.
				this.purchaseOffer.inAppPurchase.id = "purchase_" + this.WeaponItem.ItemId;
				this.purchaseOffer.weaponItem = this.WeaponItem;
				this.purchaseOffer.inAppPurchase.virtualCurrencyId = this.WeaponItem.purchaseCurrency;
				this.purchaseOffer.inAppPurchase.virtualCurrencyPrice = this.WeaponItem.price;
				this.purchaseOffer.ShowOffer(null, "WeaponButton");
				return;
			}
			// The blueprint is unlocked but cannot be bought, so the popup tells the player to
			// find it. The fallback below names the world of the mission that unlocks it.
			if (this.WeaponItem.IsBlueprintUnlocked())
			{
				GenericPopup.GetInstance(UIMenuManager.StackOptions.Pop).ShowLocalisedWithNoOptions(LocalisationManager.GetLocalisedString("ID_FIND_WEAPON_BLUEPRINT", new string[]
				{
					this.WeaponItem.GetLocalisedName()
				}), true, this.WeaponItem.GetLocalisedName());
				return;
			}
			GenericPopup.GetInstance(UIMenuManager.StackOptions.Pop).ShowLocalisedWithNoOptions(LocalisationManager.GetLocalisedString("ID_UNLOCK_WEAPON_BLUEPRINT", new string[]
			{
				this.WeaponItem.missionRequired.GetLocalisedWorldName(),
				this.WeaponItem.GetLocalisedName()
			}), true, this.WeaponItem.GetLocalisedName());
			return;
		}
		else
		{
			this.OpenWeaponScreen();
		}
	}

	public void OpenWeaponScreen()
	{
		WeaponItemPopup.ShowWeapon(this.WeaponItem, UIMenuManager.StackOptions.Push);
	}

	private IEnumerator UpdateSpecial()
	{
		// This loop ends once QuickUpdate hides specialObject, and it yields once per frame.
		while (this.specialObject.activeSelf)
		{
			TimeSpan offerTimeLeft = SpecialOfferManager.GetOfferTimeLeft(this.weaponOffer);
			if (offerTimeLeft.TotalSeconds > 0.0)
			{
				this.specialTimer.text = LocalisationManager.GetTimerString(offerTimeLeft, 1, 2, true);
			}
			else if (this.specialTimer.text != this.expiredString)
			{
				this.specialTimer.text = this.expiredString;
			}
			for (float seconds = 1f; seconds >= 0f; seconds -= Time.unscaledTime)
			{
			}
			yield return null;
		}
		yield break;
	}

	/// <summary>
	/// Reused by OnClick as the purchase popup for any buyable weapon shown on this card.
	/// </summary>
	public WeaponOffer purchaseOffer;

	public ScrollingMenuElement menuElement;

	public bool forceBlueprint;

	public WeaponUIMount weaponUIMount;

	public InventoryItemBar bar;

	public GameObject specialObject;

	public TextMeshPro specialTimer;

	public GameObject priceTag;

	public TextMeshPro priceText;

	public TextMeshPro levelText;

	public GameObject lockedIcon;

	public TextMeshPro lockedIconName;

	public GameObject tickIcon;

	public Renderer upgradeIconRenderer;

	public Renderer[] backgroundRenderers;

	public Material upgradeNotAvailabeMaterial;

	public Material upgradeAvailableMaterial;

	public Material upgradeAffordableMaterial;

	public Material lockedMaterial;

	public RarityGraphicDefinition[] rarityDefinitions;

	private MaterialPropertyBlock lockedMaterialBlock;

	private MaterialPropertyBlock unlockedMaterialBlock;

	private Quaternion defaultRotation = Quaternion.identity;

	/// <summary>
	/// Cached by QuickUpdate and read by OnClick and UpdateSpecial. It is null when no offer is
	/// active.
	/// </summary>
	private SpecialOffer weaponOffer;

	/// <summary>
	/// Holds whichever localised text QuickUpdate last chose for the timer to show once the offer
	/// time reaches zero.
	/// </summary>
	private string expiredString = "";

	public TextMeshPro weaponTier;

	public Renderer teirIcon;
}
