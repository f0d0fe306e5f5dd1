/*
 * Gives local and UTC times shifted by a tick offset read from a PlayerPrefs string, and keeps one
 * persistent instance that unlocks the offline-mode unlockable once save data loads. UtcNow is
 * cached per frame, so every call in the same frame returns the same value; Now is recomputed on
 * each call.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using UnityEngine;

public class RJUnbiasedTime : MonoBehaviour
{
    public static string UNLOCK_OFFLINE_MODE = "UNLOCK_OFFLINE_MODE";

    /// <summary>
    /// Offset in 100-nanosecond ticks added to the system clock, held in the anti-cheat
    /// ObscuredLong type; stays 0 when no saved offset parses.
    /// </summary>
    static ObscuredLong ticksOffset = 0;
    static int cachedFrame = -1;
    static DateTime cachedUtcNow;

    public static DateTime Now()
    {
        Initialise();

        return System.DateTime.Now.AddTicks(ticksOffset);
    }

    public static DateTime UtcNow()
    {
        if (Time.frameCount == cachedFrame)
            return cachedUtcNow;

        Initialise();
        cachedFrame = Time.frameCount;
        cachedUtcNow = System.DateTime.UtcNow.AddTicks(ticksOffset);
        return cachedUtcNow;
    }

    public static RJUnbiasedTime instance = null;

    static bool initilised = false;


    void Awake()
    {
        // A second copy removes only this component, not its GameObject, and skips the rest of
        // setup.
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(this);
            return;
        }
        DontDestroyOnLoad(gameObject);

        LoadSaveManager.onPostLoad += OnLoad;

        // Handles both orders: if loading has already finished the unlock runs now, otherwise
        // onPostLoad triggers it.
        if (LoadSaveManager.HasLoaded)
        {
            OnLoad();
        }
        Initialise();
    }

    private void OnEnable()
    {

    }

    private static void OnLoad()
    {
        UnlockablesManager.Unlock(UNLOCK_OFFLINE_MODE);
    }

    /// <summary>
    /// If a time offset saved previously then set time offset.
    /// </summary>
    static void Initialise()
    {
        // initilised is set only when the key exists, so without a saved offset each call checks
        // PlayerPrefs again; a value that doesn't parse as a long still marks it done and leaves
        // the offset unchanged.
        if (initilised == false)
        {
            if (PlayerPrefs.HasKey("ticksOffset"))//Attempt to retrieve potential time offset from previous game session.
            {
                initilised = true;
                long ticOffset;
                if (long.TryParse(PlayerPrefs.GetString("ticksOffset"), out ticOffset))
                {
                    ticksOffset = ticOffset;
                }
            }
        }
    }

    void Start()
    {
        if (instance != this)
            return;
    }
}
