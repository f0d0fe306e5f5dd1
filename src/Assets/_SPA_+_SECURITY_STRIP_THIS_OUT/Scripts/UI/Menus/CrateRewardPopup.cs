/*
 * Runs the crate-opening popup. It clones a container graphic, eases it into a centred pose, plays
 * an opening effect, and rolls coin and gem amounts from rewardsDefinition. It spreads a number of
 * blueprint parts across rarity tiers and then across items, reveals each reward in turn, credits
 * it, saves, and passes the totals to CrateRewardSummaryPopup. Control runs Show → ShowCratePopup
 * → BlendContainerPosition → OpenCoroutine, which also starts BlendContainerToCornerPosition and
 * ends in Dismiss. OnPressed clears waitForInput, the flag that every timed wait in OpenCoroutine
 * polls so a press can cut a stage short.
 */
using Easing;
using JetBrains.Annotations;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class CrateRewardPopup : MonoBehaviour {

    public GameObject                                       coinsIcon;
    public GameObject                                       gemIcon;
    /// <summary>
    /// Assigned by Show before the coroutine chain starts. OpenCoroutine reads it for the coin and
    /// gem ranges, the specific item list, the guaranteed tier and the item counts, so it must be
    /// set before BlendContainerPosition finishes.
    /// </summary>
    private RewardContainer                                 rewardsDefinition;
    public ParticleSystem                                   coinParticles;
    public ParticleSystem                                   gemParticles;
    public ParticleSystem                                   blueprintParticles;

    /// <summary>
    /// Its particles and soundEffect are reassigned before the blueprint, coin and gem phases, so
    /// whatever plays through it uses the effects of the phase on screen.
    /// </summary>
    public AnimationEvent                                   animationEvent;

    public WeaponUIMount                                    currencyUIMount;
    public WeaponUIMount                                    weaponUIMount;
    public Transform                                        containerGraphicParent;
    public Animator                                         rewardAnimator;
    public Transform                                        cornerLocator;
    public GameObject                                       coinsWindow;
    public GameObject                                       gemsWindow;
    public GameObject                                       blueprintsWindow;
    public GameObject                                       blueprintsReward;
    public GameObject                                       coinsReward;
    public GameObject                                       gemsReward;
    public TextMeshPro                                      coinsRewardText;
    public TextMeshPro                                      gemsRewardText;
    public TextMeshPro                                      blueprintsRewardText;
    public InventoryItemBar                                 partsBar;
    public GameObject                                       coinsTotal;
    public GameObject                                       gemsTotal;
    public Renderer                                         teirIcon;
    public TextMeshPro                                      blueprintTeir;
    public TextMeshPro                                      blueprintItemName;
    /// <summary>
    /// Indexed by (int)item.tier when a blueprint is shown, so it needs an entry for every rarity
    /// an awarded item can have.
    /// </summary>
    public RarityGraphicDefinition[]                        tierDefinition;
    /// <summary>
    /// Clone made in ShowCratePopup, moved by both blend coroutines, and destroyed in Dismiss.
    /// </summary>
    private GameObject                                      containerInstance;
    /// <summary>
    /// May be null when the clone has no Animator. The opening then waits a fixed 0.5 s, and every
    /// reveal animation block in OpenCoroutine is skipped.
    /// </summary>
    private Animator                                        containerInstanceAnimator;

    public LightningBolt                                    lightningEffect;
    public GameObject                                       screenFlashEffect;
    
    [Header( "Audio" )]
    public SoundEffectDefinition                            lightning_strike;
    public SoundEffectDefinition                            chest_rattle_and_open;
    public SoundEffectDefinition                            reward_slide_in;
    public SoundEffectDefinition                            coins_reward_VFX;
    public SoundEffectDefinition                            UI_leave_screen_whoosh_down;
    public SoundEffectDefinition                            UI_enter_screen_right_to_centre;
    public SoundEffectDefinition                            blueprint_revealed_VFX;

    /// <summary>
    /// While true, waits run to their full length. OnPressed sets it false, which ends the running
    /// wait loop at its next check. Several stages set it back to true, so one press skips only up
    /// to the next reset. Waits that do not reset it are also cut short until a later stage resets
    /// it.
    /// </summary>
    private bool                                            waitForInput                  = true;


    /// <summary>
    /// Weighted pick by GetFindChance. For example, chances 1 and 3 give a total of 4. A random
    /// value of 2.0 passes the first item (sum 1) and returns the second (sum 4 ≥ 2). Logs and
    /// returns null on an empty list.
    /// </summary>
    public static InventoryItem GetRandomItem( List<InventoryItem> items )
    {
        if ( items.Count == 0 ) {
            Debug.LogError( "List empty!" );
            return null;
        }

        float totalRarityWeights = 0.0f;
        for ( int i = 0 ; i < items.Count ; i++ ) {
            totalRarityWeights += items[i].GetFindChance();
        }
        var random = UnityEngine.Random.value * totalRarityWeights;
        var sum = 0.0f;
        for ( var i = 0 ; i < items.Count ; i++ ) {
            sum += items[i].GetFindChance();
            if ( sum >= random ) {
                return items[i];
            }
        }
        // Reached only if float rounding leaves the running sum just below the random value. If
        // every chance is zero, the loop already returns the first item, because 0 ≥ 0.
        return items[0];
    }


    /// <summary>
    /// Sums the counts of the reward entries whose item equals the given one under ==. Callers
    /// subtract this from GetUpgradePartsAvailable to get the parts still free for that item.
    /// </summary>
    private static int GetAwardedCount( List<RewardItem> rewardItems, InventoryItem item )
    {
        var total = 0;
        for ( int i = 0 ; i < rewardItems.Count ; i++ ) {
            if ( rewardItems[i].item == item ) {
                total += rewardItems[i].count;
            }
        }
        return total;
    }


    /// <summary>
    /// Main sequence: intro effects, the container opening, the reward roll, a reveal of each
    /// blueprint entry, then the coins and gems, then objectives, save and hand-off to the summary
    /// popup. Every wait uses unscaled or realtime time, so timeScale does not slow it.
    /// </summary>
    private IEnumerator OpenCoroutine()
    {
        // Stops music from auto-restarting and fades it out for the sequence. Both are undone at
        // the end of this coroutine.
        AudioController.GetInstance().musicSource.AutoStartDefaultTrack(false);
        AudioController.GetInstance().musicSource.FadeOut();
        // Hides every reward panel and the parts bar so nothing shows before its phase.
        partsBar.Hide();
        gemsWindow.gameObject.SetActive(false);
        blueprintsWindow.gameObject.SetActive(false);
        gemsTotal.SetActive(false);
        gemsReward.SetActive(false);
        blueprintsReward.SetActive(false);
        coinsWindow.gameObject.SetActive(false);
        coinsTotal.SetActive(false);
        coinsReward.SetActive(false);

        SoundEffectManager.Play( reward_slide_in, gameObject );
        // Two pooled bolts spawn at the popup, scaled 1.5, and are started with opposite offsets
        // (0, 8, 0) and (0, -8, 0).
        var lightning1 = ObjectPoolManager.InstantiatePooled< LightningBolt >( lightningEffect, transform.position, Quaternion.identity );
        lightning1.transform.localScale = Vector3.one * 1.5f;
        lightning1.StartLightningEffect( new Vector3( 0, 8, 0 ) );

        var lightning2 = ObjectPoolManager.InstantiatePooled< LightningBolt >( lightningEffect, transform.position, Quaternion.identity );
        lightning2.transform.localScale = Vector3.one * 1.5f;
        lightning2.StartLightningEffect( new Vector3( 0, -8, 0 ) );

        // Muted for the whole sequence and unmuted just before the objective events.
        PodiumMenuBackground.MuteSound( true );

        SoundEffectManager.Play( lightning_strike, gameObject );
        ObjectPoolManager.InstantiatePooled( screenFlashEffect, transform.position, Quaternion.identity );
        ObjectPoolManager.InstantiatePooled( screenFlashEffect, transform.position, Quaternion.identity );

        var animationDelay = 0.0f;
        // Calling Update(0) on both sides of Play makes GetCurrentAnimatorStateInfo report the
        // "Opening" state in this same frame, so its length can be read at once. The wait is
        // capped at 5 seconds.
        if ( containerInstanceAnimator != null ) {
            containerInstanceAnimator.Update( 0 );
            containerInstanceAnimator.Play( "Opening" );
            containerInstanceAnimator.Update( 0 );
            SoundEffectManager.Play( chest_rattle_and_open, gameObject );
            var stateInfo = containerInstanceAnimator.GetCurrentAnimatorStateInfo( 0 );
            animationDelay = Mathf.Min( stateInfo.length, 5 );
            waitForInput = true;
            // Counts down the clip length unless the player presses. On a press, the clip jumps to
            // normalised time 1 so the container shows fully open.
            while ( waitForInput && animationDelay > 0.0f ) {
                animationDelay -= Time.unscaledDeltaTime;
                yield return null;
            }
            if ( !waitForInput ) {
                containerInstanceAnimator.Play( "Opening", 0, 1.0f );
            }
        } else {
            yield return new WaitForSecondsRealtime( 0.5f );
        }

        // This 0.2 s pause runs only if nothing was pressed. Without an animator the total is 0.5
        // + 0.2 s, unless a press came earlier.
        if ( waitForInput ) {
            yield return new WaitForSecondsRealtime( 0.2f );
        }

        // Runs alongside the rest of this coroutine; the reward roll below does not wait for it.
        StartCoroutine( BlendContainerToCornerPosition() );

        currencyUIMount.ClearWeaponMount();
        weaponUIMount.ClearWeaponMount();

        // Both amounts are rolled once here. The eagles range becomes the gem reward, and any
        // amount above zero counts as a currency reward when choosing the last container
        // animation.
        var coinRewardValue = rewardsDefinition.coins.RandomRangeInt();
        var gemRewardValue = rewardsDefinition.eagles.RandomRangeInt();
        var hasCurrencyRewards = coinRewardValue > 0 || gemRewardValue > 0;

        // Item pool: the specific items that still have upgrade parts available. If none qualify,
        // the pool is all LoadoutManager items that CanBeFound. Removal walks backwards so
        // RemoveAt does not skip the next element.
        var availableItemsGivenTier = new List<InventoryItem>();
        if ( rewardsDefinition.specificItems.Length > 0 ) {
            for ( var i = 0 ; i < rewardsDefinition.specificItems.Length ; i++ ) {
                if ( rewardsDefinition.specificItems[i].GetUpgradePartsAvailable() > 0 ) {
                    availableItemsGivenTier.Add( rewardsDefinition.specificItems[i] );
                }
            }
        }
        if (availableItemsGivenTier.Count == 0)
        {
            availableItemsGivenTier.AddRange(LoadoutManager.items);
            for ( var i = availableItemsGivenTier.Count - 1 ; i >= 0 ; i-- ) {
                if ( !availableItemsGivenTier[i].CanBeFound() ) {
                    availableItemsGivenTier.RemoveAt( i );
                }
            }
        }

        var sumRarityWeight = InventoryItem.GetSumRarityWeight();

        // Number of parts to award per tier, indexed by (int)ItemRarity, with four slots.
        var numInTiers = new[] { 0, 0, 0, 0 };

        int numTierItemsAwarded = 0;
        // A non-Standard guaranteed tier pre-books TotalOfTeir parts in that tier. The first
        // TotalOfTeir rolls below then only adjust these instead of adding new ones.
        if ( rewardsDefinition.atLeastOneOfTeir != ItemRarity.Standard ) {
            numTierItemsAwarded += rewardsDefinition.TotalOfTeir;
            numInTiers[(int)rewardsDefinition.atLeastOneOfTeir] += rewardsDefinition.TotalOfTeir;
        }

        // Each roll picks a tier slot by cumulative rarity weight. For the first
        // numTierItemsAwarded rolls, a roll landing on a slot above the guaranteed one moves one
        // booked part up to that slot, and any other roll leaves the booking alone. Example: a
        // guarantee at slot g with TotalOfTeir 1 and numRewardItems 3. Roll 0 lands at or below g,
        // so nothing changes. Rolls 1 and 2 each add one part to their slot, for 3 parts in all.
        for ( var i = 0 ; i < rewardsDefinition.numRewardItems ; i++ ) {
            var assigned                                        = false;
            var sum                                             = 0.0f;
            var random                                          = UnityEngine.Random.value * sumRarityWeight;
            for ( int j = 0 ; j < 4 ; j++ ) {
                sum += InventoryItem.GetRarityWeight( (ItemRarity)j );
                if ( sum >= random ) {
                    if ( numTierItemsAwarded > i ) {
                        if ( j > (int)rewardsDefinition.atLeastOneOfTeir ) {
                            numInTiers[j]++;
                            numInTiers[(int)rewardsDefinition.atLeastOneOfTeir]--;
                        }
                        assigned = true;
                        break;
                    } else {
                        numInTiers[j]++;
                        assigned = true;
                        break;
                    }
                }
            }
            // Covers a roll that float rounding leaves past the last cumulative weight; that roll
            // counts in slot 3.
            if ( !assigned ) {
                numInTiers[3]++;
            }
        }

        // Integer division. For example, 10 reward items and 4 unique items give 2 + 2 = 4.
        // Because the integer Random.Range excludes its upper bound, one pick then awards at most
        // 3 parts.
        var minItemCountPerRarity               = 2 + rewardsDefinition.numRewardItems / rewardsDefinition.maxUniqueItems;
        var rewardsSummary                      = new RewardsCrateRewards();
        rewardsSummary.showAdBonus              = rewardsDefinition.adBonusItem;
        rewardsSummary.coins                    = coinRewardValue;
        rewardsSummary.gems                     = gemRewardValue;
        rewardsSummary.rewardItems              = new List<RewardItem>();

        // Shuffles the pool, then buckets it by tier and totals the parts still available in each
        // tier.
        availableItemsGivenTier.Shuffle();
        var numStandardItems = 0;
        var numHeroicItems = 0;
        var numEpicItems = 0;
        var numEliteItems = 0;
        List<InventoryItem> standardItems               = new List<InventoryItem>();
        List<InventoryItem> heroicItems                 = new List<InventoryItem>();
        List<InventoryItem> epicItems                   = new List<InventoryItem>();
        List<InventoryItem> eliteItems                  = new List<InventoryItem>();
        for ( var i = 0 ; i < availableItemsGivenTier.Count ; i++ ) {
            switch ( availableItemsGivenTier[i].tier ) {
                case ItemRarity.Standard:
                    numStandardItems += availableItemsGivenTier[i].GetUpgradePartsAvailable();
                    standardItems.Add( availableItemsGivenTier[i] );
                    break;
                case ItemRarity.Heroic:
                    numHeroicItems += availableItemsGivenTier[i].GetUpgradePartsAvailable();
                    heroicItems.Add( availableItemsGivenTier[i] );
                    break;
                case ItemRarity.Epic:
                    numEpicItems += availableItemsGivenTier[i].GetUpgradePartsAvailable();
                    epicItems.Add( availableItemsGivenTier[i] );
                    break;
                case ItemRarity.Elite:
                    numEliteItems += availableItemsGivenTier[i].GetUpgradePartsAvailable();
                    eliteItems.Add( availableItemsGivenTier[i] );
                    break;
            }
        }

        // A tier asking for more parts than its items hold passes the excess up one tier. For
        // example, Standard asking 5 with 3 available keeps 3 and adds 2 to Heroic. Epic's excess
        // lands in Elite.
        if ( numInTiers[(int)ItemRarity.Standard] > numStandardItems ) {
            numInTiers[(int)ItemRarity.Heroic] += numInTiers[(int)ItemRarity.Standard] - numStandardItems;
            numInTiers[(int)ItemRarity.Standard] = numStandardItems;
        }
        if ( numInTiers[(int)ItemRarity.Heroic] > numHeroicItems ) {
            numInTiers[(int)ItemRarity.Epic] += numInTiers[(int)ItemRarity.Heroic] - numHeroicItems;
            numInTiers[(int)ItemRarity.Heroic] = numHeroicItems;
        }
        if ( numInTiers[(int)ItemRarity.Epic] > numEpicItems ) {
            numInTiers[(int)ItemRarity.Elite] += numInTiers[(int)ItemRarity.Epic] - numEpicItems;
            numInTiers[(int)ItemRarity.Epic] = numEpicItems;
        }

        // Tiers are filled from Elite down, so a tier that runs dry can push its remainder to the
        // next lower tier before that tier is processed.
        while ( numInTiers[(int)ItemRarity.Elite] > 0 ) {
            if ( numEliteItems == 0 || eliteItems.Count == 0 ) {
                numInTiers[(int)ItemRarity.Epic] += numInTiers[(int)ItemRarity.Elite];
                numInTiers[(int)ItemRarity.Elite] = 0;
                break;
            }
            // Takes one weighted pick from the tier, capped by the item's remaining parts and the
            // tier's remaining count. For example, with a limit of 4, 2 parts left and 5 still
            // needed: itemCount is 2 and Random.Range(1, 3) gives 1 or 2. When partsLeft is 0,
            // Range(1, 1) returns 1, the clamp cuts it to 0, and the item leaves the pool.
            var item = GetRandomItem( eliteItems );
            var partsLeft = item.GetUpgradePartsAvailable() - GetAwardedCount( rewardsSummary.rewardItems, item );
            var itemCount = Mathf.Min( partsLeft, numInTiers[(int)ItemRarity.Elite] );
            var count = Random.Range( 1, Mathf.Min(minItemCountPerRarity, itemCount + 1) );
            if ( count > itemCount ) {
                count = itemCount;
            }
            // An item whose free parts are used up is dropped from the tier list, so GetRandomItem
            // cannot choose it again.
            if ( count >= partsLeft ) {
                eliteItems.Remove( item );
            }
            // Adds to an existing entry for the same item rather than creating a duplicate. Each
            // entry is read into a local and written back at its index.
            var found = false;
            for ( int i = 0 ; i < rewardsSummary.rewardItems.Count ; i++ ) {
                var updateExisting = rewardsSummary.rewardItems[i];
                if ( item == updateExisting.item ) {
                    found = true;
                    updateExisting.count += count;
                }
                rewardsSummary.rewardItems[i] = updateExisting;
            }
            if ( !found ) {
                rewardsSummary.rewardItems.Add( new RewardItem( item, count ) );
            }
            // Both the tier's remaining parts pool and the tier's requested count shrink by the
            // amount awarded.
            numEliteItems -= count;
            numInTiers[(int)ItemRarity.Elite] -= count;
        }

        while ( numInTiers[(int)ItemRarity.Epic] > 0 ) {
            // Epic runs dry, so the remainder moves down to Heroic.
            if ( numEpicItems == 0 || epicItems.Count == 0 ) {
                numInTiers[(int)ItemRarity.Heroic] += numInTiers[(int)ItemRarity.Epic];
                numInTiers[(int)ItemRarity.Epic] = 0;
                break;
            }
            var item = GetRandomItem( epicItems );
            var partsLeft = item.GetUpgradePartsAvailable() - GetAwardedCount( rewardsSummary.rewardItems, item );
            var itemCount = Mathf.Min( partsLeft, numInTiers[(int)ItemRarity.Epic] );
            var count = Random.Range( 1, Mathf.Min(minItemCountPerRarity, itemCount + 1) );
            if ( count > itemCount ) {
                count = itemCount;
            }
            if ( count >= partsLeft ) {
                epicItems.Remove( item );
            }
            var found = false;
            for ( int i = 0 ; i < rewardsSummary.rewardItems.Count ; i++ ) {
                var updateExisting = rewardsSummary.rewardItems[i];
                if ( item == updateExisting.item ) {
                    found = true;
                    updateExisting.count += count;
                }
                rewardsSummary.rewardItems[i] = updateExisting;
            }
            if ( !found ) {
                rewardsSummary.rewardItems.Add( new RewardItem( item, count ) );
            }
            numEpicItems -= count;
            numInTiers[(int)ItemRarity.Epic] -= count;
        }

        while ( numInTiers[(int)ItemRarity.Heroic] > 0 ) {
            // Heroic runs dry, so the remainder moves down to Standard.
            if ( numHeroicItems == 0 || heroicItems.Count == 0 ) {
                numInTiers[(int)ItemRarity.Standard] += numInTiers[(int)ItemRarity.Heroic];
                numInTiers[(int)ItemRarity.Heroic] = 0;
                break;
            }
            var item = GetRandomItem( heroicItems );
            var partsLeft = item.GetUpgradePartsAvailable() - GetAwardedCount( rewardsSummary.rewardItems, item );
            var itemCount = Mathf.Min( partsLeft, numInTiers[(int)ItemRarity.Heroic] );
            var count = Random.Range( 1, Mathf.Min(minItemCountPerRarity, itemCount + 1) );
            if ( count > itemCount ) {
                count = itemCount;
            }
            if ( count >= partsLeft ) {
                heroicItems.Remove( item );
            }
            var found = false;
            for ( int i = 0 ; i < rewardsSummary.rewardItems.Count ; i++ ) {
                var updateExisting = rewardsSummary.rewardItems[i];
                if ( item == updateExisting.item ) {
                    found = true;
                    updateExisting.count += count;
                }
                rewardsSummary.rewardItems[i] = updateExisting;
            }
            if ( !found ) {
                rewardsSummary.rewardItems.Add( new RewardItem( item, count ) );
            }
            numHeroicItems -= count;
            numInTiers[(int)ItemRarity.Heroic] -= count;
        }

        // Free unique-entry slots, never below 1. For example, a limit of 4 with 3 entries already
        // gives 1 slot.
        var numItemsInRewards = rewardsSummary.rewardItems.Count;
        var numRewardSlotsRemaining = Mathf.Max(1, rewardsDefinition.maxUniqueItems - numItemsInRewards);
        var numStandardStillToFind = 0;
        while ( numInTiers[(int)ItemRarity.Standard] > 0 ) {
            // With no Standard items left, the remainder is kept and spread over the existing
            // entries below instead of moving down a tier.
            if ( numStandardItems == 0 || standardItems.Count == 0 ) {
                numStandardStillToFind = numInTiers[(int)ItemRarity.Standard];
                numInTiers[(int)ItemRarity.Standard] = 0;
                break;
            }
            var item = GetRandomItem( standardItems );
            var partsLeft = item.GetUpgradePartsAvailable() - GetAwardedCount( rewardsSummary.rewardItems, item );
            var itemCount = Mathf.Min( partsLeft, numInTiers[(int)ItemRarity.Standard] );
            var count = Random.Range( 1, Mathf.Min(minItemCountPerRarity, itemCount + 1) );
            if ( count > itemCount ) {
                count = itemCount;
            }

            // On the last free slot, the pick takes every part it can, up to the remaining count,
            // to limit how many new entries the Standard tier creates.
            if ( numRewardSlotsRemaining <= 1 ) {
                count = itemCount;
            }
            if ( count >= partsLeft ) {
                standardItems.Remove( item );
            }

            var found = false;
            for ( int i = 0 ; i < rewardsSummary.rewardItems.Count ; i++ ) {
                var updateExisting = rewardsSummary.rewardItems[i];
                if ( item == updateExisting.item ) {
                    found = true;
                    updateExisting.count += count;
                }
                rewardsSummary.rewardItems[i] = updateExisting;
            }
            if ( !found ) {
                rewardsSummary.rewardItems.Add( new RewardItem( item, count ) );
            }
            numStandardItems -= count;
            numInTiers[(int)ItemRarity.Standard] -= count;
            // Can drop to zero or below; the max in its initialiser applies only once.
            numRewardSlotsRemaining--;
        }

        // Tops up entries from the last one back, each to at most its available parts. For
        // example, 3 parts still to find and a last entry holding 4 of 5 give that entry +1,
        // leaving 2 for the earlier entries. Parts no entry can hold are not awarded.
        for ( var i = rewardsSummary.rewardItems.Count - 1 ; i >= 0 ; i-- ) {
            if ( numStandardStillToFind <= 0 ) {
                break;
            }
            var existing = rewardsSummary.rewardItems[i];
            var itemsStillCanhold = Mathf.Min( numStandardStillToFind, existing.item.GetUpgradePartsAvailable() - existing.count );
            if ( itemsStillCanhold > 0 ) {
                existing.count += itemsStillCanhold;
                rewardsSummary.rewardItems[i] = existing;
                numStandardStillToFind -= itemsStillCanhold;
            }
        }

        // Switches the display to the blueprint panel for the per-item reveals.
        var wait = 0.5f;
        coinsWindow.gameObject.SetActive(false);
        gemsWindow.gameObject.SetActive(false);
        blueprintsWindow.gameObject.SetActive(true);
        coinsTotal.gameObject.SetActive(false);
        gemsTotal.gameObject.SetActive(false);
        coinsReward.gameObject.SetActive(false);
        gemsReward.gameObject.SetActive(false);
        blueprintsReward.gameObject.SetActive(true);

        // Normalised time that RewardOn jumps to when a press arrives before the clip reaches it.
        var animationSkipPosition = 0.62f;
        animationEvent.particles = blueprintParticles;
        animationEvent.soundEffect = blueprint_revealed_VFX;
        // Each entry fills in the tier visuals, name and count, shows the bar at the item's
        // current parts, and mounts its blueprint model.
        for ( var i = 0 ; i < rewardsSummary.rewardItems.Count ; i++ ) {
            var rewardItem = rewardsSummary.rewardItems[i];

            teirIcon.sharedMaterial = tierDefinition[(int)rewardItem.item.tier].iconMaterial;
            blueprintTeir.colorGradient = tierDefinition[(int)rewardItem.item.tier].textGradient;
            blueprintTeir.text = tierDefinition[(int)rewardItem.item.tier].GetLocalisedName();
            blueprintItemName.text = rewardItem.item.GetLocalisedName();
            var rewardValue = rewardItem.count;
            blueprintsRewardText.text = rewardValue.ToStringLookup();
            partsBar.SetBar(
                rewardItem.item.ItemPartsForCurrentLevel,
                rewardItem.item.GetUpgradePartsRequired(),
                rewardItem.item.CanAffordUpgrade(),
                "ID_ITEM_BAR_BLUEPRINTS_SHORT" );

            coinsTotal.SetActive( false );

            rewardItem.item.MountBlueprint( weaponUIMount );

            if ( containerInstanceAnimator != null ) {
                // Only the last blueprint plays the container's "Final_Item" state, and only when
                // no coin or gem phase follows. Otherwise the container plays "Item".
                if ( i == rewardsSummary.rewardItems.Count - 1 && !hasCurrencyRewards ) {
                    rewardAnimator.Play( "RewardOn" );
                    SoundEffectManager.Play( UI_enter_screen_right_to_centre, gameObject );
                    // Update(0) after Play lets the state info below return RewardOn's length in
                    // this same frame.
                    rewardAnimator.Update( 0.0f );
                    containerInstanceAnimator.CrossFadeInFixedTime( "Final_Item", 0.1f, -1 );
                    var stateInfo = rewardAnimator.GetCurrentAnimatorStateInfo( 0 );
                    animationDelay = stateInfo.length;
                    while ( waitForInput && animationDelay > 0.0f ) {
                        animationDelay -= Time.unscaledDeltaTime;
                        yield return null;
                    }

                    if ( !waitForInput ) {
                        stateInfo = rewardAnimator.GetCurrentAnimatorStateInfo( 0 );
                        if ( stateInfo.normalizedTime < animationSkipPosition ) {
                            rewardAnimator.Play( "RewardOn", 0, animationSkipPosition );
                        }
                    }
                    // Reset so the press that skipped RewardOn does not also skip the 0.5 s hold
                    // and the short tally wait.
                    waitForInput = true;
                    wait = 0.5f;
                    while ( wait > 0.0f && waitForInput ) {
                        wait -= Time.unscaledDeltaTime;
                        yield return null;
                    }

                    rewardAnimator.CrossFadeInFixedTime( "RewardTally", 0.1f, -1, 0.0f );
                    wait = 0.1f;
                    while ( wait > 0.0f && waitForInput ) {
                        wait -= Time.unscaledDeltaTime;
                        yield return null;
                    }
                } else {
                    rewardAnimator.Play( "RewardOn" );
                    SoundEffectManager.Play( UI_enter_screen_right_to_centre, gameObject );
                    rewardAnimator.Update( 0.0f );
                    containerInstanceAnimator.CrossFadeInFixedTime( "Item", 0.1f, -1 );
                    var stateInfo = rewardAnimator.GetCurrentAnimatorStateInfo( 0 );
                    animationDelay = stateInfo.length;
                    while ( waitForInput && animationDelay > 0.0f ) {
                        animationDelay -= Time.unscaledDeltaTime;
                        yield return null;
                    }

                    if ( !waitForInput ) {
                        stateInfo = rewardAnimator.GetCurrentAnimatorStateInfo( 0 );
                        if ( stateInfo.normalizedTime < animationSkipPosition ) {
                            rewardAnimator.Play( "RewardOn", 0, animationSkipPosition );
                        }
                    }
                    waitForInput = true;
                    wait = 0.5f;
                    while ( wait > 0.0f && waitForInput ) {
                        wait -= Time.unscaledDeltaTime;
                        yield return null;
                    }

                    rewardAnimator.CrossFadeInFixedTime( "RewardTally", 0.1f, -1, 0.0f );
                    wait = 0.1f;
                    while ( wait > 0.0f && waitForInput ) {
                        wait -= Time.unscaledDeltaTime;
                        yield return null;
                    }
                }
            }

            // The bar animates from the current parts to current + reward. AddParts runs
            // afterwards, so the starting value and the CanAffordUpgrade flag here reflect the
            // state before the award.
            partsBar.AnimateBar(
                rewardItem.item.GetUpgradePartsRequired(),
                rewardItem.item.ItemPartsForCurrentLevel,
                rewardItem.item.ItemPartsForCurrentLevel + rewardValue,
                rewardItem.item.CanAffordUpgrade(),
                "ID_ITEM_BAR_BLUEPRINTS_SHORT" );
            
            rewardItem.item.AddParts( rewardValue );
            
            // This hold does not reset waitForInput, so an earlier uncleared press also shortens
            // it and the RewardOff wait.
            wait = 0.5f;
            while ( wait > 0.0f && waitForInput ) {
                wait -= Time.unscaledDeltaTime;
                yield return null;
            }

            rewardAnimator.Play( "RewardOff" );
            SoundEffectManager.Play( UI_leave_screen_whoosh_down, gameObject );
            rewardAnimator.Update( 0.0f );
            var stateInfo2 = rewardAnimator.GetCurrentAnimatorStateInfo( 0 );
            animationDelay = stateInfo2.length;
            while ( waitForInput && animationDelay > 0.0f ) {
                animationDelay -= Time.unscaledDeltaTime;
                yield return null;
            }
        }

        // Clears the blueprint display before the currency phases.
        currencyUIMount.ClearWeaponMount();
        weaponUIMount.ClearWeaponMount();
        blueprintsWindow.gameObject.SetActive( false );
        blueprintsReward.gameObject.SetActive( false );
        partsBar.Hide();

        // Coin phase, shown only for a positive amount. The container plays "Final_Item" if no gem
        // phase follows, otherwise "Item".
        if ( rewardsSummary.coins > 0 ) {
            coinsWindow.gameObject.SetActive(true);
            coinsTotal.SetActive(true);
            coinsReward.SetActive(true);
            currencyUIMount.MountInstanceOfPrefab( coinsIcon, false );
            coinsRewardText.text = rewardsSummary.coins.ToString();
            SoundEffectManager.Play( UI_enter_screen_right_to_centre, gameObject );

            animationEvent.particles = coinParticles;
            animationEvent.soundEffect = coins_reward_VFX;

            if ( containerInstanceAnimator != null ) {
                rewardAnimator.Play( "RewardOn" );
                rewardAnimator.Update( 0.0f );
                var state = "";
                if ( gemRewardValue <= 0 ) {
                    state = "Final_Item";
                } else {
                    state = "Item";
                }
                containerInstanceAnimator.CrossFadeInFixedTime( state, 0.1f, -1 );
                var stateInfo = rewardAnimator.GetCurrentAnimatorStateInfo( 0 );
                animationDelay = stateInfo.length;
                while ( waitForInput && animationDelay > 0.0f ) {
                    animationDelay -= Time.unscaledDeltaTime;
                    yield return null;
                }

                if ( !waitForInput ) {
                    stateInfo = rewardAnimator.GetCurrentAnimatorStateInfo( 0 );
                    if ( stateInfo.normalizedTime < animationSkipPosition ) {
                        rewardAnimator.Play( "RewardOn", 0, animationSkipPosition );
                    }
                }
                waitForInput = true;
                wait = 0.5f;
                while ( wait > 0.0f && waitForInput ) {
                    wait -= Time.unscaledDeltaTime;
                    yield return null;
                }

                rewardAnimator.CrossFadeInFixedTime( "RewardTally", 0.1f, -1, 0.0f );
                wait = 0.1f;
                while ( wait > 0.0f && waitForInput ) {
                    wait -= Time.unscaledDeltaTime;
                    yield return null;
                }
            }

            // The coins are credited after the reveal animation, whether or not it was skipped.
            VirtualCurrencyManager.SourceCurrency( StatID.CurrencyCoins, coinRewardValue, VirtualCurrencyManager.VirutalCurrencySourceType.Reward );

            wait = 0.5f;
            while ( wait > 0.0f && waitForInput ) {
                wait -= Time.unscaledDeltaTime;
                yield return null;
            }

            rewardAnimator.Play( "RewardOff" );
            SoundEffectManager.Play( UI_leave_screen_whoosh_down, gameObject );
            rewardAnimator.Update( 0.0f );
            var stateInfo2 = rewardAnimator.GetCurrentAnimatorStateInfo( 0 );
            animationDelay = stateInfo2.length;
            while ( waitForInput && animationDelay > 0.0f ) {
                animationDelay -= Time.unscaledDeltaTime;
                yield return null;
            }
        }


        // Gem phase, always the last reveal, so the container plays "Final_Item". The coin VFX
        // sound is reused for it.
        if ( rewardsSummary.gems > 0 ) {
            coinsWindow.gameObject.SetActive(false);
            gemsWindow.gameObject.SetActive(true);
            coinsTotal.SetActive(false);
            gemsTotal.gameObject.SetActive(true);
            coinsReward.SetActive(false);
            gemsReward.gameObject.SetActive(true);

            currencyUIMount.MountInstanceOfPrefab( gemIcon, false );
            gemsRewardText.text = rewardsSummary.gems.ToStringLookup();
            SoundEffectManager.Play( reward_slide_in, gameObject );

            animationEvent.particles = gemParticles;
            animationEvent.soundEffect = coins_reward_VFX;

            if ( containerInstanceAnimator != null ) {
                rewardAnimator.Play( "RewardOn" );
                rewardAnimator.Update( 0.0f );
                containerInstanceAnimator.CrossFadeInFixedTime( "Final_Item", 0.1f, -1 );
                var stateInfo = rewardAnimator.GetCurrentAnimatorStateInfo( 0 );
                animationDelay = stateInfo.length;
                while ( waitForInput && animationDelay > 0.0f ) {
                    animationDelay -= Time.unscaledDeltaTime;
                    yield return null;
                }

                if ( !waitForInput ) {
                    stateInfo = rewardAnimator.GetCurrentAnimatorStateInfo( 0 );
                    if ( stateInfo.normalizedTime < animationSkipPosition ) {
                        rewardAnimator.Play( "RewardOn", 0, animationSkipPosition );
                    }
                }

                waitForInput = true;
                wait = 0.5f;
                while ( wait > 0.0f && waitForInput ) {
                    wait -= Time.unscaledDeltaTime;
                    yield return null;
                }

                rewardAnimator.CrossFadeInFixedTime( "RewardTally", 0.1f, -1, 0.0f );
                wait = 0.1f;
                while ( wait > 0.0f && waitForInput ) {
                    wait -= Time.unscaledDeltaTime;
                    yield return null;
                }
            }

            VirtualCurrencyManager.SourceCurrency( StatID.CurrencyGems, gemRewardValue, VirtualCurrencyManager.VirutalCurrencySourceType.Reward );

            // Reset here, so a press during the tally does not cut the 0.5 s hold short.
            waitForInput = true;
            wait = 0.5f;
            while ( wait > 0.0f && waitForInput ) {
                wait -= Time.unscaledDeltaTime;
                yield return null;
            }

            rewardAnimator.Play( "RewardOff" );
            SoundEffectManager.Play( UI_leave_screen_whoosh_down, gameObject );
            rewardAnimator.Update( 0.0f );
            var stateInfo2 = rewardAnimator.GetCurrentAnimatorStateInfo( 0 );
            animationDelay = stateInfo2.length;
            while ( waitForInput && animationDelay > 0.0f ) {
                animationDelay -= Time.unscaledDeltaTime;
                yield return null;
            }
        }

        // Undoes the music and background muting done at the start.
        AudioController.GetInstance().musicSource.AutoStartDefaultTrack(true);
        AudioController.GetInstance().musicSource.FadeInDefaultTrack();
        PodiumMenuBackground.MuteSound( false );

        // Fires the general open event, then one for the crate's guaranteed tier. A Standard
        // guarantee fires the Standard event.
        Objective.TriggerObjectiveEvent( "OpenRewardCase", 1.0f );

        switch ( rewardsDefinition.atLeastOneOfTeir ) {
            case ItemRarity.Standard:
                Objective.TriggerObjectiveEvent("OpenRewardCaseStandard", 1);
                break;
            case ItemRarity.Heroic:
                Objective.TriggerObjectiveEvent( "OpenRewardCaseHeroic", 1);
                break;
            case ItemRarity.Epic:
                Objective.TriggerObjectiveEvent( "OpenRewardCaseEpic", 1);
                break;
            case ItemRarity.Elite:
                Objective.TriggerObjectiveEvent( "OpenRewardCaseElite", 1);
                break;
        }

        // Saves after every AddParts and currency credit. The popup is then dismissed, which
        // destroys the container clone, and the summary popup gets the totals and the ad-bonus
        // flag.
        LoadSaveManager.Save();

        Dismiss();
        CrateRewardSummaryPopup.Show( rewardsSummary );
    }


    /// <summary>
    /// Eases the container's world position and rotation, and its localScale, toward cornerLocator
    /// over 0.2 s of real time with a sinusoidal in-out curve.
    /// </summary>
    IEnumerator BlendContainerToCornerPosition()
    {
        var startPosition = containerInstance.transform.position;
        var startScale = containerInstance.transform.localScale;
        var startRotation = containerInstance.transform.rotation;
        var startBlend = Time.realtimeSinceStartup;
        var blendTime = 0.2f;
        var blending = true;
        while ( blending ) {
            // InverseLerp with the end time first gives 1 at the start and 0 after blendTime.
            // Subtracting from 1 turns this into a clamped 0→1 progress.
            var fraction = 1 - Mathf.InverseLerp( startBlend + blendTime, startBlend, Time.realtimeSinceStartup );
            var t = Sinusoidal.InOut( fraction );
            containerInstance.transform.position = Vector3.Lerp( startPosition, cornerLocator.position, t );
            containerInstance.transform.localScale = Vector3.Lerp( startScale, cornerLocator.localScale, t );
            containerInstance.transform.rotation = Quaternion.Slerp( startRotation, cornerLocator.rotation, t );
            yield return null;
            // Checked after the yield, so the pose for a fraction of 1 is applied before the loop
            // ends.
            if ( fraction >= 1 ) {
                blending = false;
            }
        }
    }


    /// <summary>
    /// Hides every panel, then over 0.5 s of real time eases the clone's local pose to scale one
    /// and identity rotation. Its local position goes to the negated centre from CalculateBounds,
    /// which is measured once before the blend. It starts OpenCoroutine only when the blend is
    /// done.
    /// </summary>
    IEnumerator BlendContainerPosition()
    {
        partsBar.Hide();
        gemsWindow.gameObject.SetActive(false);
        blueprintsWindow.gameObject.SetActive(false);
        gemsTotal.SetActive(false);
        gemsReward.SetActive(false);
        blueprintsReward.SetActive(false);
        coinsWindow.gameObject.SetActive(false);
        coinsTotal.SetActive(false);
        coinsReward.SetActive(false);

        var startPosition = containerInstance.transform.localPosition;
        var startScale = containerInstance.transform.localScale;
        var startRotation = containerInstance.transform.localRotation;
        var bounds = containerInstance.CalculateBounds();
        var centerOffset = bounds.center;
        var startBlend = Time.realtimeSinceStartup;
        var blendTime = 0.5f;
        var blending = true;
        while ( blending ) {
            var fraction = 1 - Mathf.InverseLerp( startBlend + blendTime, startBlend, Time.realtimeSinceStartup );
            var t = Sinusoidal.InOut( fraction );
            containerInstance.transform.localPosition = Vector3.Lerp( startPosition, -centerOffset, t );
            containerInstance.transform.localScale = Vector3.Lerp( startScale, Vector3.one, t );
            containerInstance.transform.localRotation = Quaternion.Slerp( startRotation, Quaternion.identity, t );
            yield return null;
            if ( fraction >= 1 ) {
                blending = false;
            }
        }

        StartCoroutine( OpenCoroutine() );
    }

    /// <summary>
    /// The clone starts with no parent, so setting localScale to the source's lossyScale matches
    /// its world size. SetParent with worldPositionStays true keeps that pose under
    /// containerGraphicParent, and the layer is set to the parent's layer for every child.
    /// </summary>
    private void ShowCratePopup( GameObject container )
    {
        partsBar.Hide();
        containerInstance = Instantiate( container, container.transform.position, container.transform.rotation );
        containerInstance.transform.localScale = container.transform.lossyScale;
        containerInstance.transform.SetParent( containerGraphicParent, true );
        containerInstance.SetLayerRecursively(containerGraphicParent.gameObject.layer);
        containerInstanceAnimator = containerInstance.GetComponentInChildren< Animator >();
        if ( containerInstanceAnimator != null ) {
            // Rebind resets the cloned Animator's bindings and state before the opening plays.
            containerInstanceAnimator.Rebind();
        }
        StartCoroutine( BlendContainerPosition() );
        coinsRewardText.text = "";
    }


    /// <summary>
    /// Pushes the popup onto the popup stack. The rewards must be assigned before ShowCratePopup,
    /// because that call starts the chain that reads them.
    /// </summary>
    public static CrateRewardPopup Show( [NotNull] GameObject containerObject, RewardContainer rewards )
    {
        var instance = UIPopupMananger.ShowPopup< CrateRewardPopup >( "CrateRewardPopup", UIMenuManager.StackOptions.Push );
        instance.rewardsDefinition = rewards;
        instance.ShowCratePopup( containerObject );
        return instance;
    }


    public bool Dismissed { get; set; }

    /// <summary>
    /// Destroys the container clone if present, clears the blueprint mount and marks the popup
    /// dismissed before removing it from the popup manager.
    /// </summary>
    public void Dismiss()
    {
        if ( containerInstance != null ) {
            Destroy( containerInstance );
        }
        weaponUIMount.ClearWeaponMount();
        Dismissed = true;
        UIPopupMananger.Dismiss< CrateRewardPopup >( this );
    }

    /// <summary>
    /// Sets the flag that every wait loop in OpenCoroutine checks, ending the current stage early.
    /// </summary>
    public void OnPressed()
    {
        waitForInput = false;
    }
}
