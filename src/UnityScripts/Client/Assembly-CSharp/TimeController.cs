/*
 * Keeps the game's timing state in static fields: the real-time delta per frame, inverse deltas, a
 * time scale that blends toward a target, and a nested pause. Awake sets the static instance,
 * which DebugTimeControl and the slow-motion sound rely on. Each Update either blends
 * Time.timeScale toward the target or, while paused, marks all of InputManager's current input as
 * processed. Pause and unpause calls are counted, so Time.timeScale is set to 0 on the first pause
 * and restored only when the last pause is released.
 */
using UnityEngine;

public class TimeController : MonoBehaviour
{
    public static void SetSleepTimeout()
    {
        if (DebugSoakTest.IsEnabled)
        {
            // -1 is Unity's SleepTimeout.NeverSleep, so the screen stays on during a soak test.
            Screen.sleepTimeout = -1;
            return;
        }
        Screen.sleepTimeout = sleepTime;
    }

    public static float DebugTimeControl
    {
        get
        {
            if (instance == null)
            {
                return 0f;
            }
            return instance.editorDebugTimeScale;
        }
        set
        {
            if (!(instance == null))
            {
                instance.editorDebugTimeScale = value;
                // Applies the new debug scale straight away to the current time scale. The getter
                // returns 0 when no instance exists.
                timeScale = timeScaleTarget * instance.editorDebugTimeScale;
            }
        }
    }

    public static float deltaTime
    {
        get
        {
            return Time.deltaTime;
        }
    }

    public static float largestDeltaTime
    {
        get
        {
            // When the time scale is 0, deltaTime is 0, so the real-time delta is returned
            // instead.
            return Mathf.Max(deltaRealtime, deltaTime);
        }
    }

    public static float TimeScale
    {
        get
        {
            return timeScale;
        }
        set
        {
            // Sets both the current value and the target, so Update's MoveTowards does not blend
            // it back.
            timeScale = (timeScaleTarget = value);
        }
    }

    public static void BlendToTimeScale(float target, float blendSpeed = 0.3f)
    {
        float num = 0.45f;
        // Starts the low-pass effect and the slow-motion sound when the target goes down across
        // 0.45, and stops the effect when it goes back above 0.45. For example, going from 1 to
        // 0.2 starts the effect. A target of 0 does neither.
        if (timeScaleTarget >= num && target > 0f && target < num)
        {
            AudioMixerController.StartLowPassFilterEffect(0.5f);
            if (instance != null)
            {
                SoundEffectManager.Play(instance.slowMotionSoundEffect);
            }
            else
            {
                Debug.Log("Cannot play sound, TimeController instance is null");
            }
        }
        else if (timeScaleTarget < num && target > num)
        {
            AudioMixerController.StopLowPassFilterEffect(0f);
        }
        // blendSpeed is seconds per unit of scale. The default of 0.3 gives about 3.33 units per
        // real second, so blending from 1 to 0.2 takes about 0.24 s.
        inverseTimeScaleBlendSpeed = 1f / blendSpeed;
        timeScaleTarget = target;
    }

    public void Awake()
    {
        instance = this;
        // Sets the instance without any check, so a later instance replaces an earlier one.
        Time.timeScale = (timeScale = defaultTimeScale * editorDebugTimeScale);
        UnityEngine.SceneManagement.SceneManager.sceneLoaded += LevelWasLoaded;
        lastTime = 0f;
        deltaRealtime = 0f;
        fixedFrameCount = 0;
        largestTimeSinceStartUp = 0f;
        // Makes the first Update report a real-time delta of zero, instead of the whole time since
        // startup.
        wasLongFrame = true;
        LevelController.onLevelReset += ResetTargetTimeScale;
    }

    private void ResetTargetTimeScale()
    {
        AudioMixerController.StopLowPassFilterEffect(1f);
        // On a level reset, the scale snaps to 1 with no blend.
        timeScaleTarget = (timeScale = 1f);
    }

    private void OnEnable()
    {
        wasLongFrame = true;
        deltaRealtime = 0f;
    }

    public void OnDestroy()
    {
        Time.timeScale = defaultTimeScale;
    }

    private void LevelWasLoaded(UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode mode)
    {
        wasLongFrame = true;
        deltaRealtime = 0f;
        // Start point used by realtimeSinceLevelLoad in Update.
        levelLoadedTime = Time.realtimeSinceStartup;
    }

    private void OnApplicationFocus(bool focus)
    {
        // On the next Update, AudioListener.pause is set again from the stored audio pause state.
        regainedFocus = focus;
    }

    private void Update()
    {
        if (regainedFocus)
        {
            regainedFocus = false;
            AudioListener.pause = audioPaused;
        }
        if (Paused)
        {
            // Blending is skipped while paused, so the 0 set by PauseStatic stays in place. Input
            // this frame is flagged as processed so consumers ignore it.
            Physics.SyncTransforms();
            System.Collections.Generic.List<InputData> inputData = InputManager.inputData;
            for (int i = 0; i < inputData.Count; i++)
            {
                inputData[i].processed = true;
            }
        }
        else
        {
            // Steps by real time, not scaled time, so blending still moves forward when the scale
            // is near 0. The target is multiplied by the editor debug scale.
            timeScale = Mathf.MoveTowards(TimeScale, timeScaleTarget * editorDebugTimeScale, inverseTimeScaleBlendSpeed * deltaRealtime);
            Time.timeScale = timeScale;
        }
        if (wasLongFrame)
        {
            // Zeroes the delta for one frame after a load, an enable or startup.
            // deltaRealtimeCapped keeps its previous value in that frame.
            wasLongFrame = false;
            deltaRealtime = 0f;
        }
        else
        {
            deltaRealtime = Time.realtimeSinceStartup - lastTime;
            // Capped at 0.0333 s, about one frame at 30 fps.
            deltaRealtimeCapped = Mathf.Min(deltaRealtime, cappedRealtDeltaMax);
        }
        lastTime = Time.realtimeSinceStartup;
        realtimeSinceLevelLoad = Time.realtimeSinceStartup - levelLoadedTime;
        // A zero delta gives float.MaxValue instead of dividing by zero.
        if (Mathf.Abs(Time.deltaTime) > UnityEngine.Mathf.Epsilon)
        {
            inverseDeltaTime = 1f / Time.deltaTime;
        }
        else
        {
            inverseDeltaTime = float.MaxValue;
        }
        if (Mathf.Abs(deltaRealtime) > UnityEngine.Mathf.Epsilon)
        {
            inverseDeltaRealtime = 1f / deltaRealtime;
        }
        else
        {
            inverseDeltaRealtime = float.MaxValue;
        }
        largestTimeSinceStartUp += largestDeltaTime;
    }

    private void FixedUpdate()
    {
        if (Mathf.Abs(Time.fixedDeltaTime) > UnityEngine.Mathf.Epsilon)
        {
            inverseFixedDeltaTime = 1f / Time.fixedDeltaTime;
        }
        else
        {
            inverseFixedDeltaTime = float.MaxValue;
        }
        // Counts FixedUpdate calls since Awake.
        fixedFrameCount++;
    }

    public static bool Paused
    {
        get
        {
            return pauseCounter > 0;
        }
    }

    public static bool SoundPaused
    {
        get
        {
            return pauseSoundCounter > 0;
        }
    }

    public void Pause(bool pause, bool pauseSound)
    {
        PauseStatic(pause, pauseSound);
    }

    public static void PauseStatic(bool pause, bool pauseSound)
    {
        // Pauses nest. For example, two pause calls and one unpause still leave the game paused.
        // Only the change between paused and unpaused touches timeScale, the sleep timeout and
        // audio.
        bool wasPaused = Paused;
        bool wasSoundPaused = SoundPaused;
        if (pause)
        {
            pauseCounter++;
            if (pauseSound)
            {
                pauseSoundCounter++;
            }
        }
        else
        {
            pauseCounter--;
            if (pauseSound)
            {
                pauseSoundCounter--;
            }
        }
        if (pauseCounter > 0 && !wasPaused)
        {
            if (!DebugSoakTest.IsEnabled)
            {
                // -2 is Unity's SleepTimeout.SystemSetting, so the device's own sleep setting
                // applies while paused.
                Screen.sleepTimeout = -2;
            }
            // This saved value is restored on the final unpause. SetTimeScaleWhenPausedStatic can
            // replace it.
            timeScaleWhenPaused = Time.timeScale;
            Time.timeScale = 0f;
        }
        else if (pauseCounter <= 0 && wasPaused)
        {
            SetSleepTimeout();
            Time.timeScale = timeScaleWhenPaused;
        }
        if (pauseSoundCounter > 0 && !wasSoundPaused)
        {
            AudioListener.pause = (audioPaused = true);
        }
        else if (pauseSoundCounter <= 0 && wasSoundPaused)
        {
            AudioListener.pause = (audioPaused = false);
        }
    }

    public void SetTimeScaleWhenPaused(float newTimeScaleWhenPaused)
    {
        SetTimeScaleWhenPausedStatic(newTimeScaleWhenPaused);
    }

    public static void SetTimeScaleWhenPausedStatic(float newTimeScaleWhenPaused)
    {
        timeScaleWhenPaused = newTimeScaleWhenPaused;
    }

    public void Pause()
    {
        PauseStatic();
    }

    public static void PauseStatic()
    {
        Debug.Log("pause static");
        PauseStatic(pause: true, pauseSound: true);
    }

    public void Pause(bool pauseSound)
    {
        PauseStatic(pauseSound);
    }

    public static void PauseStatic(bool pauseSound)
    {
        PauseStatic(pause: true, pauseSound);
    }

    public void Unpause()
    {
        // Releases the sound pause as well, to match Pause().
        UnpauseStatic(pauseSound: true);
    }

    public static void UnpauseStatic(bool pauseSound)
    {
        Debug.Log("unpause static");
        PauseStatic(pause: false, pauseSound);
    }

    public SoundEffectDefinition slowMotionSoundEffect;
    private static int sleepTime = 300;

    public float editorDebugTimeScale = 1f;

    private static TimeController instance;

    private const float cappedRealtDeltaMax = 0.0333f;

    public static float largestTimeSinceStartUp = 0f;
    public static float deltaRealtime = 0f;
    public static float deltaRealtimeCapped = 0f;
    public static float realtimeSinceLevelLoad = 0f;
    public static float levelLoadedTime = 0f;
    public static float inverseDeltaRealtime = 1f;
    public static float inverseDeltaTime = 1f;
    public static float inverseFixedDeltaTime = 1f;
    public static int fixedFrameCount = 0;

    public float defaultTimeScale = 1f;

    private static bool wasLongFrame = false;
    private static float timeScaleTarget = 1f;
    private static float inverseTimeScaleBlendSpeed = 10f;
    private static float timeScale = 1f;
    private static float lastTime = 0f;
    private static int pauseCounter = 0;
    private static int pauseSoundCounter = 0;
    private static float timeScaleWhenPaused = 1f;
    private static bool audioPaused = false;
    private static bool regainedFocus = false;
}
