/*
 * Runs the weapon selection menu. On its first activation it builds one pooled carousel element
 * per loadout weapon. On every activation it sorts the elements, hands them to the ScrollingMenu
 * centred on the equipped weapon, and starts a looping coroutine. That coroutine delivers pending
 * currency gifts, survival prizes and daily store notices one at a time, waiting for each popup or
 * speech bubble to close. It is stopped when the menu transitions off. The start-mission button
 * goes through reward case reminders before the game mode menu, and a save load re-sorts the
 * carousel.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TMPro;

public class ArmouryMenu : MonoBehaviour 
{
	public InventoryItemCarouselElement weaponCarouselElementPrefab;
	public ScrollingMenu scrollingMenu;
	public HeroCameraSettingsData podiumCameraSettings;
	public TextMeshPro itemCounter;
	
	public SpeechBubble tutorialBubblePrefab;

	private SpeechBubble bubble;
	
	public SoundEffectDefinition gemAwardSound;

	private List<ScrollingMenuElement> scrollingMenuItems = new List<ScrollingMenuElement>();
	private List<InventoryItemCarouselElement> itemElements = new List<InventoryItemCarouselElement>();
	
	private UIMenu menu;

	/// <summary>
	/// Static; set when the menu activates and read, then cleared, by the gift coroutine.
	/// </summary>
	private static bool dailyStoreUpdated;
	
	private bool initialised = false;
	
	private bool shownOpenMessage = false;
	private bool shownUnlockMessage = false;

	/// <summary>
	/// Countdown of start presses before the case reminder can show again. Set to 10 after the
	/// openable-case message and to 4 after the locked-case message.
	/// </summary>
	private int caseMessageDisplayed = 0;

	/// <summary>
	/// Position passed to every speech bubble this menu shows.
	/// </summary>
	Vector3 bubblePosition = new Vector3(0.4f, 0.6f, 0);
		
	void AsyncArmouryOperations()
	{
		DynamicOfferManager.ArmouryScreen();
		
		// Stops any earlier gift loop so that reactivating the menu never runs two loops at once.
		StopAllCoroutines();
		StartCoroutine(AwardPendingGifts());
	}
	
	IEnumerator AwardPendingGifts()
	{
		// Loops until stopped by OnTransitionOff or a later activation. Each pass yields at least
		// one frame, so it never spins within a single frame.
		while(true)
		{
			yield return null;
			
			while(UIPopupMananger.IsShowingPopup)
			{
				yield return null;
			}

			//This exists because we deprecated energy as a currency some time ago.  In that time, players may well have been awarded energy.
			//Now that we're handing out gifts again, we need to make sure no energy is present.
			if (EnergyManager.EnergyMode == EnergyMode.NoEnergy)
			{
				// Only balances above MaxFreeEnergy are converted. The whole balance is then
				// rebated at two gems per energy, so 30 energy becomes 60 gems.
				if (VirtualCurrencyManager.GetTotal(StatID.CurrencyEnergy) > EnergyManager.MaxFreeEnergy)
				{
					int energyRebate = VirtualCurrencyManager.GetTotal(StatID.CurrencyEnergy);

					var popup1 = GenericPopup.GetInstance(UIMenuManager.StackOptions.Pop);
					popup1.ShowPopupAndTranslate(LocalisationManager.GetLocalisedString("We've removed energy from the game. We have converted your <size=120%>[INSERT]</size> into <size=120%>[INSERT]</size>",
																						VirtualCurrencyManager.GetCurrencyIconPlural(StatID.CurrencyEnergy, energyRebate), VirtualCurrencyManager.GetCurrencyIconPlural(StatID.CurrencyGems, energyRebate * 2)), "", null, "ID_OK", null);
					while (UIPopupMananger.IsShowingPopup)
					{
						yield return null;
					}
					
					// Currencies change only after the player closes the popup.
					VirtualCurrencyManager.SourceCurrency(StatID.CurrencyGems, energyRebate * 2, VirtualCurrencyManager.VirutalCurrencySourceType.EnergyRebate);
					VirtualCurrencyManager.SinkCurrency(StatID.CurrencyEnergy, energyRebate, "EnergyRebate");
					
					SoundEffectManager.PlayUISound(gemAwardSound);
				}
			}

			int coins = VirtualCurrencyManager.GetPendingGift(StatID.CurrencyCoins);
			if(coins > 0)
			{
				string text = LocalisationManager.InsertValueString(LocalisationManager.GetLocalisedString("ID_GIFT_CURRENCY_FROM_DEVELOPER_01"), VirtualCurrencyManager.GetCurrencyIconPlural(StatID.CurrencyCoins, coins, true));

				// The gift is credited only after the player dismisses this bubble. It is then
				// saved at once, before the follow-up bubble appears.
				bubble = (SpeechBubble)(Instantiate(tutorialBubblePrefab));
				bubble.Show(text, bubblePosition, false, SpeechBubbleTagPosition.Right, SpeechBubbleTagPosition.Right);

				while(!bubble.Dismissed)
				{
					yield return null;
				}
				
				VirtualCurrencyManager.AwardPendingGift(StatID.CurrencyCoins);

				LoadSaveManager.SaveToDisk();

				bubble = (SpeechBubble)(Instantiate(tutorialBubblePrefab));
				bubble.Show("ID_GIFT_CURRENCY_FROM_DEVELOPER_02", bubblePosition, false, SpeechBubbleTagPosition.Right, SpeechBubbleTagPosition.Right);

				while (!bubble.Dismissed)
				{
					yield return null;
				}
			}
			
			
			// The energy gift has no follow-up bubble, unlike coins and gems.
			int energy = VirtualCurrencyManager.GetPendingGift(StatID.CurrencyEnergy);
			if(energy > 0)
			{
				string text = LocalisationManager.InsertValueString(LocalisationManager.GetLocalisedString("ID_GIFT_CURRENCY_FROM_DEVELOPER_01"), VirtualCurrencyManager.GetCurrencyIconPlural(StatID.CurrencyEnergy, energy, true));

				bubble = (SpeechBubble)(Instantiate(tutorialBubblePrefab));
				bubble.Show(text, bubblePosition, false, SpeechBubbleTagPosition.Right, SpeechBubbleTagPosition.Right);
				while(!bubble.Dismissed)
				{
					yield return null;
				}
				
				VirtualCurrencyManager.AwardPendingGift(StatID.CurrencyEnergy);
				
				LoadSaveManager.SaveToDisk();
			}
			
			int gems = VirtualCurrencyManager.GetPendingGift(StatID.CurrencyGems);
			if (gems > 0)
			{
				string text = LocalisationManager.InsertValueString(LocalisationManager.GetLocalisedString("ID_GIFT_CURRENCY_FROM_DEVELOPER_01"), VirtualCurrencyManager.GetCurrencyIconPlural(StatID.CurrencyGems, gems, true));

				bubble = (SpeechBubble)(Instantiate(tutorialBubblePrefab));
				bubble.Show(text, bubblePosition, false, SpeechBubbleTagPosition.Right, SpeechBubbleTagPosition.Right);
				while (!bubble.Dismissed)
				{
					yield return null;
				}
				VirtualCurrencyManager.AwardPendingGift(StatID.CurrencyGems);
				
				LoadSaveManager.SaveToDisk();

				bubble = (SpeechBubble)(Instantiate(tutorialBubblePrefab));
				bubble.Show("ID_GIFT_CURRENCY_FROM_DEVELOPER_02", bubblePosition, false, SpeechBubbleTagPosition.Right, SpeechBubbleTagPosition.Right);

				while (!bubble.Dismissed)
				{
					yield return null;
				}
			}

			if(SurvivalLevels.HasPendingPrize())
			{
				SurvivalLevels.ShowPrize();
				// Wait two frames because the pop might take a frame to register.
				yield return null;
				
				while(UIPopupMananger.IsShowingPopup)
				{
					yield return null;
				}
			}

			if(dailyStoreUpdated)
			{
				// Cleared before showing, so the popup appears once per store update even though
				// the loop repeats.
				dailyStoreUpdated = false;
				var popup = GenericPopup.GetInstance(UIMenuManager.StackOptions.Pop);
				popup.ShowPopupAndTranslate("ID_DAILY_BLUEPRINTS_UPDATED", "", 
											null, 
											"ID_GO_TO_STORE", () => 
											{
												StoreMenu.ShowStoreFocused(StoreSection.DailyBlueprints);
											}, true);
				
				yield return null;
				// The extra frame first lets the popup register. The wait also ends if the popup
				// reference becomes null.
				while (popup != null && !popup.Dismissed)
				{
					yield return null;
				}
			}
		}
	}

	/// <summary>
	/// Activation and transition-off events drive all setup and cleanup in this class.
	/// </summary>
	private void Awake()
	{
		menu = GetComponent<UIMenu>();
		menu.onActivated += OnTransitionOn;
		menu.onTransitionOff += OnTransitionOff;
	}
	
	private void OnEnable()
	{
		LoadSaveManager.onPostLoad += OnLoad;
	}
	
	private void OnDisable()
	{
		LoadSaveManager.onPostLoad -= OnLoad;
	}
	
	private void OnLoad()
	{
		// Ignores loads that happen before the first activation has built the elements.
		if(!initialised)
		{
			return;
		}

		if(itemElements == null)
		{
			return;
		}

		SortItems();
		ShowItems();
	}
	
	public void OnTransitionOff(UIMenuManager.TransitionType transition)
	{
		StopAllCoroutines();
		if(bubble != null)
		{
			bubble.ForceDismiss();
			bubble = null;
		}
	}
	
	private void SortItems()
	{
		if(itemElements == null)
		{
			return;
		}

		// Orders unlocked before locked (true compares above false, hence the negation), then by
		// ascending tier, required mission index and uiPriority. List.Sort is not stable, so fully
		// tied items may swap between sorts.
		itemElements.Sort
		(
			(x, y) =>
			{
				//Locked ones come last
				var comparison = x.WeaponItem.IsBlueprintUnlocked().CompareTo(y.WeaponItem.IsBlueprintUnlocked());
				if(comparison != 0)
				{
					return -comparison;
				}
				
				//Tier is more important than unlocking
				comparison = x.WeaponItem.tier.CompareTo(y.WeaponItem.tier);
				if(comparison != 0)
				{
					return comparison;
				}
				
				comparison = x.WeaponItem.missionRequired.LevelIndex.CompareTo(y.WeaponItem.missionRequired.LevelIndex);
				if(comparison != 0)
				{
					return comparison;
				}
				
				comparison = x.WeaponItem.uiPriority.CompareTo(y.WeaponItem.uiPriority);
				if(comparison != 0)
				{
					return comparison;
				}
				
				return 0;
			}
		);
		
		// Rebuilt from the sorted elements so the scrolling menu shows the same order.
		scrollingMenuItems.Clear();
		
		for(int i = 0; i < itemElements.Count; ++i)
		{
			scrollingMenuItems.Add(itemElements[i].menuElement);
		}
	}

	public void OnTransitionOn(UIMenuManager.TransitionType transition)
	{
		if(!BillingManager.IsReady)
		{
			BillingManager.InitializePurchasing();
		}

		// The result is kept for the gift coroutine, which shows the daily store popup.
		dailyStoreUpdated = DailyBlueprintItemsManager.UpdateDailyStore();
		
		scrollingMenu.setItemsAsAnchorPoints = true;
		
		if(!initialised)
		{
			// Called directly so the elements exist before sorting. The initialised guard makes
			// Unity's own later Start call do nothing.
			Start();
		}

		
		PodiumMenuBackground.TransitionToArmouryState();

		SortItems();
		ShowItems();
		
		//If we don't have a selected element, default to showing the currently equipped weapon
		bool anyInFocus = false;
		// Keeps an existing focus, so returning to the menu keeps the player's last choice.
		for(int i = 0; i < itemElements.Count; ++i)
		{
			if(itemElements[i].menuElement.InFocus)
			{
				anyInFocus = true;
				break;
			}
		}

		if(!anyInFocus)
		{
			InventoryItem equippedWeapon = LoadoutManager.EquippedWeapon;
			if(equippedWeapon != null)
			{
				for(int i = 0; i < itemElements.Count; ++i)
				{
					if(itemElements[i].WeaponItem.ItemId == equippedWeapon.ItemId)
					{
						itemElements[i].menuElement.Focus();
						break;
					}
				}
			}
		}

		// Runs last, after the carousel is set up and focused.
		AsyncArmouryOperations();
	}

	private void Start()
	{
		if(!initialised)
		{
			initialised = true;

			LoadoutManager.onWeaponChanged += OnWeaponChanged;
			
			scrollingMenuItems = new List<ScrollingMenuElement>();
			itemElements = new List<InventoryItemCarouselElement>();
			
			var weapons = LoadoutManager.weaponItems;
			for(int i = 0; i < weapons.Count; ++i)
			{
				// Each element is a pooled child of this menu and is left inactive here. Display
				// then hands it to the ScrollingMenu.
				InventoryItemCarouselElement newElement = ObjectPoolManager.InstantiatePooledChild<InventoryItemCarouselElement>(weaponCarouselElementPrefab, transform);

				newElement.Initialise(weapons[i]);
				
				scrollingMenuItems.Add(newElement.menuElement);
				itemElements.Add(newElement);

				newElement.gameObject.SetActive(false);
			}
			
			ShowItems();
		}
	}

	void OnWeaponChanged(bool newWeaponEffect)
	{
		if(Hero.GetHero() != null)
		{
			// The hero's weapon is swapped only when a hero exists.
			Hero.GetHero().ChangeWeaponFromPrefab(LoadoutManager.EquippedWeapon.ModifiedWeaponPrefab, newWeaponEffect);
		}
	}

	int GetIndex(List<InventoryItemCarouselElement> elements, WeaponItem item)
	{
		for (int i=0; i< elements.Count; i++)
		{
			if (elements[i].WeaponItem.ItemId == item.ItemId)
			{
				return i;
			}
		}

		// Falls back to the first element when the item is not found.
		return 0;
	}

	public void ShowItems()
	{
		int item = GetIndex(itemElements, LoadoutManager.EquippedWeapon);
		Display(scrollingMenuItems, item);
	}
	
	void StartMission()
	{
		if(bubble != null)
		{
			bubble.ForceDismiss();
			bubble = null;
		}
		
		if (RewardCaseManager.HasOpenableCase()) 
		{
			// The first reminder of each kind waits 0.5 s before appearing; later ones show
			// without delay.
			float delay = 0.5f;
			if (shownOpenMessage)
			{
				delay = 0;
			}
			shownOpenMessage = true;
			caseMessageDisplayed = 10;
			bubble = (SpeechBubble)(Instantiate(tutorialBubblePrefab));
			bubble.Show("ID_CASE_AVAILABLE_TO_OPEN", bubblePosition, false, SpeechBubbleTagPosition.Right, SpeechBubbleTagPosition.Right, PopupAvatarType.Default, delay, true);

		} 
		else if (!RewardCaseManager.HasUnlockingCase () && RewardCaseManager.HasLockedCase ()) 
		{
			float delay = 0.5f;
			if (shownUnlockMessage)
			{
				delay = 0;
			}
			shownUnlockMessage = true;
			caseMessageDisplayed = 4;
			bubble = (SpeechBubble)(Instantiate(tutorialBubblePrefab));
			bubble.Show("ID_CASE_AVAILABLE_TO_UNLOCK", bubblePosition, false, SpeechBubbleTagPosition.Right, SpeechBubbleTagPosition.Right, PopupAvatarType.Default, delay, true);
		}
		else
		{
			UIFlowController.ShowGameModeMenu();
		}
	}

	public void TryStartMission()
	{
		// Each press counts down. For example, after the openable-case message sets 10, the next
		// nine presses go straight to the game mode menu. The tenth press checks the cases again.
		caseMessageDisplayed--;
		if (caseMessageDisplayed <= 0) 
		{
			// && binds tighter than ||, so this matches exactly the two cases that StartMission
			// handles with a bubble.
			if (RewardCaseManager.HasOpenableCase () || !RewardCaseManager.HasUnlockingCase () && RewardCaseManager.HasLockedCase ()) 
			{
				StartMission ();
			} 
			else
			{
				UIFlowController.ShowGameModeMenu();
			}
		}
		else
		{
			UIFlowController.ShowGameModeMenu();
		}
	}


	public void Display(List<ScrollingMenuElement> elements, int selected)
	{
		scrollingMenu.HideElements();
		scrollingMenu.Initialise(elements);
		
		// selected must index into elements, because elements[selected] is read directly.
		scrollingMenu.SetPositionToElement(elements[selected]);
		scrollingMenu.CenterOnElement(elements[selected]);
	}
	
	public void ShowCostumeMenu()
	{
		UIMenuManager.GetInstance().TransitionToMenu("CostumeMenu", UIMenuManager.TransitionType.Forward, UIMenuManager.StackOptions.Push);
		// The menu object is fetched after the transition starts and then told to display its
		// contents.
		UIMenuManager.GetInstance().GetMenu("CostumeMenu").GetComponent<CostumeMenu>().DisplayCostumeMenu();
	}
}
