using System;
using UnityEngine;

public class PowerUp : MonoBehaviour {
    /// <summary>
    /// Cooldown for powerup in seconds
    /// </summary>
    public float rechargeTime = 30;
    /// <summary>
    /// When the power up was last activated from 0 seconds
    /// </summary>
    private float activatedTime = -100;
    public Action onActivate;
    public Action onReset;
    public Action onInitialise;

    /** Seconds left until this power up can be activated again */
    public float GetRechargeTimeLeft() {
        if (testPowerups && Application.isEditor) {
            return (this.activatedTime + 5f) - Time.time;
        }
        else {
            return (this.activatedTime + this.rechargeTime) - Time.time;
        }
    }

    public bool BlockActivate { get; set; }
    /** Check is this power up can be activated */
    public bool CanActivate {
        get {
            return BlockActivate == false && GetRechargeTimeLeft() <= 0;
        }
    }

    public void Initialise() {
        activatedTime = -1000;
        onInitialise?.Invoke();
    }

    /** Activate this bonus. Can be called from anywhere (but SHOULD only be called, when this.CanActivate is true!) */
    public void Activate() {
        if (!CanActivate)
            return;
        activatedTime = Time.time;

        onActivate?.Invoke();
    }

    /** Reset this power up to unused/unusable */
    public void Reset() {
        activatedTime = -1000;
        BlockActivate = false;
        onReset?.Invoke();
    }

    static bool testPowerups = false;
}
