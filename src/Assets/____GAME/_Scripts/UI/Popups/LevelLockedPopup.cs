/*
 * Explains why a level is locked and offers to unlock it early with gems. The static Show opens
 * the popup and fills it from a map level selector. The price is 10 gems for each medal the player
 * still needs. BuyNow hands the price to the virtual currency purchase, and Unlock, as the
 * purchase callback, starts the selector's unlock sequence on success and closes the popup either
 * way.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using TMPro;
using UnityEngine;

public class LevelLockedPopup : MonoBehaviour
{
	public StretchyBubbleBackground background;
	public GameObject dismissButton;

	public TextMeshPro popupTitle;
	public TextMeshPro medalsRequired;
	public TextMeshPro worldName;
	public TextMeshPro unlockNowPrice;

	MapLevelSelector levelSelector;
	ObscuredInt cost = 0;

	void ShowPopup(MapLevelSelector selector)
	{
		levelSelector = selector;
		popupTitle.text = LocalisationManager.GetLocalisedString("ID_LEVEL_LOCKED_POPUP_HEADING", levelSelector.levelDefinition.GetLocalisedWorldName());
		medalsRequired.text = LocalisationManager.GetLocalisedString("ID_LEVEL_LOCKED_POPUP_REQUIRED", levelSelector.levelDefinition.requiredMedals.ToStringLookup());
		worldName.text = levelSelector.levelDefinition.GetLocalisedWorldName();
		// Clamped at zero, so a player with enough medals pays nothing. Example: 30 required and
		// 22 earned gives 8 medals, so a cost of 80 gems.
		var numMedals = Mathf.Max(0, levelSelector.levelDefinition.requiredMedals - LevelController.GetMedalEarnedCount());
		cost = numMedals * 10;
		unlockNowPrice.text = VirtualCurrencyManager.GetCurrencyIconValue(StatID.CurrencyGems, cost);

		background.MakeBubbleFitContent();

		GenericPopup.CenterPopup(gameObject, background, dismissButton, 1, popupTitle.gameObject);
	}

	void BuyNow()
	{
		var message = LocalisationManager.InsertValueString(LocalisationManager.GetLocalisedString("[ID_PURCHASE_ITEM_INFO]"), levelSelector.levelDefinition.GetLocalisedWorldName());

		// The purchase id is "unlock_" plus the level name id. Unlock receives the result.
		VirtualCurrencyManager.TryPurchaseWithVirtualCurrency(StatID.CurrencyGems, cost, "unlock_" + levelSelector.levelDefinition.levelNameId, message, Unlock);
	}

	void Unlock(bool success, string error)
	{
		if (success)
		{
			// The coroutine is started on the selector rather than on this popup, which is
			// dismissed on the next line.
			levelSelector.StartCoroutine(levelSelector.LevelUnlockSequence(true));
		}
		
		Dismiss();
	}

	public void Dismiss()
	{
		UIPopupMananger.Dismiss<LevelLockedPopup>(this, UIMenuManager.TransitionType.Forward);
	}

	public static void Show(MapLevelSelector selector)
	{
		UIPopupMananger.ShowPopup<LevelLockedPopup>("LevelLockedPopup", UIMenuManager.StackOptions.Push).ShowPopup(selector);
	}
}
