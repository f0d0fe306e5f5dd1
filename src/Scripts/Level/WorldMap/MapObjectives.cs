/*
 * Drives the slide-out goals panel on the world map. It copies the current objectives from
 * MissionObjectivesManager into goalUiElements, tracks a single static hint objective, and sells a
 * reroll of incomplete goals for coins. GoalCompleteSequence ticks off newly completed goals and,
 * when the whole set is done, pays a gem prize and brings in new objectives. OnEnable does the
 * full refresh and is called again from Start, from onGoalChanged and after a new set is chosen.
 * The static SequenceActive flag keeps sequences from overlapping and blocks toggling and rerolls
 * while one runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TMPro;

public class MapObjectives : MonoBehaviour
{
	public ObjectiveUIElement[] goalUiElements;
	public Animator animator;
	public TextMeshPro objectiveCounter;
	public TextMeshPro rerollButtonText;
	public GameObject rerollButton;
	public CaseMenuItemSimple prize;
	public TextMeshPro prizeText;
	public Coin xpToken;
	public Coin gemToken;

	public SoundEffectDefinition gemPrizeAwardSound;

	bool panelOn = false; // default starting state
	public SoundEffectDefinition goalsCompleteSound;
	public SoundEffectDefinition slideOnSound;
	public SoundEffectDefinition slideOffSound;
	public SoundEffectDefinition rerollSound;
	public SoundEffectDefinition allGoalsCompleteSound;
	public float mapCameraMoveScalar;

	/// <summary>
	/// This field is static, so every panel and IsHintActive share the same hint.
	/// </summary>
	public static Objective hintObjective;
	public static System.Action<Objective> onHintObjectiveChanged;

	/// <summary>
	/// A repeated value returns early without raising the event. Otherwise every element's hint
	/// marker is set to match, and listeners receive the new objective, or null when the hint is
	/// cleared.
	/// </summary>
	void SetHintObjective(Objective objective)
	{
		if (hintObjective == objective)
		{
			return;
		}
		hintObjective = objective;

		for (int i = 0; i < goalUiElements.Length; i++)
		{
			goalUiElements[i].ActivateHint(hintObjective != null && hintObjective == goalUiElements[i].DisplayedObjective);
		}

		if (onHintObjectiveChanged != null)
		{
			onHintObjectiveChanged(hintObjective);
		}
	}

	public void HideHint()
	{
		SetHintObjective(null);
	}

	/// <summary>
	/// The local variable shadows the static field. An out-of-range index, an empty slot or a
	/// completed goal leaves it null, so the hint is cleared.
	/// </summary>
	public void Hint(int index)
	{
		Objective hintObjective = null;
		for (int i = 0; i < goalUiElements.Length; i++)
		{
			if (i == index && goalUiElements[i].DisplayedObjective != null && !goalUiElements[i].DisplayedObjective.IsComplete)
			{
				goalUiElements[i].ActivateHint(true);
				hintObjective = goalUiElements[i].DisplayedObjective;
			}
			else
			{
				goalUiElements[i].ActivateHint(false);
			}
		}

		SetHintObjective(hintObjective);
	}

	/// <summary>
	/// This is true only for a hint whose objective is still active and whose IsObjectiveMission
	/// matches the given level.
	/// </summary>
	public static bool IsHintActive(LevelDefinition levelDefinition)
	{
		if (hintObjective == null || !hintObjective.IsActive) {
			return false;
		}
		return hintObjective.IsObjectiveMission(levelDefinition);
	}

	public void PlayCompleteSound()
	{
		SoundEffectManager.PlayUISound(allGoalsCompleteSound);
	}

	/// <summary>
	/// Taps are ignored while a goal sequence is running, so the sequence's own SlideOn is not
	/// undone.
	/// </summary>
	public void ToggleSlideOnOff()
	{
		if (SequenceActive)
		{
			return;
		}
		if (panelOn)
		{
			SlideOff();
		}
		else
		{
			SlideOn();
		}
	}

	public void SlideOn()
	{
		SoundEffectManager.PlayUISound(slideOnSound);
		animator.CrossFade("SlideOn", 0.1f);
		panelOn = true;
	}

	public void SlideOff()
	{
		SoundEffectManager.PlayUISound(slideOffSound);
		animator.CrossFade("SlideOff", 0.1f);
		panelOn = false;
	}

	const StatID rerollCurrency = StatID.CurrencyCoins;
	const int rerollPricePerGoal = 100;

	/// <summary>
	/// Each incomplete goal in play adds 100 coins. For example, three goals with one complete cost
	/// 200.
	/// </summary>
	int GetRerollPrice()
	{
		List<Objective> goalsInPlay = MissionObjectivesManager.GetCurrentObjectives();
		int rerollPrice = 0;
		for (int i = 0; i < goalsInPlay.Count; i++)
		{
			if (!goalsInPlay[i].IsComplete)
			{
				rerollPrice += rerollPricePerGoal;
			}
		}
		return rerollPrice;
	}

	/// <summary>
	/// A confirmation popup shows the price, and RerollPurchase runs only if the player accepts.
	/// </summary>
	public void RerollGoalsPressed()
	{
		if (SequenceActive)
		{
			return;
		}
		// bail if no goals were rerollable anyway
		if (!MissionObjectivesManager.HasObjectivesToReroll())
		{
			return;
		}

		string bodyText = LocalisationManager.GetLocalisedString("ID_REROLL_POPUP_OPTION",
			VirtualCurrencyManager.GetCurrencyIconValue(StatID.CurrencyCoins, GetRerollPrice(), "#,##0"));
		GenericPopup.GetInstance(UIMenuManager.StackOptions.Pop).ShowPopupAndTranslate("ID_REROLL_ITEM_HELP_POPUP", "",
			null,
			bodyText,
			RerollPurchase);
	}

	/// <summary>
	/// The price is worked out again at purchase time, not taken from the popup text.
	/// </summary>
	void RerollPurchase()
	{
		string purchaseTitleText = LocalisationManager.GetLocalisedString("ID_REROLL_INFO",
			LocalisationManager.GetLocalisedString("ID_REROLL_ITEM_NAME"));

		VirtualCurrencyManager.TryPurchaseWithVirtualCurrency(StatID.CurrencyCoins, GetRerollPrice(), "rerollObjectives",
			purchaseTitleText, RerollPurchaseResult);
	}

	/// <summary>
	/// A failed purchase changes nothing here. On success the hint is cleared before the reroll, so
	/// no element keeps a hint for a goal that was replaced.
	/// </summary>
	void RerollPurchaseResult(bool success, string error)
	{
		if (success)
		{
			SetHintObjective(null);
			MissionObjectivesManager.RerollIncompleteObjectives();
			animator.Play("Rerolled", 0, 0);
			SoundEffectManager.PlayUISound(rerollSound);
		}
	}

	void SetRerollText()
	{
		rerollButtonText.SetText(VirtualCurrencyManager.GetCurrencyIconValue(StatID.CurrencyCoins, GetRerollPrice(), "#,##0"));
	}

	int defaultLayer;

	/// <summary>
	/// This stores the layer from the scene so OnEnable can restore it after switching to
	/// "Disabled".
	/// </summary>
	void Awake()
	{
		defaultLayer = gameObject.layer;
	}

	bool started;

	/// <summary>
	/// OnEnable returns early until Start has set this flag, so the first refresh runs here, once
	/// the other objects have woken.
	/// </summary>
	void Start()
	{
		started = true;
		OnEnable();
	}

	/// <summary>
	/// With no current objectives the whole panel goes to the "Disabled" layer. The animator snaps
	/// to the panel's remembered on or off state. A completed hint is cleared, and each slot shows
	/// the objective at its index; extra slots are hidden through DisplayObjective(null).
	/// </summary>
	public void OnEnable()
	{
		if (!started)
		{
			return;
		}

		if (MissionObjectivesManager.GetCurrentObjectives().Count <= 0)
		{
			gameObject.SetLayerRecursively(LayerMask.NameToLayer("Disabled"));
		}
		else
		{
			gameObject.SetLayerRecursively(defaultLayer);
		}

		if (panelOn)
		{
			animator.Play("SnapOn", 0, 0);
		}
		else
		{
			animator.Play("SnapOff", 0, 0);
		}

		List<Objective> currentObjectives = MissionObjectivesManager.GetCurrentObjectives();

		if (hintObjective != null && hintObjective.IsComplete)
		{
			SetHintObjective(null);
		}

		for (int i = 0; i < goalUiElements.Length; i++)
		{
			if (i < currentObjectives.Count)
			{
				goalUiElements[i].DisplayObjective(currentObjectives[i]);
				if (hintObjective == currentObjectives[i])
				{
					goalUiElements[i].ActivateHint(true);
				}
			}
			else
			{
				goalUiElements[i].DisplayObjective(null);
			}
		}

		prizeText.SetText(VirtualCurrencyManager.GetCurrencyIconValue(StatID.CurrencyGems, ObjectiveSetPrize, "#,##0"));
		rerollButton.SetActive(MissionObjectivesManager.HasObjectivesToReroll());
		SetRerollText();
		UpdateCounter();
		// OnEnable runs many times, so this flag keeps onGoalChanged subscribed only once until
		// OnDisable removes it.
		if (!registered)
		{
			registered = true;
			MissionObjectivesManager.onGoalChanged += OnGoalChanged;
		}
	}

	void UpdateCounter()
	{
		// This shows completed over total with the slash part smaller. For example, 2 of 3 renders
		// as 2 followed by a smaller /3.
		objectiveCounter.SetText("{0}<size=-0.5>/{1}</size>", MissionObjectivesManager.ObjectivesCompletedCount, MissionObjectivesManager.ObjectivesCount);
	}

	void OnDisable()
	{
		if (registered)
		{
			registered = false;
			MissionObjectivesManager.onGoalChanged -= OnGoalChanged;
		}
		// Stopping coroutines partway through a sequence would leave the static flag set, so it is
		// reset here; otherwise every later sequence would wait forever.
		if (SequenceActive)
		{
			StopAllCoroutines();
			SequenceActive = false;
		}
	}

	void OnGoalChanged()
	{
		OnEnable();
		SetRerollText();
		UpdateCounter();
	}

	const int ObjectiveSetPrize = 3;
	bool registered = false;
	// stops double starting of sequence, and proccing while another process, such as rerolling is occurring
	public static bool SequenceActive = false;

	/// <summary>
	/// The sequence first waits for any other running sequence to finish. If any slot is pending,
	/// it slides the panel on and then awards each pending slot in turn. If every current goal is
	/// complete, it also pays the set prize and loads new objectives.
	/// </summary>
	public IEnumerator GoalCompleteSequence()
	{
		while (SequenceActive)
		{
			yield return null;
		}

		SequenceActive = true;

		SoundEffectDefinition.ResetClipSelection(goalsCompleteSound);
		bool anyReadyToComplete = false;
		for (int i = 0; i < goalUiElements.Length; i++)
		{
			if (goalUiElements[i].DisplayedObjective != null &&
				goalUiElements[i].pendingCompleteAnimation)
			{
				anyReadyToComplete = true;
				break;
			}
		}
		float delay;
		if (anyReadyToComplete == true)
		{
			// slide on if not on already
			if (!panelOn)
			{
				SlideOn();
				// A zero-length Update moves the animator into the new state, so the state info
				// gives the slide clip's length; the wait uses unscaled time.
				animator.Update(0.0f);
				delay = animator.GetCurrentAnimatorStateInfo(0).length;
				while (delay > 0.0f)
				{
					delay -= Time.unscaledDeltaTime;
					yield return null;
				}
			}

			for (int i = 0; i < goalUiElements.Length; i++)
			{
				// Only pending slots are awarded, but the counter update, the 0.2 second pause and
				// the tally wait run for every slot.
				if (goalUiElements[i].pendingCompleteAnimation)
				{
					HeroRatingManager.AddPendingGoalRating();
					SoundEffectManager.PlayUISound(goalsCompleteSound);
					goalUiElements[i].DisplayCompleted();
					xpToken.SpawnCoins(CoinTweenTarget.HeroRatingTweenTarget, goalUiElements[i].xpSpawn.position,
						5, 0.05f,  true,
						UIMenuManager.UICamera);
				}
				UpdateCounter();
				delay = 0.2f;
				while (delay > 0.0f)
				{
					delay -= Time.unscaledDeltaTime;
					yield return null;
				}

				// Yielding on StartCoroutine holds this sequence until the hero rating tally has
				// finished.
				yield return StartCoroutine(HeroRatingManager.StartTally());
			}
		}

		if (MissionObjectivesManager.CurrentGoalsComplete())
		{
			float delayOn;
			SetHintObjective(null);
			if (!panelOn)
			{
				SlideOn();
				animator.Update(0.0f);
				delayOn = animator.GetCurrentAnimatorStateInfo(0).length;
				while (delayOn > 0.0f)
				{
					delayOn -= Time.unscaledDeltaTime;
					yield return null;
				}
			}
			animator.Play("ObjectivesComplete", 0, 0);
			animator.Update(0.0f);
			delay = animator.GetCurrentAnimatorStateInfo(0).length;
			while (delay > 0.0f)
			{
				delay -= Time.unscaledDeltaTime;
				yield return null;
			}

			// The prize label is emptied as the gem coins fly out from its position.
			prizeText.SetText("");
			gemToken.SpawnCoins(CoinTweenTarget.ArmouryGemTweenTarget, prizeText.transform.position,
				ObjectiveSetPrize, 0.05f, true,
				UIMenuManager.UICamera);
			SoundEffectManager.PlayUISound(gemPrizeAwardSound);
			delay = 0.1f;
			animator.Play("PrizeSlideOff", 0, 0);
			animator.Update(0.0f);
			// This is the time left after the 0.1 second wait. For example, a 1.5 second clip
			// leaves 1.4 seconds after the gems are credited.
			float animationDelay = animator.GetCurrentAnimatorStateInfo(0).length - delay;
			while (delay > 0.0f)
			{
				delay -= Time.unscaledDeltaTime;
				yield return null;
			}

			// should all be effectively instant now.
			VirtualCurrencyManager.SourceCurrency(StatID.CurrencyGems, ObjectiveSetPrize,
				VirtualCurrencyManager.VirutalCurrencySourceType.Objective);

			// wait before bringing new objectives in, even though the visuals done are well before end of anim.
			while (animationDelay > 0.0f)
			{
				animationDelay -= Time.unscaledDeltaTime;
				yield return null;
			}

			// New objectives are chosen and saved before OnEnable refreshes the slots, and they
			// only slide in if the new set is not empty.
			MissionObjectivesManager.SelectNewObjectives();
			LoadSaveManager.Save();
			OnEnable();
			if (MissionObjectivesManager.GetCurrentObjectives().Count > 0)
			{
				SoundEffectManager.PlayUISound(slideOnSound);
				animator.Play("ObjectivesSlideOn", 0, 0);
			}
		}

		// The flag is released on every path through the sequence, including when nothing was
		// pending.
		SequenceActive = false;
	}
}
