// J18: the armoury lists the items; a card assembles or upgrades a weapon with coins and blueprint parts, or refuses when
// short; the weapon popup equips; the equipped weapon, kevlar and helmet are saved and worn by the armoury's avatar; the
// armoury's buttons open the costume menu, the settings and the store.
using System.Linq;
using UnityEngine;
using Xunit;

public class ArmouryTests : GameTest
{
	static void OpenArmoury()
	{
		UIFlowController.ShowArmoury();
		Engine.Run(3f, 1f / 30f);
	}

	static InventoryItemCarouselElement Card(string itemId)
	{
		return Object.FindObjectsOfType<InventoryItemCarouselElement>().Single(c => c.WeaponItem.ItemId == itemId);
	}

	static WeaponItemPopup Popup()
	{
		var popup = UIPopupMananger.GetInstance().GetCurrentMenu();
		return popup != null ? popup.GetComponent<WeaponItemPopup>() : null;
	}

	static int Coins => VirtualCurrencyManager.GetTotal(StatID.CurrencyCoins);

	// A finger on a button of the current menu.
	static void Press(string button)
	{
		Touches.Press(UIMenuManager.GetInstance().GetCurrentMenu().transform.Find(button));
		Engine.Run(1f, 1f / 30f);
	}

	[Fact]
	public void ACardAssemblesAWeaponFromPartsAndCoinsAndTheEquippedLoadoutIsSavedAndWorn()
	{
		Boot(12f);
		OpenArmoury();
		Assert.Equal("ArmouryMenu", CurrentMenu());
		Assert.Equal(8, Object.FindObjectsOfType<InventoryItemCarouselElement>().Length);
		Assert.Equal("pistol", LoadoutManager.EquippedWeapon.ItemId);
		Assert.True(Card("pistol").menuElement.InFocus);

		var smg = LoadoutManager.weaponItems.Single(w => w.ItemId == "smg");
		smg.AddParts(1);
		VirtualCurrencyManager.SourceCurrency(StatID.CurrencyCoins, 2000, VirtualCurrencyManager.VirutalCurrencySourceType.Reward);
		Card("smg").OnClick();
		Engine.Run(1f, 1f / 30f);
		Assert.True(Popup().buyUpgrade.activeSelf);
		Touches.Press(Popup().buyUpgrade.transform);
		Engine.Run(4f, 1f / 30f);
		Assert.Null(Popup());
		Assert.Equal(1, smg.ItemLevel);
		Assert.Equal(1500, Coins);
		Assert.Equal("smg", LoadoutManager.EquippedWeapon.ItemId);
		foreach (var weapon in new[] { "pistol", "smg" })
		{
			Card(weapon).OnClick();
			Engine.Run(1f, 1f / 30f);
			Touches.Press(Popup().equip.transform);
			Engine.Run(1f, 1f / 30f);
			Assert.Equal(weapon, LoadoutManager.EquippedWeapon.ItemId);
			Assert.Equal(weapon, Hero.GetHero().CurrentWeaponPrefab.name);
		}

		var beret = LoadoutManager.helmetItems.Single(h => h.ItemId == "helmet_beret");
		beret.Own();
		Press("CostumeButton");
		Press("NextHelmetButton");
		Assert.Same(beret.helmet, Object.FindObjectOfType<HeroCostume>().helmet);
		TutorialManager.MarkTutorialComplete("TUTORIAL_LEVEL");
		LoadSaveManager.Save();

		Restart();
		Boot(12f);
		OpenArmoury();
		Assert.Equal("smg", LoadoutManager.EquippedWeapon.ItemId);
		Assert.Equal(1, smg.ItemLevel);
		Assert.Equal("helmet_beret", LoadoutManager.EquippedHelmet.ItemId);
		Assert.Equal("kevlar_default", LoadoutManager.EquippedKevlar.ItemId);
		Assert.Same(beret.helmet, Object.FindObjectOfType<HeroCostume>().helmet);

		Press("SettingsButton");
		Assert.Equal("SettingsPopup", UIPopupMananger.GetInstance().GetCurrentMenu().name);
	}

	[Fact]
	public void AnUpgradeIsRefusedWhenCoinsOrPartsAreShortAndALockedBlueprintOnlySaysWhereToFindIt()
	{
		Boot(12f);
		OpenArmoury();

		Card("smg").OnClick();
		var message = UIPopupMananger.GetInstance().GetCurrentMenu().GetComponent<GenericPopup>();
		Assert.Equal(LocalisationManager.GetLocalisedString("ID_FIND_WEAPON_BLUEPRINT", Card("smg").WeaponItem.GetLocalisedName()), message.info.text);
		message.Dismiss();
		Engine.Run(1f, 1f / 30f);
		Card("shotgun").OnClick();
		message = UIPopupMananger.GetInstance().GetCurrentMenu().GetComponent<GenericPopup>();
		Assert.Equal(LocalisationManager.GetLocalisedString("ID_UNLOCK_WEAPON_BLUEPRINT", LevelController.GetLevelDefinition("Ocean03").GetLocalisedWorldName(), Card("shotgun").WeaponItem.GetLocalisedName()), message.info.text);
		message.Dismiss();
		Engine.Run(1f, 1f / 30f);

		// The default pistol (level 1) needs 2 parts and, being standard, 500 coins a part to reach level 2.
		var pistol = LoadoutManager.EquippedWeapon;
		Card("pistol").OnClick();
		Engine.Run(1f, 1f / 30f);
		Assert.False(Popup().buyUpgrade.activeSelf);
		Assert.True(Popup().lockedUpgrade.activeSelf);
		Touches.Press(Popup().lockedUpgrade.transform);
		Assert.NotNull(GameObject.Find("BlueprintsHelpTip(Clone)"));
		pistol.AddParts(2);
		Touches.Press(Popup().transform.Find("DismissButton"));
		Engine.Run(1f, 1f / 30f);
		Card("pistol").OnClick();
		Engine.Run(1f, 1f / 30f);
		Assert.True(Popup().buyUpgrade.activeSelf);
		VirtualCurrencyManager.SourceCurrency(StatID.CurrencyCoins, 999, VirtualCurrencyManager.VirutalCurrencySourceType.Reward);
		Touches.Press(Popup().buyUpgrade.transform);
		Engine.Run(3f, 1f / 30f);
		Assert.Equal(1, pistol.ItemLevel);
		Assert.Equal(999, Coins);
		// The shortfall opened the coin top-up over the weapon popup.
		UIPopupMananger.GetInstance().GetCurrentMenu().GetComponent<NotEnoughCurrencyOptionsPopup>().DismissPressed();
		Engine.Run(1f, 1f / 30f);
		var badge = Object.FindObjectOfType<WeaponsUpgradeBadge>();
		Assert.False(badge.activation.activeSelf);
		VirtualCurrencyManager.SourceCurrency(StatID.CurrencyCoins, 1, VirtualCurrencyManager.VirutalCurrencySourceType.Reward);
		Assert.True(badge.activation.activeSelf);
		Assert.Equal("1", badge.counter.text);
		Touches.Press(Popup().buyUpgrade.transform);
		Engine.Run(3f, 1f / 30f);
		Assert.Equal(2, pistol.ItemLevel);
		Assert.Equal(0, Coins);
		Assert.False(Popup().buyUpgrade.activeSelf);
	}

	[Fact]
	public void ACostumeNotOwnedIsShownOnTheAvatarUntilBoughtWithGems()
	{
		Boot(12f);
		OpenArmoury();
		Press("CostumeButton");
		var menu = Object.FindObjectOfType<CostumeMenu>();
		var avatar = Object.FindObjectOfType<HeroCostume>();
		var commando = LoadoutManager.kevlarItems.Single(k => k.ItemId == "kevlar_commando");

		Press("NextKevlarButton");
		Assert.Same(commando.kevlar, avatar.kevlar);
		Assert.Equal("kevlar_default", LoadoutManager.EquippedKevlar.ItemId);
		Assert.True(menu.buyButton.activeSelf);
		int gems = VirtualCurrencyManager.GetTotal(StatID.CurrencyGems);
		Assert.True(gems < commando.price);
		Press("BuyButton");
		Assert.False(commando.IsOwned());

		VirtualCurrencyManager.SourceCurrency(StatID.CurrencyGems, commando.price - gems, VirtualCurrencyManager.VirutalCurrencySourceType.Reward);
		Press("BuyButton");
		Assert.True(commando.IsOwned());
		Assert.Equal("kevlar_commando", LoadoutManager.EquippedKevlar.ItemId);
		Assert.Equal(0, VirtualCurrencyManager.GetTotal(StatID.CurrencyGems));
		Assert.False(menu.buyButton.activeSelf);

		// Trying one on and leaving puts the worn one back.
		var beret = LoadoutManager.helmetItems.Single(h => h.ItemId == "helmet_beret");
		Press("NextHelmetButton");
		Assert.Same(beret.helmet, avatar.helmet);
		Press("BackButton");
		Assert.Equal("ArmouryMenu", CurrentMenu());
		Assert.Same(LoadoutManager.EquippedHelmet.helmet, avatar.helmet);
		Assert.NotSame(beret.helmet, avatar.helmet);

		Press("StoreButton");
		Assert.Equal("StoreMenu", UIPopupMananger.GetInstance().GetCurrentMenu().name);
	}
}
