/*
 * Popup for a player who placed without a prize: it shows the place, the round and a fixed coin
 * reward. Collect plays a coin animation, credits the coins and closes the popup.
 */
using TMPro;
using UnityEngine;

public class LeaderboardConsolationPopup : MonoBehaviour
{
    public TextMeshPro modeRound;
    public TextMeshPro positionText;
    public TextMeshPro speechText;
    public Transform coinSpawn;
    public Coin coinPrefab;

    public SoundEffectDefinition popOnSound;
    
    /// <summary>
    /// The fixed amount both shown in the speech text and credited on collect.
    /// </summary>
    private int consolationPrize = 100;

    private void Show(int position, int round)
    {
        SoundEffectManager.Play(popOnSound, gameObject);
        speechText.text = LocalisationManager.GetLocalisedString("ID_LEADERBOARD_CONSOLATION", VirtualCurrencyManager.GetCurrencyValue(StatID.CurrencyCoins, consolationPrize));
        // The position is zero-based, so 0 is passed to GetPlaceString as 1.
        positionText.text = LocalisationManager.GetLocalisedString("ID_LEADERBOARD_PRIZE_POPUP_POSITION", LocalisationManager.GetPlaceString(1 + position));
        // Formats with grouping, so 12345 shows as "12,345".
        modeRound.text = LocalisationManager.GetLocalisedString("ID_LEADERBOARD_PRIZE_POPUP_MODE_ROUND", round.ToString("#,##0"));
    }

    public static LeaderboardConsolationPopup ShowPopup(int position, int round)
    {
        LeaderboardConsolationPopup popup = UIPopupMananger.ShowPopup<LeaderboardConsolationPopup>("LeaderboardConsolationPopup", UIMenuManager.StackOptions.Push);
        popup.Show(position, round);
        return popup;
    }

    public void OnCollect()
    {
        // The animation always spawns 20 coins; the amount credited comes from consolationPrize.
        coinPrefab.SpawnCoins(CoinTweenTarget.ArmouryCoinTweenTarget, coinSpawn.position, 20, 0.05f, true, UIMenuManager.UICamera);
        VirtualCurrencyManager.SourceCurrency(StatID.CurrencyCoins, consolationPrize , VirtualCurrencyManager.VirutalCurrencySourceType.SurvivalPrize);


        Dismiss();
    }

    public bool Dismissed
    {
        get;
        set;
    }

    public void Dismiss()
    {
        Dismissed = true;
        UIPopupMananger.Dismiss<LeaderboardConsolationPopup>(this, UIMenuManager.TransitionType.Forward);
    }
}
