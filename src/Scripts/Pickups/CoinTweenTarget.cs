/*
 * Marks a UI element as a destination for flying coins. When enabled, each instance registers in
 * the static slot for its kind, so the last one enabled for a kind wins. It records its position
 * every frame for coins to read. It also supplies the clock that coins use, which is unscaled when
 * realTime is set.
 */
using UnityEngine;

public class CoinTweenTarget : MonoBehaviour 
{
    public enum TweenTarget
    {
        HudCoins,
        ArmouryCoins,
        ArmouryGems,
        HeroRating,
        ArmouryEnergy,
    }

    public TweenTarget target;

    public static CoinTweenTarget HudCoinTweenTarget { get; set; }
    public static CoinTweenTarget ArmouryCoinTweenTarget { get; set; }
    public static CoinTweenTarget ArmouryGemTweenTarget { get; set; }
    public static CoinTweenTarget ArmouryEnergyTweenTarget { get; set; }
    public static CoinTweenTarget HeroRatingTweenTarget { get; set; }

    public StatDisplay counter;
    public bool realTime = false;

    public float GetTime()
    {
        if (!realTime)
            return Time.time;
        else
            return Time.unscaledTime;
    }


    /// <summary>
    /// Refreshed in Update, so it can lag the transform by a frame and is zero before the first
    /// Update.
    /// </summary>
    Vector3 tweenTarget;
    public Vector3 GetTweenTarget()
    {
        return this.tweenTarget;
    }

    void OnEnable()
    {
        switch (target)
        {
            case TweenTarget.HudCoins:
                HudCoinTweenTarget = this;
                break;
            case TweenTarget.ArmouryCoins:
                ArmouryCoinTweenTarget = this;
                break;
            case TweenTarget.ArmouryGems:
                ArmouryGemTweenTarget = this;
                break;
            case TweenTarget.HeroRating:
                HeroRatingTweenTarget = this;
                break;
            case TweenTarget.ArmouryEnergy:
                ArmouryEnergyTweenTarget = this;
                break;
        }
    }

    void Update()
    {
        tweenTarget = transform.position;
    }
}
