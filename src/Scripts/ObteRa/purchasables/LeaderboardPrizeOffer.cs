/*
 * A leaderboard reward offer that carries a place, a round and a reward case, shown in a
 * LeaderboardPrizePopup. Success opens the crate popup with the case's rewards.
 */
using System;
using TMPro;
using UnityEngine;

public class LeaderboardPrizeOffer : SpecialOffer
{
    /// <summary>
    /// Auto-properties like these aren't serialized by Unity, so a clone made by Instantiate
    /// doesn't get them unless they are copied.
    /// </summary>
    public GameObject icon { get; set; }
    public string prizeName { get; set; }
    public int position { get; set; }
    public int round { get; set; }
    public VertexGradient prizeColour { get; set; } 
    
    public LeaderboardPrizePopup offerPopup;
    public RaritySettings raritySettings;

    public RewardCase rewardCase;
    
    public void Initialise(int position, int round, RewardCase prize)
    {
        this.position = position;
        this.round = round;
        prizeName = prize.GetLocalisedName();
        icon = prize.gameObject;
        rewardCase = prize;
        // The prize text colour follows the rarity of the case's guaranteed tier.
        prizeColour = raritySettings.GetRaritySettings(prize.rewards.atLeastOneOfTeir).textGradient;
    }

    public override void ShowOffer(Action dismissedCallback, string placement)
    {        
        base.ShowOffer(null, placement);

        // Each runtime property is copied onto the clone by hand, because Instantiate copies only
        // serialized fields such as rewardCase.
        LeaderboardPrizeOffer instance = Instantiate(this);
        instance.position = position;
        instance.round = round;
        instance.icon = icon;
        instance.prizeColour = prizeColour;
        instance.prizeName = prizeName;       
        instance.gameObject.name = gameObject.name;
        LeaderboardPrizePopup.Show(instance, dismissedCallback, placement);
    }

    public override void OnOfferSuccess(WeaponUIMount uiMount)
    {
        CrateRewardPopup.Show(uiMount.GetIcon(), rewardCase.rewards);
    }
}
