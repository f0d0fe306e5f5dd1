/*
 * Runs the end-of-mission results screen as a chain of coroutines. Tally picks a path by game
 * mode: story runs the medal phase and then the rewards phase, and survival records the high score
 * and then runs the rewards phase. Each phase animates StatCounter values frame by frame from
 * Time.time, plays counter sounds whose pitch rises with progress, and waits on static flags that
 * the button handlers ContinuePressed, RewardDoublerClicked and DoublerNoThanksPressed set. The
 * rewards phase counts up coins, gems and score, may offer a rewarded video that triples them,
 * banks currency, and then feeds the score into the mayhem meter to earn cases, with any leftover
 * going into a coin meter capped at 50000 that pays out coins. Awake must run before Tally because
 * it fetches every counter and builds the bar material.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using Syvovio.GDT;

/// <summary>
///  Controls the tallying of metda and scores and rewards
/// </summary>
public class TallyScreen : MonoBehaviour
{
    #region PUBLIC MEMBERS ////////////////////////////////////////////////////

    public UIMenu menu;
    public GameObject scoresPanel;
    public GameObject rewardsPanel;
    public GameObject rewardsDoubledObject;
    public GameObject xpPanelObject;  // xp stuff visibilty linked to this object
    public GameObject xpPrizeObject;  // object that sits over the case panel to show that a case was earned
    public GameObject mayhemCoinsObject;  // mayhem coins stuff visibilty linked to this object
    public UIElement doublerButton;
    public UIElement noThanksButton;
    public UIElement continueButton;
    /// <summary>
    /// Played through Animator.Play with a clip's name, so each clip name must match a state name
    /// in this animator.
    /// </summary>
    public Animator animator;
    public AnimationClip rewardsOn;
    public AnimationClip rewardsOff;
    /// <summary>
    /// May be left empty. When it is null the tripling step skips the animation and waits zero
    /// seconds.
    /// </summary>
    public AnimationClip rewardsDoubledAnimation;
    /// <summary>
    /// Must be assigned, because its name picks the state to play and its length sets how long the
    /// medal phase waits after a new best.
    /// </summary>
    public AnimationClip highScoreAnimation;
    /// <summary>
    /// Minimum seconds between counter tick sounds. At 0.1 a counter that changes every frame ticks
    /// at most about ten times a second.
    /// </summary>
    public float tallyScoreSoundInterval = 0.1f;
    public float tallyCoinSoundInterval = 0.1f;

    [Space]
    [SoundDefinition]
    public Object scoresOnSound;
    /// <summary>
    /// Emitter object for the score and mayhem tick sounds. Coin and gem sounds use
    /// coinCounterSoundObject instead.
    /// </summary>
    public GameObject scoreCounterSoundObject;
    public SoundEffectDefinition tallyScoreSound;

    public GameObject coinCounterSoundObject;
    public SoundEffectDefinition tallyCoinSound;
    public SoundEffectDefinition tallyGemSound;
    public SoundEffectDefinition earnCoinSound;
    public SoundEffectDefinition earnGemSound;

    [SoundDefinition]
    public Object missionBestSound;
    /// <summary>
    /// Awake hands this to each medal, and TallyMedals resets its clip selection before the medals
    /// start filling.
    /// </summary>
    public SoundEffectDefinition medalSound;

    [Space]
    [SoundDefinition]
    public Object continueButtonOnSound;
    public Object continueButtonPressedSound;

    [Space]
    [SoundDefinition]
    public Object tallyCoinsSound;

    [Space]
    [SoundDefinition]
    public Object doubleButtonOnSound;
    [SoundDefinition] public Object noThanksClickedSound;
    [SoundDefinition] public Object doublerSound;

    [Space]
    public SoundEffectDefinition xpChargeSound;
    [SoundDefinition] public Object xpCounterOnSound;
    [SoundDefinition] public Object xpLevelUpSound;
    [Space]
    public SharedParticleEmitter levelUpXPReachedParticles;



    /// <summary>
    /// Filled in order. Medal 2 only advances once the score reaches target 1, and medal 3 only
    /// once it reaches target 2.
    /// </summary>
    public TallyStar medal1;
    public TallyStar medal2;
    public TallyStar medal3;


    /// <summary>
    /// Spawned at a medal's position each time a medal is newly reached during the tally, together
    /// with one extra gem.
    /// </summary>
    public GameObject gemMedalRewardIcon;
    /// <summary>
    /// Run totals. TallyMedals adds one gem per newly earned medal, and TallyRewards reads both
    /// values as the base amounts to bank.
    /// </summary>
    private StatCounter levelCoinsCounter;
    private StatCounter levelGemsCounter;
    private StatCounter levelMayhemCounter;
    private StatCounter scoreCounter;
    /// <summary>
    /// Score value animated on screen. Each phase resets it to zero before counting.
    /// </summary>
    private StatCounter tallyLevelScoreCounter;
    /// <summary>
    /// Score shown under the heading. It is either the level's high score or its next target, and
    /// it is refreshed after a new best.
    /// </summary>
    private StatCounter targetScoreCounter;
    /// <summary>
    /// Saved progress of the coin meter, from 0 up to 50000. Awake registers it for saving with the
    /// Max merge method.
    /// </summary>
    private StatCounter coinsMayhemMeterCounter;

    public TextMeshPro highScoreHeading;

    #region Tallies

    /// <summary>
    /// On-screen coin and gem amounts. They count up from zero, may triple, and then count back
    /// down to zero as they are banked.
    /// </summary>
    private StatCounter tallyLevelCoinCounter;
    private StatCounter tallyLevelGemsCounter;

    #endregion Tallies

    #region Renderers
    public Transform xpBarFill;
    public SharedParticleEmitter particles;
    public TextMeshPro xpBarText;
    /// <summary>
    /// Material built in Awake and shared by both bar renderers.
    /// </summary>
    private Material xpBarFillMaterial;
    public Renderer xpBarFillRenderer;

    public Transform mayhemCoinsFill;
    public SharedParticleEmitter mayhemCoinsParticles;
    public TextMeshPro mayhemCoinsText;
    /// <summary>
    /// Source of the coin bursts that fly to the armoury coin target whenever the coin meter pays
    /// out.
    /// </summary>
    public Coin coinPrefab;
    public Transform coinsTransform;
    /// <summary>
    /// Shown at the start of each phase and hidden when the coin meter fills to 50000.
    /// </summary>
    public GameObject coinPile;
    public Renderer mayhemCoinsBarRenderer;

    public EffectDefinition coinsPayoffEffect;
    public SoundEffectDefinition mayhemCoinsCollectedSound;
    #endregion Renderers

    /// <summary>
    /// Static, so other code can read it without a reference. It is set while either phase runs and
    /// cleared at the end of TallyRewards or in OnDisable.
    /// </summary>
    public static bool IsTallying = false;
    #endregion PUBLIC MEMBERS ////////////////////////////////////////////////

    #region PRIVATE MEMBERS //////////////////////////////////////////////////

    /// <summary>
    /// Set by ContinuePressed. TallyMedals clears it before enabling the continue button and waits
    /// until it becomes true.
    /// </summary>
    private static bool waitForContinueToRewards = false;

    /// <summary>
    /// True only after RewardDoublerAdReward runs. When it is set, the shown amounts become three
    /// times the base, and banking adds twice the base on top of the base.
    /// </summary>
    private static bool adRewardThricer = false;
    /// <summary>
    /// Kept true while the doubler offer is open. The ad reward, ad cancel or fail, "no thanks" and
    /// the no-ads popup's OK each clear it and end the wait.
    /// </summary>
    private static bool waitingForDoubler = true;
    private float tallyDoublerChance = 0.3f;
    #endregion PRIVATE MEMBERS ///////////////////////////////////////////////

    /// <summary>
    /// Placement id used to check, log and show the rewarded video for the doubler offer.
    /// </summary>
    public static string RewardDoublerPlacementId = "rewardDoubler";

    #region MonoBehaviour functions


    /// <summary>
    /// Fetches every shared stat counter, registers the coin meter stat for saving, creates the bar
    /// material and hands the medal sound to each medal.
    /// </summary>
    private void Awake()
    {
        levelCoinsCounter = StatCounter.GetStatCounter(StatID.ModeRunCoins);
        levelGemsCounter = StatCounter.GetStatCounter(StatID.ModeRunGems);

        tallyLevelCoinCounter = StatCounter.GetStatCounter(StatID.TallyScreenEarnedCoins);
        tallyLevelGemsCounter = StatCounter.GetStatCounter(StatID.TallyScreenEarnedGems);
        levelMayhemCounter = StatCounter.GetStatCounter(StatID.TallyScreenEarnedMayhem);

        scoreCounter = StatCounter.GetStatCounter(StatID.ModeRunScore);
        tallyLevelScoreCounter = StatCounter.GetStatCounter(StatID.TallyScreenEarnedScore);

        targetScoreCounter = StatCounter.GetStatCounter(StatID.TallyScreenHighscore);

        coinsMayhemMeterCounter = StatCounter.GetStatCounter(StatID.TallyCoinsMayhemMeter);

        SaveStatsManager.RegisterSaveStat(StatID.TallyCoinsMayhemMeter.ToString(), MergeMethod.Max);

        // A new Material is copied from the renderer's material and set as the shared material on
        // both bars. As a result, texture-scale changes go to this one copy.
        xpBarFillMaterial = new Material(xpBarFillRenderer.material);
        xpBarFillRenderer.sharedMaterial = xpBarFillMaterial;
        // Both bars now draw with the same material, so whichever of SetMayhemMeter or
        // SetMayhemCoinsMeter runs last sets the texture scale for both.
        mayhemCoinsBarRenderer.sharedMaterial = xpBarFillMaterial;

        medal3.medalFilledSound = medalSound;
        medal1.medalFilledSound = medalSound;
        medal2.medalFilledSound = medalSound;
    }

    /// <summary>
    /// Resets the panels and buttons to hidden or disabled every time the screen is shown, so each
    /// phase starts from a known state.
    /// </summary>
    void OnEnable()
    {
        //Initial state of the tally screen panels
        scoresPanel.SetActive(false);
        continueButton.Disable(false);
        doublerButton.Disable(false);
        noThanksButton.Disable(false);
        rewardsDoubledObject.SetActive(false);
        xpPanelObject.SetActive(false);
        rewardsPanel.SetActive(false);
        coinPile.SetActive(false);
        mayhemCoinsObject.SetActive(false);

        // The interstitial is only considered when a current level exists, and levels with
        // displayIndex 0 to 4 never show it here.
        if (LevelController.CurrentLevel != null)
        {
            if (LevelController.CurrentLevel.displayIndex >= 5)
            {
                AdManager.ShowInterstitial();
            }
        }
    }

    /// <summary>
    /// Draws the case meter. For example, current 750 and level-up 1000 give the text "750/1,000",
    /// a bar scaled to 0.75 and a texture scale of 0.75. Values above the level-up point are
    /// capped, so 1200 of 1000 shows "1,000/1,000" and a full bar.
    /// </summary>
    private void SetMayhemMeter(float currentXp, float xpLevelUp)
    {
        currentXp = Mathf.Min(currentXp, xpLevelUp);
        float percentage = (currentXp / xpLevelUp);
        xpBarText.text = currentXp.ToString("#,##0") + "/" + xpLevelUp.ToString("#,##0");
        percentage = Mathf.Clamp(percentage, 0.0f, 1.0f);
        Vector3 scale = Vector3.one;
        scale.x = percentage;
        xpBarFill.transform.localScale = scale;
        // At zero the fill object is hidden rather than drawn with zero width.
        xpBarFill.gameObject.SetActive(percentage > 0.0f);
        // The UV scale matches the bar width, so the texture is cropped to the visible part
        // instead of being squeezed into it.
        xpBarFillMaterial.SetTextureScale("_MainTex", new Vector2(percentage, 1.0f));
    }

    /// <summary>
    /// Same drawing as SetMayhemMeter for the coin meter, except that the text shows only the
    /// current amount.
    /// </summary>
    private void SetMayhemCoinsMeter(float currentXp, float xpLevelUp)
    {
        currentXp = Mathf.Min(currentXp, xpLevelUp);
        float percentage = (currentXp / xpLevelUp);
        mayhemCoinsText.text = currentXp.ToString("#,##0");
        percentage = Mathf.Clamp(percentage, 0.0f, 1.0f);
        Vector3 scale = Vector3.one;
        scale.x = percentage;
        mayhemCoinsFill.transform.localScale = scale;
        mayhemCoinsFill.gameObject.SetActive(percentage > 0.0f);
        xpBarFillMaterial.SetTextureScale("_MainTex", new Vector2(percentage, 1.0f));
    }

    #endregion

    /// <summary>
    /// Caller starts this as a coroutine. Story runs medals and then rewards, survival updates the
    /// high score and then runs rewards, and any other mode does nothing.
    /// </summary>
    public IEnumerator Tally()
    {
        if (GameModeController.SelectedMode == GameMode.Story)
        {
            yield return StartCoroutine(TallyMedals());
            yield return StartCoroutine(TallyRewards());
        }
        else if (GameModeController.SelectedMode == GameMode.Survival)
        {
            // Update survival high score
            if (LevelController.FailedMission == false && scoreCounter.IntValue == 0 && Application.isEditor)
            {
                // Editor-only branch. A completed mission with zero score is given a score of 1000
                // and a completion prize time one day before now, and the high score is not set on
                // this path.
                scoreCounter.IntValue = 1000;
                GameModeController.SetSurvivalCompletionPrizeEarned(RJUnbiasedTime.UtcNow().AddDays(-1));
            }
            else
            {
                // Reached for failed missions too, so a failed survival run still records its
                // score.
                GameModeController.SetHighScore(scoreCounter.IntValue);
            }
            yield return StartCoroutine(TallyRewards());
        }
    }

    /// <summary>
    /// Tallies the medal up
    /// </summary>
    /// <returns>The medals</returns>
    private IEnumerator TallyMedals()
    {
        // Medals start at a fill of 1 if their target was already completed before this run, and
        // at 0 otherwise. The loop below only fills the ones that start empty.
        IsTallying = true;
        medal1.SetFill((LevelController.CurrentLevel.TargetScore1Complete == false) ? 0.0f : 1.0f);
        medal2.SetFill((LevelController.CurrentLevel.TargetScore2Complete == false) ? 0.0f : 1.0f);
        medal3.SetFill((LevelController.CurrentLevel.TargetScore3Complete == false) ? 0.0f : 1.0f);

        // If the stored high score already meets target 3, the heading shows the high score.
        // Otherwise it shows the next target, whose index is formatted to two digits, so 2 becomes
        // "02".
        if (LevelController.CurrentLevel.GetHighScore() >= LevelController.CurrentLevel.targetScore3)
        {
            highScoreHeading.text = LocalisationManager.GetLocalisedString("ID_HIGHSCORE_MISSION");
            targetScoreCounter.IntValue = LevelController.CurrentLevel.GetHighScore();
        }
        else
        {
            highScoreHeading.text = LocalisationManager.GetLocalisedString("ID_TARGETSCORE_MISSION_" + LevelController.CurrentLevel.NextScoreTargetIndex.ToString("00"));
            targetScoreCounter.IntValue = LevelController.CurrentLevel.NextScoreTarget;
        }

        tallyLevelScoreCounter.IntValue = 0;
        // Charge particles stay off until the meters start filling in TallyRewards.
        particles.emitOnUpdate = false;
        mayhemCoinsParticles.emitOnUpdate = false;

        Debug.Log("TallyMedals");
        scoresPanel.SetActive(true);
        continueButton.Disable(true);
        doublerButton.Disable(true);
        noThanksButton.Disable(true);
        rewardsDoubledObject.SetActive(false);
        xpPanelObject.SetActive(false);
        rewardsPanel.SetActive(false);
        mayhemCoinsObject.SetActive(false);
        coinPile.SetActive(true);


        //Wait for the menu transition to finish
        while (UIMenuManager.GetInstance().Transitioning)
        {
            yield return null;
        }


        float delay = 0.5f;
        // Tally medals
        SoundEffectManager.PlayUISound(scoresOnSound, this.gameObject);
        scoresPanel.SetActive(true);


        delay = 0.5f;
        while (delay > 0.0f)
        {
            // Pauses count down TimeController.deltaTime, while count-up progress is read from
            // Time.time.
            delay -= TimeController.deltaTime;
            yield return null;
        }

        int score = scoreCounter.IntValue;

        // The score counts up over one second of Time.time. The loop then runs another 0.2 seconds
        // of TimeController time so the final values are shown at full.
        float tallyTime = 1.0f;
        float startTime = Time.time;
        delay = tallyTime + 0.2f;

        // evaluate meter values
        float star1Percent = (LevelController.CurrentLevel.targetScore1 > 0) ? Mathf.Clamp((float)score / (float)LevelController.CurrentLevel.targetScore1, 0.0f, 1.0f) : 0.0f;
        float star2Percent = (LevelController.CurrentLevel.targetScore2 > 0) ? Mathf.Clamp((float)score / (float)LevelController.CurrentLevel.targetScore2, 0.0f, 1.0f) : 0.0f;
        float star3Percent = (LevelController.CurrentLevel.targetScore3 > 0) ? Mathf.Clamp((float)score / (float)LevelController.CurrentLevel.targetScore3, 0.0f, 1.0f) : 0.0f;
        SoundEffectDefinition.ResetClipSelection(medalSound);

        // Editor-only test values. A zero score becomes target 3, all three stars fill, and the
        // run coins are set to 75.
        if (Application.isEditor && score == 0)
        {
            score = LevelController.CurrentLevel.targetScore3;
            levelCoinsCounter.IntValue = 75;
            star1Percent = star2Percent = star3Percent = 1.0f;
        }

        float tallyScoreCounterPlayedTime = 0.0f;
        // True for targets completed in an earlier run, so the gem award below only fires for
        // medals newly reached this time.
        bool start1Gem = LevelController.CurrentLevel.TargetScore1Complete;
        bool start2Gem = LevelController.CurrentLevel.TargetScore2Complete;
        bool start3Gem = LevelController.CurrentLevel.TargetScore3Complete;

        float fillMedals = 0;

        while (delay > 0.0f)
        {
            // Holds the previous frame's value so a tick sound only plays when the shown number
            // changes.
            int cc = tallyLevelScoreCounter.IntValue;
            float tallyScaler = Mathf.InverseLerp(startTime, startTime + tallyTime, Time.time);
            // Sinusoidal ease-out makes the counter rise fast at first and slow down near the
            // final score.
            tallyLevelScoreCounter.IntValue = (int)Mathf.Lerp(0, score, Easing.Sinusoidal.Out(tallyScaler));
            delay -= TimeController.deltaTime;

            // A tick plays only when the value changed and the interval has passed, and its pitch
            // climbs from the minimum to the maximum of the range over the count.
            if (cc != tallyLevelScoreCounter.IntValue && Time.time >= tallyScoreCounterPlayedTime + tallyScoreSoundInterval)
            {
                tallyScoreCounterPlayedTime = Time.time;
                SoundEffectInstance se = SoundEffectManager.Play(tallyScoreSound, scoreCounterSoundObject);
                se.AudioSource.pitch = Mathf.Lerp(tallyScoreSound.pitchRange.Min, tallyScoreSound.pitchRange.Max, tallyScaler);
            }

            // Splits the one-second count among the medals that will fill. Score 6000 with targets
            // 5000 and 10000 gives 2, so medal 1 fills over the first half of the count and medal
            // 2 fills to 0.6 over the second half.
            fillMedals = 1.0f;
            if (star1Percent >= 1) fillMedals = 2.0f;
            if (star2Percent >= 1) fillMedals = 3.0f;

            float divvyMedalScaler = 1f / fillMedals;

            //calculate % for star (min 33% for 100% threshhold; 10 = 33/33%, 30 = 91/33%, 31 = 100/33%)

            float star1Scaler = Mathf.InverseLerp(0f, divvyMedalScaler, tallyScaler);
            // medal 1
            if (LevelController.CurrentLevel.TargetScore1Complete == false)
            {
                // The first argument is the fill target, eased from 0 up to the star's fraction,
                // and the second is this medal's progress through its slice.
                medal1.Fill(Mathf.Lerp(0.0f, star1Percent, star1Scaler), star1Scaler);

                // The award happens once, when a medal is full at the end of its slice. It adds a
                // gem to the run gems that TallyRewards later banks, and adds a pending medal
                // rating.
                if (star1Percent >= 1 && star1Scaler >= 1 && !start1Gem)
                {
                    start1Gem = true;

                    Instantiate(gemMedalRewardIcon, medal1.transform.position, Quaternion.identity);
                    levelGemsCounter.Increment();

                    HeroRatingManager.AddPendingMedalRating();
                }
            }
            else
                medal1.Fill(1.0f, star1Scaler);

            //then star 2 has a 33% medal1 threshold, and 33% star2
            if (star1Percent >= 1)
            {
                // The second medal's slice runs from 1/fillMedals to 2/fillMedals of the count, so
                // it starts only after medal 1 has finished.
                float star2Scaler = Mathf.InverseLerp(divvyMedalScaler, divvyMedalScaler * 2, tallyScaler);
                if (LevelController.CurrentLevel.TargetScore2Complete == false)
                {
                    medal2.Fill(Mathf.Lerp(0.0f, star2Percent, star2Scaler), star2Scaler);

                    if (star2Percent >= 1 && star2Scaler >= 1 && !start2Gem)
                    {
                        start2Gem = true;

                        Instantiate(gemMedalRewardIcon, medal2.transform.position, Quaternion.identity);
                        levelGemsCounter.Increment();

                        HeroRatingManager.AddPendingMedalRating();
                    }
                }
                else
                    medal2.Fill(1.0f, star2Scaler);

                // medal 3
                if (star2Percent >= 1)
                {
                    // The third slice runs from 2/3 to 1 of the count, since this branch is only
                    // reached when fillMedals is 3.
                    float star3Scaler = Mathf.InverseLerp(divvyMedalScaler * 2, divvyMedalScaler * 3, tallyScaler);
                    if (LevelController.CurrentLevel.TargetScore3Complete == false)
                    {
                        medal3.Fill(Mathf.Lerp(0.0f, star3Percent, star3Scaler), star3Scaler);

                        if (star3Percent >= 1 && star3Scaler >= 1 && !start3Gem)
                        {
                            start3Gem = true;

                            Instantiate(gemMedalRewardIcon, medal3.transform.position, Quaternion.identity);
                            levelGemsCounter.Increment();

                            HeroRatingManager.AddPendingMedalRating();
                        }
                    }
                    else
                        medal3.Fill(1.0f, star3Scaler);
                }
            }

            yield return null;
        }

        // Snaps to the exact score in case the last eased frame fell just short.
        tallyLevelScoreCounter.IntValue = score;

        // updated medal fills incase of underflow
        if (LevelController.CurrentLevel.TargetScore1Complete == false)
            medal1.Fill(star1Percent, 1.0f);
        else
        {
            // This branch is only reached when medal 1 was complete before this run. If medal 1 is
            // newly completed in this run, medals 2 and 3 keep the fills the loop left them.
            medal1.Fill(1.0f, 1.0f);
            if (LevelController.CurrentLevel.TargetScore2Complete == false)
                medal2.Fill(star2Percent, 1.0f);
            else
            {
                medal2.Fill(1.0f, 1.0f);
                if (LevelController.CurrentLevel.TargetScore3Complete == false)
                    medal3.Fill(star3Percent, 1.0f);
                else
                    medal3.Fill(1.0f, 1.0f);
            }
        }

        // Counts how many targets this score reaches, from 0 to 3, whether or not those medals
        // were earned before. Floor leaves the sum of whole numbers unchanged.
        Objective.TriggerObjectiveEvent(Objective.ObjectiveEvents.MedalsEarned, Mathf.Floor(((star1Percent >= 1) ? 1.0f : 0.0f) + ((star2Percent >= 1) ? 1.0f : 0.0f) + ((star3Percent >= 1) ? 1.0f : 0.0f)));

        delay = 0.5f;

        while (delay > 0)
        {
            delay -= TimeController.deltaTime;
            yield return null;
        }

        //Tally High Score
        int highScore = LevelController.CurrentLevel.GetHighScore();

        // The previous high score was read just above, before this call, so the comparison below
        // is against the old best.
        GameModeController.SetHighScore(score);
        // Only an improvement on an existing positive best raises the event, with the gain as its
        // value. A first score on a level does not raise it.
        if (score > highScore && highScore > 0)
        {
            Objective.TriggerObjectiveEvent(Objective.ObjectiveEvents.Highscore, score - highScore);
        }
        int newHighScore = Mathf.Max(score, highScore);
        // Compared with the value shown at the start of the phase. Beating it refreshes the
        // heading and target, plays the mission-best sound and animation, and waits for the clip's
        // length.
        if (score > targetScoreCounter.IntValue)
        {
            if (newHighScore >= LevelController.CurrentLevel.targetScore3)
            {
                highScoreHeading.text = LocalisationManager.GetLocalisedString("ID_HIGHSCORE_MISSION");
                targetScoreCounter.IntValue = newHighScore;
            }
            else
            {
                highScoreHeading.text = LocalisationManager.GetLocalisedString("ID_TARGETSCORE_MISSION_" + LevelController.CurrentLevel.NextScoreTargetIndex.ToString("00"));
                targetScoreCounter.IntValue = LevelController.CurrentLevel.NextScoreTarget;
            }

            SoundEffectManager.PlayUISound(missionBestSound, this.gameObject);
            animator.Play(highScoreAnimation.name);

            delay = highScoreAnimation.length;

            while (delay > 0)
            {
                delay -= TimeController.deltaTime;
                yield return null;
            }
        }

        // Cleared right before the button is enabled, so a press from an earlier tally cannot skip
        // this wait.
        waitForContinueToRewards = false;
        continueButton.Enable();
        SoundEffectManager.PlayUISound(continueButtonOnSound, this.gameObject);
        // Progress is saved before blocking on the player.
        LoadSaveManager.Save();

        while (waitForContinueToRewards == false)
        {
            yield return null;
        }
        continueButton.Disable();
        SoundEffectManager.PlayUISound(continueButtonPressedSound, this.gameObject);

        //Hide Scores Panel
        scoresPanel.SetActive(false);
    }


    /// <summary>
    /// Tallies the rewards from medal shares & looped challenge XP
    /// </summary>
    /// <returns>The rewards</returns>
    IEnumerator TallyRewards()
    {
        // Keeps the mayhem meter's starting point and target, which the case loop later advances
        // and replaces on each level-up.
        int startMayhem = MayhemMeterManager.Progress;
        int targetMayhem = MayhemMeterManager.Target;
        SetMayhemMeter(startMayhem, targetMayhem);
        // Cleared at the start so a doubler result from an earlier tally is not applied again.
        adRewardThricer = false;
        IsTallying = true;
        int score = scoreCounter.IntValue;

        // Editor-only test value that gives the meters something to fill when the score is zero.
        if (Application.isEditor && score == 0)
        {
            score = 50000;
        }

        // The coin meter resumes from its saved value. A meter left at or above 50000 after a
        // payout starts again from 0.
        int coinMayhemStart = coinsMayhemMeterCounter.IntValue;

        if (coinMayhemStart >= 50000) coinMayhemStart = 0;

        SetMayhemCoinsMeter(coinMayhemStart, 50000);

        tallyLevelScoreCounter.IntValue = 0;
        particles.emitOnUpdate = false;
        mayhemCoinsParticles.emitOnUpdate = false;

        Debug.Log("TallyRewards");
        scoresPanel.SetActive(false);
        continueButton.Disable(true);
        doublerButton.Disable(true);
        noThanksButton.Disable(true);
        rewardsDoubledObject.SetActive(false);
        xpPanelObject.SetActive(false);
        rewardsPanel.SetActive(true);
        mayhemCoinsObject.SetActive(false);
        coinPile.SetActive(true);

        //Wait for the menu transition to finish
        while (UIMenuManager.GetInstance().Transitioning)
        {
            yield return null;
        }

        //decide limits & probability
        bool doublerAvailable = AdManager.HasRewardedVideoReady(RewardDoublerPlacementId);
        // The doubler is only offered when a rewarded video is ready and the mission was not
        // failed.
        doublerAvailable = doublerAvailable && !LevelController.FailedMission;

        // Leads to three layouts. With a doubler offer, neither meter panel shows yet. Otherwise
        // an empty case slot shows the case meter, and with no slot the coin meter shows.
        bool cardsAvailable = !doublerAvailable && RewardCaseManager.HasEmptyCaseSlot();

        xpPanelObject.SetActive(cardsAvailable);
        mayhemCoinsObject.SetActive(!doublerAvailable && !cardsAvailable);

        levelMayhemCounter.IntValue = 0;
        tallyLevelCoinCounter.IntValue = 0;
        tallyLevelGemsCounter.IntValue = 0;
        float tallyTime = 1.0f;
        float delay = 0.0f;
        // Base amounts taken before any tripling. The banking below uses these, and not the
        // on-screen values.
        int earnedCoins = levelCoinsCounter.IntValue;
        int earnedGems = levelGemsCounter.IntValue;
        SoundEffectDefinition.ResetClipSelection(tallyCoinSound);
        float tallyCoinCounterPlayedTime = 0.0f;
        float tallyScoreCounterPlayedTime = 0.0f;

        float startTime = Time.time;
        // Coins count up over one second with a 0.1-second hold at the full value. The loop ends
        // by Time.time.
        float counterTime = 1.0f + 0.1f;

        while (startTime + counterTime >= Time.time)
        {
            int cc = tallyLevelCoinCounter.IntValue;
            float tallyScaler = Mathf.InverseLerp(startTime, startTime + counterTime - 0.1f, Time.time);

            tallyLevelCoinCounter.IntValue = (int)Mathf.Lerp(0, earnedCoins, tallyScaler);
            if (cc != tallyLevelCoinCounter.IntValue && Time.time >= tallyCoinCounterPlayedTime + tallyCoinSoundInterval)
            {
                tallyCoinCounterPlayedTime = Time.time;
                SoundEffectInstance se = SoundEffectManager.Play(tallyCoinSound, coinCounterSoundObject);
                se.AudioSource.pitch = Mathf.Lerp(tallyCoinSound.pitchRange.Min, tallyCoinSound.pitchRange.Max, tallyScaler);
            }

            yield return null;
        }
        tallyLevelCoinCounter.IntValue = earnedCoins;
        SoundEffectDefinition.ResetClipSelection(tallyGemSound);

        startTime = Time.time;
        // Gems count at about 0.33 seconds per gem, plus one interval of hold. With 3 gems the
        // count reaches full after 0.99 seconds and ends at 1.32, and with no gems it just waits
        // 0.33 seconds.
        float perGemInterval = 0.33f;
        counterTime = perGemInterval * (earnedGems + 1);
        while (startTime + counterTime >= Time.time)
        {
            int cc = tallyLevelGemsCounter.IntValue;
            float tallyScaler = Mathf.InverseLerp(startTime, startTime + counterTime - perGemInterval, Time.time);

            tallyLevelGemsCounter.IntValue = (int)Mathf.Lerp(0, earnedGems, tallyScaler);
            // Gem ticks play on every change with no interval limit, since gem counts are small.
            if (cc != tallyLevelGemsCounter.IntValue)
            {
                SoundEffectManager.PlayUISound(tallyGemSound, coinCounterSoundObject);
            }
            yield return null;
        }
        tallyLevelGemsCounter.IntValue = earnedGems;
        SoundEffectDefinition.ResetClipSelection(tallyScoreSound);

        // Counts the run score into levelMayhemCounter, which becomes the amount the meters are
        // fed from later in this method.
        startTime = Time.time;
        counterTime = 1.0f + 0.1f;
        while (startTime + counterTime >= Time.time)
        {
            int cc = levelMayhemCounter.IntValue;
            float tallyScaler = Mathf.InverseLerp(startTime, startTime + counterTime - 0.1f, Time.time);

            levelMayhemCounter.IntValue = (int)Mathf.Lerp(0, score, tallyScaler);
            if (cc != levelMayhemCounter.IntValue && Time.time >= tallyScoreCounterPlayedTime + tallyScoreSoundInterval)
            {
                tallyScoreCounterPlayedTime = Time.time;
                SoundEffectInstance se = SoundEffectManager.Play(tallyScoreSound, scoreCounterSoundObject);
                se.AudioSource.pitch = Mathf.Lerp(tallyScoreSound.pitchRange.Min, tallyScoreSound.pitchRange.Max, tallyScaler);
            }

            yield return null;
        }
        levelMayhemCounter.IntValue = score;

        //Tally Coins and Gems
        int initialXP;
        // These two are reused as mayhem step amounts and meter end points in the meter loops
        // below, not only for the tripling.
        int doubleXP;

        if (doublerAvailable)
        {
            // The "no thanks" button appears two seconds after the doubler button.
            doublerButton.Enable();
            yield return new WaitForSeconds(2f);
            noThanksButton.Enable();
            SoundEffectManager.PlayUISound(doubleButtonOnSound, this.gameObject);
            // Set again here so the wait below holds until one of the doubler callbacks or the
            // popup clears it.
            waitingForDoubler = true;

            adRewardThricer = false;

            AdManager.LogRewardedVideoOffered(RewardDoublerPlacementId);

            while (waitingForDoubler)
            {
                yield return null;
            }
            doublerButton.Disable();
            noThanksButton.Disable();

            // Set only by RewardDoublerAdReward. Canceling, failing or pressing "no thanks" leave
            // it false.
            if (adRewardThricer == true)
            {
                rewardsDoubledObject.SetActive(true);
                if (rewardsDoubledAnimation != null)
                {
                    animator.Play(rewardsDoubledAnimation.name);
                }
                SoundEffectManager.PlayUISound(doublerSound, this.gameObject);
                float waitForDelay = (rewardsDoubledAnimation != null) ? rewardsDoubledAnimation.length : 0.0f;

                while (waitForDelay > 0)
                {
                    // This wait uses Time.deltaTime, while the other waits use
                    // TimeController.deltaTime.
                    waitForDelay -= Time.deltaTime;
                    yield return null;
                }

                int initialCoins = levelCoinsCounter.IntValue;
                int initialGems = levelGemsCounter.IntValue;

                // Multiplies by three. For example, 40 coins are shown rising to 120, and gems and
                // mayhem are tripled the same way.
                int doubleCoins = initialCoins * 3;
                int doubleGems = initialGems * 3;

                initialXP = levelMayhemCounter.IntValue;
                doubleXP = initialXP * 3;

                // The objective events receive the base coin and mayhem amounts, not the tripled
                // ones.
                Objective.TriggerObjectiveEvent(Objective.ObjectiveEvents.CoinsDoubled, initialCoins);
                Objective.TriggerObjectiveEvent(Objective.ObjectiveEvents.MayhemDoubled, initialXP);

                startTime = Time.time;
                delay = tallyTime + 0.1f; ;
                while (delay > 0.0f)
                {
                    float tallyScaler = Mathf.InverseLerp(startTime, startTime + tallyTime, Time.time);

                    delay -= TimeController.deltaTime;
                    int cc = tallyLevelCoinCounter.IntValue;
                    // Each counter is animated from its base value to three times it over the same
                    // one-second scaler.
                    tallyLevelCoinCounter.IntValue = (int)Mathf.Lerp(initialCoins, doubleCoins, tallyScaler);
                    if (cc != tallyLevelCoinCounter.IntValue && Time.time >= tallyCoinCounterPlayedTime + tallyCoinSoundInterval)
                    {
                        tallyCoinCounterPlayedTime = Time.time;
                        SoundEffectInstance se = SoundEffectManager.Play(tallyCoinSound, coinCounterSoundObject);
                        se.AudioSource.pitch = tallyCoinSound.pitchRange.Max;
                    }

                    int gc = tallyLevelGemsCounter.IntValue;
                    tallyLevelGemsCounter.IntValue = (int)Mathf.Lerp(initialGems, doubleGems, tallyScaler);
                    if (gc != tallyLevelGemsCounter.IntValue)
                    {
                        SoundEffectManager.Play(tallyGemSound, coinCounterSoundObject);
                    }

                    int xc = levelMayhemCounter.IntValue;
                    levelMayhemCounter.IntValue = (int)Mathf.Lerp(initialXP, doubleXP, tallyScaler);
                    if (xc != levelMayhemCounter.IntValue && Time.time >= tallyScoreCounterPlayedTime + tallyScoreSoundInterval)
                    {
                        tallyScoreCounterPlayedTime = Time.time;
                        SoundEffectInstance se = SoundEffectManager.Play(tallyScoreSound, scoreCounterSoundObject);
                        se.AudioSource.pitch = tallyScoreSound.pitchRange.Max;
                    }

                    yield return null;
                }
                tallyLevelCoinCounter.IntValue = doubleCoins;
                tallyLevelGemsCounter.IntValue = doubleGems;
                levelMayhemCounter.IntValue = doubleXP;

                delay = 0.5f;
                while (delay > 0)
                {
                    delay -= TimeController.deltaTime;
                    yield return null;
                }
            }
            else
            {
                SoundEffectManager.PlayUISound(noThanksClickedSound, this.gameObject);
            }
        }

        //bank earnedCoins
        VirtualCurrencyManager.SourceCurrency(StatID.CurrencyCoins, earnedCoins, VirtualCurrencyManager.VirutalCurrencySourceType.EarnedLevel);

        // The base coins have just been banked, so the extra twice-base makes three times base in
        // total. For example, 40 coins bank as 40 and then 80, giving 120, which matches the shown
        // value.
        if (adRewardThricer)
        {
            VirtualCurrencyManager.SourceCurrency(StatID.CurrencyCoins, earnedCoins * 2, VirtualCurrencyManager.VirutalCurrencySourceType.RewardedVideoDoubled);
        }

        // From here earnedCoins holds the shown, possibly tripled, value and only drives the
        // count-down. Banking is already done.
        earnedCoins = tallyLevelCoinCounter.IntValue;

        // Tally Coins and Gems
        startTime = Time.time;
        delay = tallyTime;
        while (delay > 0.0f)
        {
            int cc = tallyLevelCoinCounter.IntValue;
            float tallyScaler = Mathf.InverseLerp(startTime, startTime + tallyTime, Time.time);

            // Eases the shown coins down to zero as if they were paid out.
            tallyLevelCoinCounter.IntValue = (int)Mathf.Lerp(earnedCoins, 0, Easing.Sinusoidal.Out(tallyScaler));
            delay -= TimeController.deltaTime;

            if (cc != tallyLevelCoinCounter.IntValue && Time.time >= tallyCoinCounterPlayedTime + tallyCoinSoundInterval)
            {
                tallyCoinCounterPlayedTime = Time.time;
                SoundEffectManager.PlayUISound(earnCoinSound, coinCounterSoundObject);
            }
            yield return null;
        }
        tallyLevelCoinCounter.IntValue = 0;

        // Gems are banked like coins: the base amount, plus twice the base when the ad reward was
        // earned.
        VirtualCurrencyManager.SourceCurrency(StatID.CurrencyGems, earnedGems, VirtualCurrencyManager.VirutalCurrencySourceType.EarnedLevel);

        if (adRewardThricer)
        {
            VirtualCurrencyManager.SourceCurrency(StatID.CurrencyGems, earnedGems * 2, VirtualCurrencyManager.VirutalCurrencySourceType.RewardedVideoDoubled);
        }

        Debug.Log("earnedGemes：" + earnedGems.ToString());


        // Reassigned to the shown value for the count-down, as with coins.
        earnedGems = tallyLevelGemsCounter.IntValue;

        Debug.Log("earnedGemes：" + earnedGems.ToString());

        startTime = Time.time;
        delay = tallyTime;
        while (delay > 0.0f)
        {
            int cc = tallyLevelGemsCounter.IntValue;
            float tallyScaler = Mathf.InverseLerp(startTime, startTime + tallyTime, Time.time);

            tallyLevelGemsCounter.IntValue = (int)Mathf.Lerp(earnedGems, 0, Easing.Sinusoidal.Out(tallyScaler));
            delay -= TimeController.deltaTime;
            if (cc != tallyLevelGemsCounter.IntValue)
            {
                SoundEffectManager.PlayUISound(earnGemSound, coinCounterSoundObject);
            }
            yield return null;
        }
        tallyLevelGemsCounter.IntValue = 0;

        // The "doubled" banner stays visible until both currencies have counted down.
        rewardsDoubledObject.SetActive(false);

        //Tally Mayhem
        int totalXPEarned = levelMayhemCounter.IntValue;
        // Score not yet fed into a meter. Each meter pass subtracts what it adds.
        int remainingMayhem = totalXPEarned;
        // Fill durations are derived from the charge sound's length, with at least 0.5 seconds of
        // sound always played at the end of a fill.
        const float MayhemMeterChargeSoundTime = 0.5f;
        float MayhemMeterChargeSoundLength = xpChargeSound.GetMaxLength();

        // Stops and releases any instance left over from an earlier tally before reserving a new
        // one.
        if (chargeSource != null)
        {
            chargeSource.Stop();
            chargeSource.Release();
            chargeSource = null;
        }

        // One reserved instance is used for every charge in this tally. It is released at the end
        // of this method or in OnDisable.
        chargeSource = SoundEffectManager.GetSoundInstance(xpChargeSound);
        chargeSource.Reserve();

        //Start new mayhem trans
        UIMenuManager.GetInstance().TransitionMenuBackground("ArmouryMenuBackground", UIMenuManager.TransitionType.Forward, UIMenuManager.TransitionOptions.TransitionBoth);

        // The case meter only runs while an empty case slot exists. Otherwise all the mayhem goes
        // to the coin meter below.
        if (RewardCaseManager.HasEmptyCaseSlot())
        {
            xpPanelObject.SetActive(true);
            SoundEffectManager.PlayUISound(xpCounterOnSound, this.gameObject);

            delay = 0.5f;
            while (delay > 0)
            {
                delay -= TimeController.deltaTime;
                yield return null;
            }

            // Also runs when the meter already sits at its target, so a full meter left from
            // before is levelled up even if no mayhem is left. It stops once the case slots are
            // full.
            while ((remainingMayhem > 0 || targetMayhem == startMayhem) && RewardCaseManager.HasEmptyCaseSlot())
            {
                // doubleXP is the end point capped at the target, and initialXP is the amount
                // added. Start 700, target 1000 and 500 remaining give an end of 1000, an add of
                // 300 and 200 left over for the next pass.
                doubleXP = Mathf.Min(startMayhem + remainingMayhem, targetMayhem);
                initialXP = doubleXP - startMayhem;
                MayhemMeterManager.AddMayhem(initialXP);

                float startLerpLoc = (float)startMayhem / (float)targetMayhem;
                float endLerpLoc = (float)doubleXP / (float)targetMayhem;
                float soundStart = startLerpLoc;
                // If less than 0.5 seconds of sound remains from the start position, playback
                // starts earlier. With a 2-second sound and a start at 0.9, only 0.2 seconds
                // remain, so soundStart becomes 0.75.
                if (((1.0f - startLerpLoc) * MayhemMeterChargeSoundLength) < MayhemMeterChargeSoundTime)
                {
                    soundStart = 1.0f - (MayhemMeterChargeSoundTime / MayhemMeterChargeSoundLength);
                }
                // The fill lasts as long as the sound plays from soundStart to the end point.
                // tallyTime is overwritten here, and the coin loop overwrites it again.
                delay = tallyTime = (endLerpLoc - soundStart) * MayhemMeterChargeSoundLength;
                chargeSource.PlayStandard(xpChargeSound, this.gameObject, 0);
                // Seeks the sound so its position follows where the meter is filling from.
                chargeSource.AudioSource.time = soundStart * MayhemMeterChargeSoundLength;
                particles.emitOnUpdate = true;

                startTime = Time.time;
                while (delay > 0.0f)
                {
                    int cc = levelMayhemCounter.IntValue;
                    float tallyScaler = Mathf.InverseLerp(startTime, startTime + tallyTime, Time.time);
                    // The meter eases up from start to end while the counter eases down by the
                    // same amount.
                    int currentXP = (int)Mathf.Lerp(startMayhem, doubleXP, Easing.Sinusoidal.Out(tallyScaler));

                    levelMayhemCounter.IntValue = (int)Mathf.Lerp(remainingMayhem, Mathf.Clamp(remainingMayhem - initialXP, 0, remainingMayhem), Easing.Sinusoidal.Out(tallyScaler));
                    delay -= TimeController.deltaTime;

                    SetMayhemMeter(currentXP, targetMayhem);

                    if (cc != levelMayhemCounter.IntValue && Time.time >= tallyScoreCounterPlayedTime + tallyScoreSoundInterval)
                    {
                        tallyScoreCounterPlayedTime = Time.time;
                        SoundEffectInstance se = SoundEffectManager.Play(tallyScoreSound, scoreCounterSoundObject);
                        se.AudioSource.pitch = Mathf.Lerp(tallyScoreSound.pitchRange.Min, tallyScoreSound.pitchRange.Max, tallyScaler);
                    }
                    yield return null;
                }
                // Snaps the counter to its exact remainder after the eased loop.
                levelMayhemCounter.IntValue = Mathf.Clamp(remainingMayhem - (doubleXP - startMayhem), 0, remainingMayhem);
                chargeSource.Stop();

                SetMayhemMeter(doubleXP, targetMayhem);
                particles.emitOnUpdate = false;
                remainingMayhem -= initialXP;

                // A level-up only happens when the fill reaches the target. If it stops short, all
                // remaining mayhem was used and the loop ends.
                if (doubleXP == targetMayhem)
                {
                    // level up
                    if (RewardCaseManager.HasEmptyCaseSlot())
                    {
                        levelUpXPReachedParticles.Emit();
                        SoundEffectManager.PlayUISound(xpLevelUpSound, this.gameObject);
                        // Earning a case can fill the last slot, which ends the loop and sends any
                        // leftover mayhem to the coin meter.
                        RewardCaseManager.CaseEarned();
                        MayhemMeterManager.LevelUp();
                    }

                    SetMayhemMeter(doubleXP, targetMayhem);

                    //Display the earned cases etc
                    delay = 0.5f;
                    while (delay > 0)
                    {
                        delay -= TimeController.deltaTime;
                        yield return null;
                    }

                    // The next pass fills from zero toward the new target that LevelUp gives.
                    startMayhem = 0;
                    targetMayhem = MayhemMeterManager.Target;
                }
            }
        }

        //award coins if we reached max level (no more cases to earn)
        if (remainingMayhem > 0)
        {
            // Shown when mayhem is left after the case loop, either because no case slot was empty
            // or because the slots filled during the loop.
            xpPanelObject.SetActive(false);
            mayhemCoinsObject.SetActive(true);
            SoundEffectManager.PlayUISound(xpCounterOnSound, this.gameObject);

            delay = 0.5f;
            while (delay > 0)
            {
                delay -= TimeController.deltaTime;
                yield return null;
            }

            chargeSource.Stop();

            // The end point is capped at 50000. A start of 23000 with 40000 remaining ends at
            // 50000 and adds 27000.
            initialXP = Mathf.Min(coinMayhemStart + remainingMayhem, 50000);
            // The body ends by setting remainingMayhem to zero, so this loop makes a single pass,
            // and any amount above the cap is not carried over.
            while (remainingMayhem > 0)
            {
                doubleXP = initialXP - coinMayhemStart;

                // Each coin fill plays for the full length of the charge sound.
                delay = tallyTime = MayhemMeterChargeSoundLength;
                chargeSource.PlayStandard(xpChargeSound, this.gameObject, 0);
                mayhemCoinsParticles.emitOnUpdate = true;

                startTime = Time.time;

                // Whole 10000 steps already on the meter at the start. From 23000 this is 2, so
                // the first burst comes at 30000.
                int coinsAwarded = coinMayhemStart / 10000;
                int coinsParticlesEmitted = 0;

                Coin lastCoin = null;

                // chargeTime only advances on frames of this loop, so the one-second pause below
                // does not move the fill forward, and the fill resumes where it stopped.
                float chargeTime = Time.time;
                while (delay > 0.0f)
                {
                    int cc = levelMayhemCounter.IntValue;
                    chargeTime += Time.deltaTime;
                    float tallyScaler = Mathf.InverseLerp(startTime, startTime + tallyTime, chargeTime);
                    int currentXP = (int)Mathf.Lerp(coinMayhemStart, initialXP, Easing.Sinusoidal.Out(tallyScaler));

                    levelMayhemCounter.IntValue = (int)Mathf.Lerp(remainingMayhem, Mathf.Clamp(remainingMayhem - doubleXP, 0, remainingMayhem), Easing.Sinusoidal.Out(tallyScaler));
                    delay -= TimeController.deltaTime;

                    SetMayhemCoinsMeter(currentXP, 50000);

                    if (cc != levelMayhemCounter.IntValue && Time.time >= tallyScoreCounterPlayedTime + tallyScoreSoundInterval)
                    {
                        tallyScoreCounterPlayedTime = Time.time;
                        SoundEffectInstance se = SoundEffectManager.Play(tallyScoreSound, scoreCounterSoundObject);
                        se.AudioSource.pitch = Mathf.Lerp(tallyScoreSound.pitchRange.Min, tallyScoreSound.pitchRange.Max, tallyScaler);
                    }

                    // Each 10000 step crossed below 50000 snaps the meter to that step, spawns an
                    // effect and 10 coins, and pauses the charge sound for one second. Going from
                    // 23000 to 50000 crosses 30000 and 40000, giving 2 bursts.
                    if (currentXP != 50000 && (1 + coinsAwarded + coinsParticlesEmitted) * 10000 <= currentXP)
                    {
                        SetMayhemCoinsMeter((1 + coinsAwarded + coinsParticlesEmitted) * 10000, 50000);
                        ++coinsParticlesEmitted;
                        EffectManager.SpawnEffect(coinsPayoffEffect, mayhemCoinsParticles.transform.position, Quaternion.identity, null);
                        lastCoin = coinPrefab.SpawnCoins(CoinTweenTarget.ArmouryCoinTweenTarget, mayhemCoinsParticles.transform.position, 10, 0.05f, true, UIMenuManager.UICamera, true);

                        chargeSource.AudioSource.Pause();
                        float pause = 1.0f;
                        while (pause > 0)
                        {
                            pause -= TimeController.deltaTime;
                            yield return null;
                        }
                        chargeSource.AudioSource.UnPause();
                    }
                    yield return null;
                }
                levelMayhemCounter.IntValue = Mathf.Clamp(remainingMayhem - (initialXP - coinMayhemStart), 0, remainingMayhem);
                chargeSource.Stop();

                SetMayhemCoinsMeter(initialXP, 50000);
                mayhemCoinsParticles.emitOnUpdate = false;
                remainingMayhem -= doubleXP;
                remainingMayhem = 0;
                // Saves the meter's end point. A value of 50000 will restart from zero on the next
                // tally.
                coinsMayhemMeterCounter.IntValue = initialXP;

                // A full meter pays a larger burst of 20 coins and hides the coin pile before the
                // collected sound plays.
                if (initialXP == 50000)
                {
                    EffectManager.SpawnEffect(coinsPayoffEffect, coinsTransform.transform.position, Quaternion.identity, null);
                    lastCoin = coinPrefab.SpawnCoins(CoinTweenTarget.ArmouryCoinTweenTarget, coinsTransform.position, 20, 0.05f, true, UIMenuManager.UICamera, true);
                    coinPile.SetActive(false);

                    delay = 0.5f;
                    while (delay > 0)
                    {
                        delay -= TimeController.deltaTime;
                        yield return null;
                    }

                    SoundEffectManager.PlayUISound(mayhemCoinsCollectedSound, this.gameObject);
                }

                delay = 2.0f;
                // Waits up to two seconds for the last spawned coin to deactivate before banking.
                while (lastCoin != null && lastCoin.gameObject.activeSelf && delay > 0.0f) // failsafe wait
                {
                    delay -= TimeController.deltaTime;
                    yield return null;
                }

                // Banks 10 coins per burst, plus 50 when the meter filled. Two bursts and a full
                // meter give 70.
                int extra = coinsParticlesEmitted * 10;
                if (initialXP == 50000) extra += 50;
                VirtualCurrencyManager.SourceCurrency(StatID.CurrencyCoins, extra, VirtualCurrencyManager.VirutalCurrencySourceType.MayhemReward);
                lastCoin = null;
            }
        }

        // Releases the reserved charge sound whichever of the branches above ran.
        chargeSource.Stop();
        chargeSource.Release();
        chargeSource = null;
        LoadSaveManager.Save();

        delay = 0.33f;
        while (delay > 0)
        {
            delay -= TimeController.deltaTime;
            yield return null;
        }

        // Cleared after a short pause so the last sounds and effects finish before other code sees
        // the tally as over.
        IsTallying = false;
    }

    /// <summary>
    /// Button handler for the continue button. It only sets the flag that TallyMedals waits on, and
    /// pressing again while it is set does nothing more.
    /// </summary>
    public void ContinuePressed()
    {
        if (waitForContinueToRewards == false)
        {
            waitForContinueToRewards = true;
        }
    }

    /// <summary>
    /// Button handler for the doubler. When an ad is ready, its reward callback triples the
    /// rewards, and both failure callbacks act as a cancel. When no ad is ready, the popup's OK
    /// ends the wait with no tripling.
    /// </summary>
    public void RewardDoublerClicked()
    {
        if (AdManager.HasRewardedVideoReady(RewardDoublerPlacementId))
        {
            Syvovio.GDT.GDTYodo1SDK.Instance.AnalyzeForAD("结算双倍奖励广告"); //结算后

            AdManager.ShowRewardedVideo(RewardDoublerPlacementId, RewardDoublerAdReward, RewardDoublerCanceled, RewardDoublerCanceled);
        }
        else
        {
            GenericPopup.GetInstance(UIMenuManager.StackOptions.Pop).ShowPopupAndTranslate("ID_NO_REWARD_ADS_AVAILABLE", "", null, "ID_OK",
                () => { waitingForDoubler = false; });
        }

    }
    /// <summary>
    /// The single reserved charge sound instance, shared by the case meter and the coin meter.
    /// </summary>
    private SoundEffectInstance chargeSource;
    /// <summary>
    /// Clears the tallying flag and releases the charge sound if the screen is disabled part-way
    /// through a tally.
    /// </summary>
    private void OnDisable()
    {
        IsTallying = false;

        if (chargeSource != null)
        {
            chargeSource.Stop();
            chargeSource.Release();
            chargeSource = null;
        }
    }

    /// <summary>
    /// Static so it can be passed as an ad callback. It ends the doubler wait without tripling.
    /// </summary>
    private static void RewardDoublerCanceled()
    {
        adRewardThricer = false;
        waitingForDoubler = false;
    }
    /// <summary>
    /// Button handler for "no thanks". It ends the doubler wait the same way a canceled ad does.
    /// </summary>
    public void DoublerNoThanksPressed()
    {
        RewardDoublerCanceled();
    }
    /// <summary>
    /// Ad reward callback. It marks the rewards to be tripled and ends the doubler wait.
    /// </summary>
    private static void RewardDoublerAdReward()
    {
        adRewardThricer = true;
        waitingForDoubler = false;
    }

    /// <summary>
    /// Shows the medal help popup with target 1 inserted as a pluralised amount. The other two star
    /// handlers differ only in which target they insert.
    /// </summary>
    public void TargetScore1StarPressed()
    {
        string message = LocalisationManager.GetLocalisedString("[ID_MISSION_MEDAL_TARGETSCORE_HELP]");
        message = LocalisationManager.InsertValueString(message, LocalisationManager.GetPluralString(LevelController.CurrentLevel.targetScore1, "PLURAL_MAYHEM"));
        GenericPopup.GetInstance(UIMenuManager.StackOptions.Pop).ShowLocalisedWithNoOptions(message);
    }

    public void TargetScore2StarPressed()
    {
        string message = LocalisationManager.GetLocalisedString("[ID_MISSION_MEDAL_TARGETSCORE_HELP]");
        message = LocalisationManager.InsertValueString(message, LocalisationManager.GetPluralString(LevelController.CurrentLevel.targetScore2, "PLURAL_MAYHEM"));
        GenericPopup.GetInstance(UIMenuManager.StackOptions.Pop).ShowLocalisedWithNoOptions(message);
    }

    public void TargetScore3StarPressed()
    {
        string message = LocalisationManager.GetLocalisedString("[ID_MISSION_MEDAL_TARGETSCORE_HELP]");
        message = LocalisationManager.InsertValueString(message, LocalisationManager.GetPluralString(LevelController.CurrentLevel.targetScore3, "PLURAL_MAYHEM"));
        GenericPopup.GetInstance(UIMenuManager.StackOptions.Pop).ShowLocalisedWithNoOptions(message);
    }
}
