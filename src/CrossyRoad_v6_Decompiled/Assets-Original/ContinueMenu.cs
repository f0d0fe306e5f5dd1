/*
 * Runs the revive countdown shown after the hero dies. StartCountDown either begins the story-mode
 * revive tutorial, which offers a free revive with no timer, or starts a per-second CountDown
 * coroutine that ends in GameOverSequence unless the player revives. Revives come from
 * BuyRevivePressed (free, or paid in gems or energy depending on the energy mode) or from a
 * rewarded video, and every successful path ends in Continue. The shared flags gameOver and
 * counterPaused gate these paths: gameOver blocks late revives, and counterPaused freezes the
 * timer while a purchase or ad is pending.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class ContinueMenu : MonoBehaviour
{
	public TextMeshPro counter;

	public TextMeshPro buttonText;

	public TextMeshPro buttonText2;

	public Material timerLowMaterial;

	public AnimationCurve scaleCurve;

	/// <summary>
	/// Captured in Awake; CountDown scales the counter from it and GameOverSequence restores it.
	/// </summary>
	private float initalFontSize;

	public AudioClip heartBeatSound;

	public AudioClip gameOverSound;

	public SoundEffectDefinition reviveSound;

	public GameObject adNotifier;

	public Animator Animator;

	public AnimationClip gameOverAnimation;

	public TextMeshPro proTipText;

	public GameObject freeReviveButton;

	public GameObject paidReviveButtons;

	public GameObject adWatchButton;

	public GameObject adWatchButtonNoAd;

	public GameObject newAddFreeButton;

	public GameObject originContinueButton;

	private Vector3 bubblePosition = new Vector3(0.5f, 0.6f, 0f);

	private Material defaultMaterial;

	private bool gameOver;

	private int revives;

	/// <summary>
	/// Counts successful purchased revives since the last level start and raises each later revive
	/// cost.
	/// </summary>
	private int paidRevives;

	private int baseCost = 2;

	public SpeechBubble bubblePrefab;

	private SpeechBubble bubble;

	private bool tutorialComplete;

	private Hero hero;

	private bool started;

	private bool counterPaused;

	private float timer;

	private int incrementalCost;

	public static string ProTipId { get; set; }

	private void TutorialStart()
	{
		if (GameModeController.SelectedMode != GameMode.Story || tutorialComplete)
		{
			return;
		}
		// Subscribes only when no hero is cached yet, so TutorialEnd is hooked once and fires on
		// the next respawn.
		if (hero == null)
		{
			hero = Hero.GetHero();
			if (hero != null)
			{
				hero.onRespawn += TutorialEnd;
			}
		}
		TutorialManager.MarkTutorialStart("TUTORIAL_REVIVE");
		SetFreeButtonState(st: true);
		// Any earlier bubble is dismissed first so only one tutorial bubble is on screen.
		if (bubble != null)
		{
			bubble.ForceDismiss();
			bubble = null;
		}
		bubble = Object.Instantiate(bubblePrefab);
		bubble.Show("ID_TUTORIAL_REVIVE_01", bubblePosition, showTag: false, SpeechBubbleTagPosition.Right, SpeechBubbleTagPosition.Right);
	}

	private void TutorialEnd()
	{
		if (!tutorialComplete && !(hero == null))
		{
			hero.onRespawn -= TutorialEnd;
			// Runs on the menu manager rather than this component, so it keeps going after
			// Continue pops this menu.
			UIMenuManager.GetInstance().StartCoroutine(TutorialEndCoroutine());
		}
	}

	private IEnumerator TutorialEndCoroutine()
	{
		Hero hero = Hero.GetHero();
		if (hero != null)
		{
			// Waits past the respawn before pausing time and showing the second bubble; time scale
			// returns to 1 only after the player dismisses it.
			yield return new WaitForSeconds(hero.RespawnTime + 0.1f);
			if (hero != null)
			{
				TimeController.BlendToTimeScale(0f, 0.3f);
				if (bubble != null)
				{
					bubble.ForceDismiss();
					bubble = null;
				}
				bubble = Object.Instantiate(bubblePrefab);
				string str = LocalisationManager.InsertValueString(LocalisationManager.GetLocalisedString("ID_TUTORIAL_REVIVE_02"), LocalisationManager.GetPluralString(hero.GetComponentInChildren<RoboMayhem>().duration, "PLURAL_SECOND"));
				bubble.Show(str, bubblePosition, showTag: false, SpeechBubbleTagPosition.Right, SpeechBubbleTagPosition.Right, PopupAvatarType.Default, 1f);
				while (!bubble.Dismissed)
				{
					yield return null;
				}
				TimeController.BlendToTimeScale(1f, 0.3f);
			}
		}
		// Marked complete even when no hero was found, so the tutorial is not offered again.
		TutorialManager.MarkTutorialComplete("TUTORIAL_REVIVE");
		tutorialComplete = true;
		Debug.Log("tutorial end1");
	}

	private void Awake()
	{
		LevelController.onLevelStart += ResetRevives;
		defaultMaterial = counter.renderer.material;
		initalFontSize = counter.fontSize;
	}

	private void OnDestroy()
	{
		LevelController.onLevelStart -= ResetRevives;
	}

	private void ResetRevives()
	{
		revives = 0;
		paidRevives = 0;
	}

	private string PlacementId
	{
		get
		{
			if (EnergyManager.EnergyMode == EnergyMode.NoEnergy)
			{
				return "freeRevive";
			}
			return "reviveEnergy";
		}
	}

	private void Start()
	{
		started = true;
		// The first OnEnable runs before Start, while started is still false, so Start repeats it
		// to subscribe once and refresh the ad notifier.
		OnEnable();
	}

	private void OnEnable()
	{
		if (started)
		{
			AdManager.onRewardedVideoAdChanged += OnRewardedVideoAdChanged;
			OnRewardedVideoAdChanged();
		}
	}

	private void OnDisable()
	{
		AdManager.onRewardedVideoAdChanged -= OnRewardedVideoAdChanged;
	}

	private bool VideoWatchReviveAvailable()
	{
		if (EnergyManager.EnergyMode == EnergyMode.NoEnergy)
		{
			return AdManager.HasRewardedVideoReady(PlacementId);
		}
		// In energy mode an ad is offered only when a nonzero cost can't be afforded; for example,
		// cost 2 with 1 energy and a ready video gives true.
		return GetReviveCost() > VirtualCurrencyManager.GetTotal(GetReviveCurrency()) && GetReviveCost() != 0 && AdManager.HasRewardedVideoReady(PlacementId);
	}

	private void OnRewardedVideoAdChanged()
	{
		bool active = VideoWatchReviveAvailable();
		if (adNotifier != null)
		{
			adNotifier.SetActive(active);
		}
		if (adWatchButton != null)
		{
			adWatchButton.SetActive(true);
		}
	}

	private void SetButtons()
	{
		bool flag = GetReviveCost() == 0;
		freeReviveButton.SetActive(flag);
		paidReviveButtons.SetActive(!flag);
	}

	private void SetFreeButtonState(bool st)
	{
		newAddFreeButton.SetActive(st);
		originContinueButton.SetActive(!st);
	}

	public void StartCountDown()
	{
		// Recomputed on every countdown, so GetReviveCost and the button text see the current
		// tutorial state.
		tutorialComplete = TutorialManager.TutorialLevelActive || UnlockablesManager.IsUnlocked("TUTORIAL_REVIVE");
		buttonText.text = ButtonText();
		buttonText2.text = ButtonText();
		proTipText.text = LocalisationManager.GetLocalisedString(ProTipId);
		gameOver = false;
		counter.renderer.material = defaultMaterial;
		// Stops any earlier countdown or game-over coroutine so a restarted countdown never runs
		// two timers.
		StopAllCoroutines();
		counterPaused = false;
		SetButtons();
		if (!tutorialComplete || TutorialManager.TutorialLevelActive)
		{
			TutorialStart();
			counter.text = "";
		}
		else
		{
			StartCoroutine(CountDown(GameModeController.GetSelectedGameModeDefinition().continueTimerDuration));
			SetFreeButtonState(st: false);
		}
	}

	private IEnumerator CountDown(int count)
	{
		int startCount = count;
		// Shows count+1 ticks; a duration of 5 shows 5 down to 0, and the last tick lasts 1.5 s in
		// the low-timer material.
		while (count >= 0)
		{
			float timerStart = 1f;
			if (count == 0)
			{
				timerStart += 0.5f;
				counter.renderer.material = timerLowMaterial;
			}
			SoundEffectManager.PlayUISound(heartBeatSound);
			counter.text = ToStringExtensions.ToStringLookup(count, "");
			timer = timerStart;
			while (timer > 0f)
			{
				if (!counterPaused && UIPopupMananger.GetInstance().GetCurrentMenu() == null)
				{
					timer -= TimeController.deltaRealtime;
					// value runs from 0 to 1 across the tick, driving the font size through
					// scaleCurve.
					float value = Mathf.Lerp(1f, 0f, timer / timerStart);
					counter.fontSize = initalFontSize * scaleCurve.Evaluate(value);
				}
				else if (UIPopupMananger.GetInstance().GetCurrentMenu() != null)
				{
					// A popup cuts the tick and sets count so that, after the count-- below, the
					// countdown restarts at its full duration once the popup closes.
					timer = 0f;
					count = startCount + 1;
					while (UIPopupMananger.GetInstance().GetCurrentMenu() != null)
					{
						yield return null;
					}
				}
				yield return null;
			}
			// Under the soak test the revive is bought automatically near the end.
			if (count <= 2 && DebugSoakTest.IsEnabled && !LevelController.CurrentLevel.IsComplete)
			{
				BuyRevivePressed();
			}
			count--;
		}
		gameOver = true;
		yield return StartCoroutine(GameOverSequence());
	}

	public void SpeedUpCountDown()
	{
		// Ends only the current tick; ignored while a purchase or ad holds the counter paused.
		if (!DebugSoakTest.IsEnabled && !counterPaused && timer > 0f)
		{
			timer = 0f;
		}
	}

	private IEnumerator GameOverSequence()
	{
		ProTipId = "";
		counter.fontSize = initalFontSize;
		counter.text = LocalisationManager.GetLocalisedString("ID_GAME_OVER");
		float delay = 0.2f;
		// Delays are counted in real time, so the sequence also advances while the game's time
		// scale is 0.
		while (delay > 0f)
		{
			delay -= TimeController.deltaRealtime;
			yield return null;
		}
		Animator.Play(gameOverAnimation.name, 0, 0f);
		float soundDelay = 0.3f;
		delay = soundDelay;
		while (delay > 0f)
		{
			delay -= TimeController.deltaRealtime;
			yield return null;
		}
		SoundEffectManager.PlayUISound(gameOverSound);
		// Time left in the animation after the sound, plus 0.2 s; a 1.0 s clip gives 0.9 s.
		delay = gameOverAnimation.length - soundDelay + 0.2f;
		while (delay > 0f)
		{
			delay -= TimeController.deltaRealtime;
			yield return null;
		}
		GameModeController.OnDidNotContinue();
	}

	private int GetReviveCost()
	{
		// Revives are free while the tutorial is unfinished or a tutorial level is active.
		if (!tutorialComplete || TutorialManager.TutorialLevelActive)
		{
			Debug.Log("GetReviveCost");
			return 0;
		}
		if (EnergyManager.EnergyMode == EnergyMode.NoEnergy)
		{
			// After two purchased revives in no-energy mode this costs 2 + 2 = 4 gems.
			return baseCost + paidRevives;
		}
		return baseCost + paidRevives * incrementalCost;
	}

	private StatID GetReviveCurrency()
	{
		if (EnergyManager.EnergyMode == EnergyMode.NoEnergy)
		{
			return StatID.CurrencyGems;
		}
		return StatID.CurrencyEnergy;
	}

	private string ButtonText()
	{
		int reviveCost = GetReviveCost();
		if (reviveCost == 0)
		{
			return LocalisationManager.GetLocalisedString("ID_FREE_REVIVE");
		}
		return LocalisationManager.GetLocalisedString("ID_REVIVE", VirtualCurrencyManager.GetCurrencyIconValue(GetReviveCurrency(), reviveCost));
	}

	public void BuyRevivePressed()
	{
		// Revives are refused once the countdown has run out.
		if (gameOver)
		{
			return;
		}
		counterPaused = true;
		if (GetReviveCost() == 0)
		{
			Continue();
			return;
		}
		string text = LocalisationManager.InsertValueString(LocalisationManager.GetLocalisedString("[ID_PURCHASE_REVIVE_INFO]"));
		// ContinuePurchaseResult receives the outcome and either revives or restarts the
		// countdown.
		VirtualCurrencyManager.TryPurchaseWithVirtualCurrency(GetReviveCurrency(), GetReviveCost(), "revive", text, ContinuePurchaseResult, autoPurchaseIfShortfallResolved: true, PlacementId);
	}

	public void TryWatchReviveAd()
	{
		counterPaused = true;
		// A reward revives; the other two callbacks restart the countdown.
		AdManager.ShowRewardedVideo(PlacementId, Continue, RestartCountDown, RestartCountDown);
		Syvovio.GDT.GDTYodo1SDK.Instance.AnalyzeForAD("复活广告");
	}

	private void Continue()
	{
		ProTipId = "";
		counterPaused = false;
		revives++;
		Objective.TriggerObjectiveEvent("HeroRevive");
		// Stops the countdown so it can't reach game over after the revive.
		StopAllCoroutines();
		counter.text = "";
		SoundEffectManager.Play(reviveSound);
		Hero.GetHero().ArmourController.ResetArmour();
		HeroMovementStateTrigger.TriggerCheckpoint();
		UIMenuManager.GetInstance().PopTransitionMenu(UIMenuManager.TransitionType.Back);
	}

	private void RestartCountDown()
	{
		// Waits until no popup is open before restarting, so the countdown doesn't begin behind a
		// purchase or ad popup.
		StartCoroutine(WaitForPopupClose(StartCountDown));
	}

	private IEnumerator WaitForPopupClose(System.Action action)
	{
		while (UIPopupMananger.GetInstance().GetCurrentMenu() != null)
		{
			yield return null;
		}
		action.Invoke();
	}

	private void ContinuePurchaseResult(bool success, string error)
	{
		// A purchase that succeeds after game over neither counts nor revives.
		if (success && !gameOver)
		{
			paidRevives++;
			Continue();
		}
		else if (!success)
		{
			RestartCountDown();
		}
	}

	public void GameOver()
	{
		// Guards against running the sequence twice when it has already started.
		if (!gameOver)
		{
			gameOver = true;
			StopAllCoroutines();
			StartCoroutine(GameOverSequence());
		}
	}
}
