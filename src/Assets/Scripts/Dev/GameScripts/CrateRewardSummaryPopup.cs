/*
 * Shows a popup summarising a crate's rewards. Show opens the popup and stores the rewards, and
 * ShowSummary starts the AnimateOn coroutine. AnimateOn places the coins, each blueprint prize and
 * an optional bonus button on a one- or two-row layout of up to six slots, and pops each one in
 * after a short delay. When the bonus button is pressed, a rewarded video plays; its completion
 * callback sets a static flag. Update reads that flag and starts AnimateOnBonus, which grants
 * either blueprint parts or gems and then saves. The static accumulators and flag are shared by
 * every instance of the popup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using System;
using Syvovio.GDT;

public class CrateRewardSummaryPopup : MonoBehaviour
{
    public GameObject coins;
    public BlueprintPrize[] blueprintPrizes;
    public GameObject bonusBlueprintButton;
    public GameObject bonusBlueprintButton2;
    public BlueprintPrize bonusBlueprint;
    public GameObject bonusGems;
    public Transform bonusPosition;
    public TextMeshPro gemsCounter;
    public TextMeshPro currencyCounter;
    public SoundEffectDefinition blueprintPopupSound;
    public SoundEffectDefinition bonusBlueprintSound;
    public SoundEffectDefinition bonusGemsSound;
    public SoundEffectDefinition bonusOfferSound;
    public Transform topRowPosition;
    public Transform bottomRowPosition;

    private GameObject containerInstance;
    private Animator containerInstanceAnimator;
    private RewardsCrateRewards rewards;
    private float xSpacing;

    private static string AdPlacement = "bonusitem";
    public Animator Animator;

    static string blueprintCountString = "<size=80%>x</size>{0}";
    static float bonusChance = 0.5f;
    static float bonusBlueprintChance = 0.5f;//50%的机率出拿任意武器碎片

    /// <summary>
    /// These are static, so their totals carry over from one popup to the next; each is reset to
    /// zero only when its roll succeeds.
    /// </summary>
    static float bonusChanceAccumulator = 0;
    static float bonusBlueprintAccumulator = 0;
    /// <summary>
    /// Set by the ad completion callback and cleared by Update, which then starts the bonus
    /// animation once.
    /// </summary>
    static bool bonusEarned = false;

    private void Awake()
    {
        // Spacing comes from how the first two prize slots are placed in the scene, so
        // blueprintPrizes needs at least two entries; slots at x = -1.2 and 0.3 give a spacing of
        // 1.5.
        xSpacing = blueprintPrizes[1].transform.position.x - blueprintPrizes[0].transform.position.x;
    }

    private void ShowSummary()
    {
        // Clears any leftover flag from an earlier popup, which would otherwise start the bonus
        // animation as soon as Update runs.
        bonusEarned = false;

        StartCoroutine(AnimateOn());
    }

    IEnumerator AnimateOn()
    {
        currencyCounter.text = rewards.coins.ToString();

        coins.SetActive(false);
        for (int i = 0; i < blueprintPrizes.Length; i++)
        {
            blueprintPrizes[i].gameObject.SetActive(false);
        }

        bonusChanceAccumulator += UnityEngine.Random.value;
        bool offerBonus = bonusChanceAccumulator >= (1f - bonusChance);

        offerBonus = true;

        bonusBlueprintButton2.SetActive(offerBonus);

        bonusBlueprintButton.SetActive(false);
        bonusBlueprint.gameObject.SetActive(false);
        bonusGems.SetActive(false);

        float delay = 0.35f;

        // Waits on unscaled time, so the sequence keeps playing even when Time.timeScale is zero.
        while (delay > 0)
        {
            delay -= Time.unscaledDeltaTime;
            yield return null;
        }

        Vector3[] positions = new Vector3[6];
        // Coins take one slot and each reward item takes one; with 5 reward items itemCount is
        // already 6, so there is no free slot and the bonus is not offered.
        int itemCount = 1 + rewards.rewardItems.Count;
        if (itemCount >= positions.Length)
        {
            offerBonus = false;
        }

        if (offerBonus)
        {
            // Offering the bonus resets its accumulator and reserves one more slot for the bonus
            // button.
            bonusChanceAccumulator = 0;
            itemCount++;
        }

        {
            float topY = topRowPosition.position.y;
            float bottomY = bottomRowPosition.position.y;
            float middleY = (topY + bottomY) / 2;
            // Counts 1 to 3 use a single row centred on x = 0 at the midpoint of the two anchors.
            // Counts 4 to 6 use two rows around each anchor's x. For example, 5 gives a top row at
            // -s, 0 and +s and a bottom row at -s/2 and +s/2.
            if (itemCount == 1)
            {
                positions[0] = new Vector3(0, middleY, 0);
            }
            else if (itemCount == 2)
            {
                positions[0] = new Vector3(-xSpacing * 0.5f, middleY, 0);
                positions[1] = new Vector3(xSpacing * 0.5f, middleY, 0);
            }
            else if (itemCount == 3)
            {
                positions[0] = new Vector3(-xSpacing, middleY, 0);
                positions[1] = new Vector3(0, middleY, 0);
                positions[2] = new Vector3(xSpacing, middleY, 0);
            }
            else if (itemCount == 4)
            {
                positions[0] = new Vector3(topRowPosition.position.x - xSpacing * 0.5f, topY, 0);
                positions[1] = new Vector3(topRowPosition.position.x + xSpacing * 0.5f, topY, 0);
                positions[2] = new Vector3(bottomRowPosition.position.x - xSpacing * 0.5f, bottomY, 0);
                positions[3] = new Vector3(bottomRowPosition.position.x + xSpacing * 0.5f, bottomY, 0);
            }
            else if (itemCount == 5)
            {
                positions[0] = new Vector3(topRowPosition.position.x - xSpacing, topY, 0);
                positions[1] = new Vector3(topRowPosition.position.x, topY, 0);
                positions[2] = new Vector3(topRowPosition.position.x + xSpacing, topY, 0);
                positions[3] = new Vector3(bottomRowPosition.position.x - xSpacing * 0.5f, bottomY, 0);
                positions[4] = new Vector3(bottomRowPosition.position.x + xSpacing * 0.5f, bottomY, 0);
            }
            else if (itemCount >= 6)
            {
                positions[0] = new Vector3(topRowPosition.position.x - xSpacing, topY, 0);
                positions[1] = new Vector3(topRowPosition.position.x, topY, 0);
                positions[2] = new Vector3(topRowPosition.position.x + xSpacing, topY, 0);
                positions[3] = new Vector3(bottomRowPosition.position.x - xSpacing, bottomY, 0);
                positions[4] = new Vector3(bottomRowPosition.position.x, bottomY, 0);
                positions[5] = new Vector3(bottomRowPosition.position.x + xSpacing, bottomY, 0);
            }
        }

        coins.SetActive(true);

        int positionIndex = 0;
        // Coins always take slot 0. The clamp stops the index at 5, so any later items reuse the
        // last slot instead of going past the array.
        coins.transform.position = positions[positionIndex++];
        positionIndex = Mathf.Min(positionIndex, positions.Length - 1);

        List<Transform> itemsTransforms = new List<Transform>();
        itemsTransforms.Add(coins.transform);

        coins.GetComponent<Animator>().Play("Popup");
        SoundEffectDefinition.ResetClipSelection(blueprintPopupSound);
        SoundEffectManager.PlayUISound(blueprintPopupSound);

        delay = 0.30f;

        while (delay > 0)
        {
            delay -= Time.unscaledDeltaTime;
            yield return null;
        }

        // Bounded by both lists, so reward items beyond the number of prize slots are not shown.
        for (int i = 0; i < rewards.rewardItems.Count && i < blueprintPrizes.Length; i++)
        {
            blueprintPrizes[i].transform.position = positions[positionIndex++];
            positionIndex = Mathf.Min(positionIndex, positions.Length - 1);
            blueprintPrizes[i].gameObject.SetActive(true);
            blueprintPrizes[i].Animator.Play("Popup");

            rewards.rewardItems[i].item.MountBlueprint(blueprintPrizes[i].mount);
            // The count format shrinks the "x", so a count of 3 is shown as a small x followed by
            // 3.
            blueprintPrizes[i].counter.SetText(blueprintCountString, rewards.rewardItems[i].count);
            blueprintPrizes[i].itemName.SetText(rewards.rewardItems[i].item.GetLocalisedName());

            SoundEffectManager.PlayUISound(blueprintPopupSound);

            delay = 0.30f;
            while (delay > 0)
            {
                delay -= Time.unscaledDeltaTime;
                yield return null;
            }
        }

        // The bonus anchor is moved to the next slot even when no bonus is offered; only the
        // button's visibility depends on offerBonus.
        bonusPosition.position = positions[positionIndex++];
        positionIndex = Mathf.Min(positionIndex, positions.Length - 1);
        bonusBlueprintButton.SetActive(offerBonus);
        if (offerBonus)
        {
            itemsTransforms.Add(bonusPosition);
            bonusBlueprintButton.GetComponent<Animator>().Play("Popup");
            SoundEffectManager.PlayUISound(blueprintPopupSound);
        }

        delay = 0.25f;
        while (delay > 0)
        {
            delay -= Time.unscaledDeltaTime;
            yield return null;
        }

        if (offerBonus)
        {
            SoundEffectManager.PlayUISound(bonusOfferSound);
        }

        // Runs only after every item has popped in.
        Animator.Play("EnableButtons");
    }

    public static CrateRewardSummaryPopup Show(RewardsCrateRewards rewards)
    {
        // The rewards must be assigned before ShowSummary, because AnimateOn reads them straight
        // away.
        var result = UIPopupMananger.ShowPopup<CrateRewardSummaryPopup>("CrateRewardSummaryPopup", UIMenuManager.StackOptions.Push);
        result.rewards = rewards;
        result.ShowSummary();

        return result;
    }

    /// <summary>
    /// Sends an analytics event before and after requesting the video. BonusEarned is passed as the
    /// completion callback. Without an AdManager instance the method only logs, and no bonus is
    /// granted.
    /// </summary>
    public void BonusPressed()
    {
        GDTYodo1SDK.Instance.AnalyzeForAD("宝箱内广告一");
        if (AdManager.GetInstance())
        {
            AdManager.ShowRewardedVideo("", BonusEarned);
        }
        else
        {
            Debug.Log("admanager is null");
        }
        GDTYodo1SDK.Instance.AnalyzeForAD("宝箱内广告二");
    }

    public void BonusEarned()
    {
        bonusEarned = true;
    }

    void Update()
    {
        if (bonusEarned)
        {
            // The flag is cleared before the coroutine starts, so one earned reward starts exactly
            // one bonus animation.
            bonusEarned = false;
            StartCoroutine(AnimateOnBonus());
        }
    }

    IEnumerator AnimateOnBonus()
    {
        // Both bonus buttons are hidden first, so the bonus cannot be claimed twice.
        bonusBlueprintButton.SetActive(false);
        bonusBlueprintButton2.SetActive(false);

        //bonus reward
        List<InventoryItem> randomPool = new List<InventoryItem>();

        if (randomPool.Count == 0)
        {
            randomPool.AddRange(LoadoutManager.items);
            // Iterates backwards so that RemoveAt does not shift entries that have not been
            // checked yet.
            for (int i = randomPool.Count - 1; i >= 0; i--)
            {
                if (!randomPool[i].CanBeFound())
                {
                    randomPool.RemoveAt(i);
                }
            }
        }
        randomPool.Shuffle();

        InventoryItem bonusItem = CrateRewardPopup.GetRandomItem(randomPool);

        {
            // Same carry-over scheme as the offer roll, but this test is strictly greater than
            // 0.5. For example, rolls of 0.2 and then 0.35 sum to 0.55, so the second attempt wins
            // a blueprint.
            bonusBlueprintAccumulator += UnityEngine.Random.value;

            bool bonusBlueprint2 = bonusBlueprintAccumulator > (1f - bonusBlueprintChance);
            if (bonusBlueprint2)
            {
                bonusBlueprintAccumulator = 0;
            }

            // A blueprint is given only if the roll succeeds and at least one blueprint is
            // available; otherwise the gems branch runs.
            bool wonBonusBlueprint = bonusBlueprint2 && (LoadoutManager.GetBlueprintsAvailable(ItemRarity.All) > 0);

            float delay = 0.35f;

            while (delay > 0)
            {
                delay -= Time.unscaledDeltaTime;
                yield return null;
            }

            if (wonBonusBlueprint && bonusItem != null)
            {
                SoundEffectManager.PlayUISound(bonusBlueprintSound);
                bonusBlueprint.gameObject.SetActive(true);
                bonusBlueprint.Animator.Play("Popup");
                {
                    int parts = 1;

                    // Random.Range over ints excludes the maximum, so % 3 gives 0 to 2. Standard
                    // items get 1 to 3 parts, Heroic items 1 to 2, and every other tier exactly 1.
                    if (bonusItem.tier == ItemRarity.Standard)
                    {
                        parts += (UnityEngine.Random.Range(0, int.MaxValue) % 3);
                    }
                    else if (bonusItem.tier == ItemRarity.Heroic)
                    {
                        parts += (UnityEngine.Random.Range(0, int.MaxValue) % 2);
                    }

                    bonusItem.AddParts(parts);
                    bonusItem.MountBlueprint(bonusBlueprint.mount);
                    bonusBlueprint.counter.SetText(blueprintCountString, parts);
                    bonusBlueprint.itemName.SetText(bonusItem.GetLocalisedName());
                }
            }
            else
            {
                SoundEffectManager.PlayUISound(bonusGemsSound);
                bonusGems.SetActive(true);
                bonusGems.GetComponent<Animator>().Play("Popup");

                // The integer Range excludes its upper bound, so this yields 8 to 15 gems.
                int gems = UnityEngine.Random.Range(8, 16);
                gemsCounter.SetText(gems.ToStringLookup(""));
                VirtualCurrencyManager.SourceCurrency(StatID.CurrencyGems, gems, VirtualCurrencyManager.VirutalCurrencySourceType.BonusAdViewRewards);
            }
        }
        Animator.Play("EnableButtons");
        // Saves after the parts or gems have been granted.
        LoadSaveManager.Save();
    }

    public bool Dismissed { get; set; }

    /// <summary>
    /// Marks the popup dismissed and closes it. If a hero exists, it also triggers the hero's
    /// new-weapon animation and sound.
    /// </summary>
    public void Dismiss()
    {
        Dismissed = true;
        UIPopupMananger.Dismiss(this);

        if (Hero.GetHero() != null)
        {
            Hero.GetHero().Animator.SetTrigger(HeroAnimationHelper.Hash(HeroAnimationProperty.NewWeapon));
            Hero.GetHero().HeroAudio.OnNewItem();
        }
    }
}
