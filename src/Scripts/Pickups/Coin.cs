/*
 * Animates coin rewards from a world position to a UI counter and credits them when they arrive.
 * SpawnCoins is called on a prefab: it converts the world point into UI-camera space and spawns
 * pooled copies, each given a burst point and a staggered delay through TweenToCounter. In Update
 * each copy eases out to its burst point, spawns an effect and plays a sound, then slides to the
 * target over tweenTime. On arrival it either bumps a non-HUD counter's text or adds to the run
 * coin stat and raises a CollectCoin event, then returns to the pool.
 */
using UnityEngine;

public class Coin : MonoBehaviour 
{
    public bool effectInUISpace = true;
    public GameObject coinStartTweenEffect;

    bool playSound = true;
    public SoundEffectDefinition pickupSound;
    Vector3 startPosition;
    Vector3 startTweenPosition;
    float tweenTime = 0.2f;
    float startTime;
    float startTweenTime;
    float endTweenTime;
    bool tweening;
    Camera startCamera;

    

    static Camera mainCamera = null;
    static Camera uiCamera = null;
    static StatCounter modeRunCoins;
    static float effectDepth = 20f;
    
    /// <summary>
    /// The run coin counter is fetched once for the class and shared by every coin.
    /// </summary>
    static Coin()
    {
        modeRunCoins = StatCounter.GetStatCounter(StatID.ModeRunCoins);
    }

    /// <summary>
    /// Follows the target's clock, which is unscaled when its realTime flag is set; with no target,
    /// scaled time is used.
    /// </summary>
    public float GetTime()
    {
        if (coinTweenTarget != null)
            return coinTweenTarget.GetTime();

        return Time.time;
    }

    public void TweenToCounter(Vector3 startTweenPosition, float depth, float tweenDelay, bool playSound = true, CoinTweenTarget target = null)
    {
        coinTweenTarget = target;

        enabled = true;
        tweening = false;
        startPosition = transform.position;
        this.startTweenPosition = startTweenPosition;
        startTime = GetTime();
        startTweenTime = startTime + tweenDelay;
        this.playSound = playSound;
    }

    Vector3 lastTweenTaret = Vector3.zero;

    /// <summary>
    /// With no target it keeps returning the last cached position, which is zero if a target was
    /// never read.
    /// </summary>
    Vector3 GetEndTweenPosition()
    {
        if (coinTweenTarget != null)
        {
            lastTweenTaret = coinTweenTarget.GetTweenTarget();
        }

        return lastTweenTaret;
    }

	void Update () 
    {
        // Without both cameras the coin cannot map its position, so it goes to
        // ObjectPoolManager.SpeedPool and is disabled.
        if (uiCamera == null || startCamera == null)
        {
            ObjectPoolManager.SpeedPool(gameObject);
            enabled = false;
            return;
        }

        float time = GetTime();

        if (!tweening)
        {
            if (startTweenTime > time)
            {
                // Delay phase: eases from the spawn point to the burst point between startTime and
                // startTweenTime.
                float t = Easing.Quadratic.Out(Mathf.InverseLerp(startTime, startTweenTime, time));
                transform.position = Vector3.Lerp(startPosition, startTweenPosition, t);
            }
            else
            {
                startTweenPosition = transform.position;
                tweening = true;

                Vector3 position = transform.position;

                if (!effectInUISpace && startCamera != uiCamera)
                {
                    // Maps the UI-space position into the start camera's world through viewport
                    // coordinates, so the effect appears over the source.
                    position = startCamera.ViewportToWorldPoint(uiCamera.WorldToViewportPoint(transform.position));
                }

                EffectManager.SpawnEffect(coinStartTweenEffect, position, Quaternion.identity, null);

                if (playSound)
                    SoundEffectManager.Play(pickupSound);

                // Counted from the planned start and not from now, so a late frame shortens the
                // slide instead of delaying arrival.
                endTweenTime = startTweenTime + tweenTime;
            }
        }
        else
        {
            float time01 = Mathf.InverseLerp(startTweenTime, endTweenTime, time);
            transform.position = Vector3.Lerp(startTweenPosition, GetEndTweenPosition(), time01);

            if (time >= endTweenTime)
            {
                // A HUD target, or no target at all, credits real coins; other targets only raise
                // their displayed number, and only when bumpCounter is set.
                if (coinTweenTarget != null && coinTweenTarget.target != CoinTweenTarget.TweenTarget.HudCoins)
                {
                    if ( bumpCounter && coinTweenTarget.counter != null)
                    {
                        coinTweenTarget.counter.UpdateText(null, coinTweenTarget.counter.displayedValue, coinTweenTarget.counter.TargetValue + 1 );
                    }
                }
                else
                {
                    modeRunCoins.Add(1);
                    Objective.TriggerObjectiveEvent("CollectCoin", 1);
                }

                ObjectPoolManager.DestroyPooled(gameObject);
            }
        }
	}
		
    bool bumpCounter = false;
    CoinTweenTarget coinTweenTarget = null;
    /// <summary>
    /// Returns the last coin spawned, or null in cinematic mode, with no camera, or when quantity
    /// is zero or less; in cinematic mode coins are credited at once with no animation.
    /// </summary>
    public Coin SpawnCoins( CoinTweenTarget target, Vector3 position, int quantity = 1, float delayPerCoin = 0.05f, bool playSound = true, Camera startCamera = null, bool bumpCounter = false )
    {
        if (DebugMajorMayhem.CinematicMode)
        {
            modeRunCoins.Add( quantity );
            return null;
        }

        if (uiCamera == null)
            uiCamera = UIMenuManager.UICamera;

        if (mainCamera == null)
            mainCamera = Camera.main;

        if (startCamera == null)
            startCamera = Camera.main;
        
        if (startCamera == null)
            return null;
        
        Vector3 screenPoint = startCamera.WorldToViewportPoint(position);
        screenPoint.z = effectDepth;
        Vector3 uiPosition = uiCamera.ViewportToWorldPoint(screenPoint);

        Coin coin = null;

        for ( int i = 0; i < quantity; i++ )
        {
            Vector2 spread = Random.insideUnitCircle.normalized;
            spread.x *= 1.3f;
            spread.y *= 1.3f;
            if (spread.y < 0)
                spread.y = -spread.y;

            Vector3 offset = new Vector3(spread.x, spread.y, 0f);

            Coin thisCoin = ObjectPoolManager.InstantiatePooled<Coin>(this, uiPosition, Quaternion.Euler( 0f, 90f, 0f) );
            // Delay is 0.333 plus delayPerCoin per index: with 0.05, the third coin (i = 2) waits
            // 0.433.
            thisCoin.TweenToCounter(uiPosition + offset, effectDepth, 0.333f + (delayPerCoin * i), playSound, target);
            thisCoin.startCamera = startCamera;
            thisCoin.bumpCounter = bumpCounter;

            coin = thisCoin;
        }

        return coin;
    }
}
