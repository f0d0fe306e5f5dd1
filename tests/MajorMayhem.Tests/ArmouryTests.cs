// The armoury lists the items; a card assembles or upgrades a weapon with coins and blueprint parts, or refuses when
// short; the weapon popup equips; the equipped weapon, kevlar and helmet are saved and worn by the armoury's avatar; the
// armoury's buttons open the costume menu, the settings and the store.
using System.Linq;
using UnityEngine;
using Xunit;

public class ArmouryTests : GameTest
{
	/// <summary>
	/// Runs three seconds at 30 frames per second after asking for the armoury, so the menu and its
	/// cards exist before a test looks them up with Card or CurrentMenu.
	/// </summary>
	static void OpenArmoury()
	{
		UIFlowController.ShowArmoury();
		Engine.Run(3f, 1f / 30f);
	}

	/// <summary>
	/// Single throws unless exactly one card on screen holds the item, so a missing or doubled card
	/// fails the test here rather than at a later press.
	/// </summary>
	static InventoryItemCarouselElement Card(string itemId)
	{
		return Object.FindObjectsOfType<InventoryItemCarouselElement>().Single(c => c.WeaponItem.ItemId == itemId);
	}

	/// <summary>
	/// Gives null both when no popup is showing and when the current popup is not a weapon popup;
	/// Assert.Null(Popup()) relies on this to see the popup close.
	/// </summary>
	static WeaponItemPopup Popup()
	{
		var popup = UIPopupMananger.GetInstance().GetCurrentMenu();
		return popup != null ? popup.GetComponent<WeaponItemPopup>() : null;
	}

	/// <summary>
	/// Read afresh on every use, so each assertion sees the total after the last purchase.
	/// </summary>
	static int Coins => VirtualCurrencyManager.GetTotal(StatID.CurrencyCoins);

	[Fact]
	public void ACardAssemblesAWeaponFromPartsAndCoinsAndTheEquippedLoadoutIsSavedAndWorn()
	{
		Boot(12f);
		OpenArmoury();
		Assert.Equal("ArmouryMenu", CurrentMenu());
		// Eight cards are listed and the default pistol starts equipped and in focus.
		Assert.Equal(8, Object.FindObjectsOfType<InventoryItemCarouselElement>().Length);
		Assert.Equal("USP", LoadoutManager.EquippedWeapon.ItemId);
		Assert.True(Card("USP").menuElement.InFocus);

		var smg = LoadoutManager.weaponItems.Single(w => w.ItemId == "MP5");
		// One MP5 part and 2000 coins are enough to assemble it; the 1500 left afterwards shows
		// the assembly cost 500 coins.
		smg.AddParts(1);
		VirtualCurrencyManager.SourceCurrency(StatID.CurrencyCoins, 2000, VirtualCurrencyManager.VirutalCurrencySourceType.Reward);
		Touches.Press(Card("MP5").transform.Find("Tap"));
		Engine.Run(1f, 1f / 30f);
		Assert.True(Popup().buyUpgrade.activeSelf);
		Touches.Press(Popup().buyUpgrade.transform);
		Engine.Run(4f, 1f / 30f);
		// Buying closes the weapon popup, raises the MP5 to level 1 and equips it.
		Assert.Null(Popup());
		Assert.Equal(1, smg.ItemLevel);
		Assert.Equal(1500, Coins);
		Assert.Equal("MP5", LoadoutManager.EquippedWeapon.ItemId);
		// The loop ends on MP5, so MP5 is the weapon the save must bring back after the restart.
		// Each pass checks that both the saved loadout and the hero's current weapon follow the
		// popup's equip button.
		foreach (var weapon in new[] { "USP", "MP5" })
		{
			Touches.Press(Card(weapon).transform.Find("Tap"));
			Engine.Run(1f, 1f / 30f);
			Touches.Press(Popup().equip.transform);
			Engine.Run(1f, 1f / 30f);
			Assert.Equal(weapon, LoadoutManager.EquippedWeapon.ItemId);
			Assert.Equal(weapon, Hero.GetHero().CurrentWeaponPrefab.name);
		}

		// A finger drags the list up to the cards below.
		var list = Object.FindObjectOfType<ArmouryMenu>().scrollingMenu.dragScroll.contents;
		// The list's height is taken before the drag so the test can show that dragging a lower
		// card up three units moves the contents up.
		float top = list.localPosition.y;
		Touches.Drag(Card("SHOTGUN").transform.position, Card("SHOTGUN").transform.position + Vector3.up * 3f);
		Engine.Run(1f, 1f / 30f);
		Assert.True(list.localPosition.y > top);

		var beret = LoadoutManager.helmetItems.Single(h => h.ItemId == "DESERT_HELMET");
		// Owning the desert helmet lets NextHelmetButton step onto it in the costume menu.
		beret.Own();
		PressInMenu("CostumeButton");
		PressInMenu("NextHelmetButton");
		Assert.Same(beret.helmet, Object.FindObjectOfType<HeroCostume>().ArmourPieces[(int)ArmourPieceId.Helmet]);
		// The tutorial is marked complete before saving; without that the reboot would start the
		// tutorial level again.
		TutorialManager.MarkTutorialComplete("TUTORIAL_LEVEL");
		LoadSaveManager.Save();

		// After the restart, the MP5, its level, the desert helmet and the default jungle kevlar
		// all come back from the save, and the avatar wears the saved helmet.
		Restart();
		Boot(12f);
		OpenArmoury();
		Assert.Equal("MP5", LoadoutManager.EquippedWeapon.ItemId);
		Assert.Equal(1, smg.ItemLevel);
		Assert.Equal("DESERT_HELMET", LoadoutManager.EquippedHelmet.ItemId);
		Assert.Equal("JUNGLE_KEVLAR", LoadoutManager.EquippedKevlar.ItemId);
		Assert.Same(beret.helmet, Object.FindObjectOfType<HeroCostume>().ArmourPieces[(int)ArmourPieceId.Helmet]);

		PressInMenu("SettingsButton");
		Assert.Equal("SettingsPopup", UIPopupMananger.GetInstance().GetCurrentMenu().name);
	}

	[Fact]
	public void AnUpgradeIsRefusedWhenCoinsOrPartsAreShortAndALockedBlueprintOnlySaysWhereToFindIt()
	{
		Boot(12f);
		OpenArmoury();

		// Tapping MP5 with no parts opens a message popup instead of the weapon popup; its text is
		// the localised find-blueprint string filled with the weapon's name.
		Touches.Press(Card("MP5").transform.Find("Tap"));
		var message = UIPopupMananger.GetInstance().GetCurrentMenu().GetComponent<GenericPopup>();
		Assert.Equal(LocalisationManager.GetLocalisedString("ID_FIND_WEAPON_BLUEPRINT", Card("MP5").WeaponItem.GetLocalisedName()), message.info.text);
		message.Dismiss();
		Engine.Run(1f, 1f / 30f);
		// SHOTGUN's message instead names the world of level Ocean03.
		Touches.Press(Card("SHOTGUN").transform.Find("Tap"));
		message = UIPopupMananger.GetInstance().GetCurrentMenu().GetComponent<GenericPopup>();
		Assert.Equal(LocalisationManager.GetLocalisedString("ID_UNLOCK_WEAPON_BLUEPRINT", LevelController.GetLevelDefinition("Ocean03").GetLocalisedWorldName(), Card("SHOTGUN").WeaponItem.GetLocalisedName()), message.info.text);
		message.Dismiss();
		Engine.Run(1f, 1f / 30f);

		// The default pistol (level 1) needs 2 parts and, being standard, 500 coins a part to reach level 2.
		var pistol = LoadoutManager.EquippedWeapon;
		Touches.Press(Card("USP").transform.Find("Tap"));
		Engine.Run(1f, 1f / 30f);
		// With no parts, the buy button is hidden and the locked button is shown; pressing the
		// locked one opens the blueprint help tip.
		Assert.False(Popup().buyUpgrade.activeSelf);
		Assert.True(Popup().lockedUpgrade.activeSelf);
		Touches.Press(Popup().lockedUpgrade.transform);
		Assert.NotNull(GameObject.Find("BlueprintsHelpTip(Clone)"));
		// Parts are added while the popup is open, but the buy button is only expected after the
		// card is tapped again.
		pistol.AddParts(2);
		Touches.Press(Popup().transform.Find("DismissButton"));
		Engine.Run(1f, 1f / 30f);
		Touches.Press(Card("USP").transform.Find("Tap"));
		Engine.Run(1f, 1f / 30f);
		Assert.True(Popup().buyUpgrade.activeSelf);
		// Two parts at 500 coins each cost 1000, so 999 coins is one short. The buy is refused,
		// the level stays 1 and the coins stay 999.
		VirtualCurrencyManager.SourceCurrency(StatID.CurrencyCoins, 999, VirtualCurrencyManager.VirutalCurrencySourceType.Reward);
		Touches.Press(Popup().buyUpgrade.transform);
		Engine.Run(3f, 1f / 30f);
		Assert.Equal(1, pistol.ItemLevel);
		Assert.Equal(999, Coins);
		// The shortfall opened the coin top-up over the weapon popup.
		Touches.Press(UIPopupMananger.GetInstance().GetCurrentMenu().GetComponent<NotEnoughCurrencyOptionsPopup>().dismissButton.transform);
		Engine.Run(1f, 1f / 30f);
		// At 999 coins the badge is off; one more coin makes 1000, and the badge lights with a
		// count of 1.
		var badge = Object.FindObjectOfType<WeaponsUpgradeBadge>();
		Assert.False(badge.activation.activeSelf);
		VirtualCurrencyManager.SourceCurrency(StatID.CurrencyCoins, 1, VirtualCurrencyManager.VirutalCurrencySourceType.Reward);
		Assert.True(badge.activation.activeSelf);
		Assert.Equal("1", badge.counter.text);
		// The upgrade spends all 1000 coins and leaves 0, the pistol reaches level 2, and the buy
		// button is hidden again.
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
		PressInMenu("CostumeButton");
		var menu = Object.FindObjectOfType<CostumeMenu>();
		var avatar = Object.FindObjectOfType<HeroCostume>();
		var commando = LoadoutManager.kevlarItems.Single(k => k.ItemId == "DESERT_KEVLAR");

		// Stepping to the next kevlar only tries it on: the avatar wears DESERT_KEVLAR while the
		// equipped kevlar stays JUNGLE_KEVLAR.
		PressInMenu("NextKevlarButton");
		Assert.Same(commando.kevlar, avatar.ArmourPieces[(int)ArmourPieceId.Kevlar]);
		Assert.Equal("JUNGLE_KEVLAR", LoadoutManager.EquippedKevlar.ItemId);
		Assert.True(menu.buyButton.activeSelf);
		int gems = VirtualCurrencyManager.GetTotal(StatID.CurrencyGems);
		// This is the precondition for the refused purchase that follows.
		Assert.True(gems < commando.price);
		PressInMenu("BuyButton");
		Assert.False(commando.IsOwned());
		// The gem top-up it opened is closed first.
		Touches.Press(UIPopupMananger.GetInstance().GetCurrentMenu().GetComponent<NotEnoughCurrencyOptionsPopup>().dismissButton.transform);
		Engine.Run(1f, 1f / 30f);

		// Topping up exactly the shortfall makes gems equal the price, so the purchase leaves 0
		// gems.
		VirtualCurrencyManager.SourceCurrency(StatID.CurrencyGems, commando.price - gems, VirtualCurrencyManager.VirutalCurrencySourceType.Reward);
		PressInMenu("BuyButton");
		// Buying both owns and equips the kevlar, and it hides the buy button.
		Assert.True(commando.IsOwned());
		Assert.Equal("DESERT_KEVLAR", LoadoutManager.EquippedKevlar.ItemId);
		Assert.Equal(0, VirtualCurrencyManager.GetTotal(StatID.CurrencyGems));
		Assert.False(menu.buyButton.activeSelf);

		// Trying one on and leaving puts the worn one back.
		var beret = LoadoutManager.helmetItems.Single(h => h.ItemId == "DESERT_HELMET");
		PressInMenu("NextHelmetButton");
		Assert.Same(beret.helmet, avatar.ArmourPieces[(int)ArmourPieceId.Helmet]);
		PressInMenu("BackButton");
		Assert.Equal("ArmouryMenu", CurrentMenu());
		// Leaving the costume menu takes off the helmet being tried on and puts the equipped one
		// back on the avatar.
		Assert.Same(LoadoutManager.EquippedHelmet.helmet, avatar.ArmourPieces[(int)ArmourPieceId.Helmet]);
		Assert.NotSame(beret.helmet, avatar.ArmourPieces[(int)ArmourPieceId.Helmet]);

		PressInMenu("StoreButton");
		Assert.Equal("StoreMenu", UIPopupMananger.GetInstance().GetCurrentMenu().name);
	}
}
