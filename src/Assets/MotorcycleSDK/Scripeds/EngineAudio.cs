using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EngineAudio : MonoBehaviour
{
    public int gears = 5;

    public float gearSpeed = 0.5f;

    [MinMaxRange(0, 2)]
    public MinMaxValue enginePitch = new MinMaxValue(1, 1.5f);

    public float idlePitch = 1;

    [MinMaxRange(0, 1)]
    public MinMaxValue airbournePitchAddition = new MinMaxValue(0.1f, 0.2f);

    public float airbourneRevInterval = 10;

    [MinMaxRange(-1, 1)]
    public MinMaxValue animatedPitch = new MinMaxValue(0, 0.1f);
    float pitch = 1;
    float changeUpPitchShift = 0.5f;
    int gear = 1;

    public bool Grounded = true;

    [Header("Do not edit, this value is animated.")]
    [Tooltip("This is an animated value from 0-1 that multiplies with AnimatedPitchMax")]
    public float animatedPitchBlend;

    public bool engineRunning;

    public bool autoStart;

    public bool autoThrottle;


    [Header("Audio")]
    [SoundDefinition]
    public Object engineStart;

    [SoundDefinition]
    public Object engineThrottle;

    SoundEffectInstance throttleSource;

    public bool screenSpaceVolume;

    Camera cam;

    bool hasStarted;

    bool engineStarting;

    float defaultVolume;

    private void OnEnable()
    {
        if (hasStarted && engineRunning)
        {
            engineRunning = false;
            SetEngineRunning();
        }
    }

    void Start()
    {
        hasStarted = true;
        if (engineRunning)
        {
            engineRunning = false;
            SetEngineRunning();
        }
    }

    private void OnDisable()
    {
        if (throttleSource != null)
        {
            SetGear(1);
            throttleSource.Stop();
            throttleSource.Release();
            throttleSource = null;
        }
    }

    public void StartEngine()
    {
        if (!engineStarting)
        {
            StartCoroutine(StartEngineRoutine());
        }
    }

    System.Collections.IEnumerator StartEngineRoutine()
    {
        if (engineStart != null)
        {
            SoundEffectInstance source = SoundEffectManager.Play(engineStart, gameObject);
            engineStarting = true;
            if (source != null)
            {
                var delay = source.Length * 0.5f;
                while (delay > 0)
                {
                    delay -= Time.deltaTime;
                    yield return null;
                }
            }
        }

        engineStarting = false;
        SetEngineRunning();
    }

    public void StopEngine()
    {
        if (engineRunning)
        {
            SetGear(1);
            throttleSource.Stop();
            throttleSource.Release();
            throttleSource = null;
            engineRunning = false;
        }
    }

    public void SetEngineRunning()
    {
        if (!engineRunning)
        {
            if (throttleSource != null)
            {
                SetGear(1);
                throttleSource.Stop();
                throttleSource.Release();
                throttleSource = null;
            }

            throttleSource = SoundEffectManager.Play(engineThrottle, gameObject);
            throttleSource.Reserve();
            defaultVolume = throttleSource.Volume;

            throttleSource.Pitch = idlePitch;

            SetGear(1);

            engineRunning = true;
        }
    }

    int throttleFrame;
    public void Throttle()
    {
        if (!engineRunning && autoStart)
            StartEngine();
        throttleFrame = Time.frameCount;
        pitch = Mathf.Max(pitch, enginePitch.Min);
    }

    public void SetGear(int newGear)
    {
        gear = newGear;
    }

    // Update is called once per frame
    void Update()
    {
        if (!engineRunning || throttleSource == null)
            return;

        if (autoThrottle)
        {
            Throttle();
        }

        if (throttleFrame < Time.frameCount - 1)
        {
            pitch = Mathf.MoveTowards(pitch, idlePitch, 2 * Time.deltaTime);
        }
        else if (!Grounded)
        {
            gear = Mathf.Min(gear, 3);
            pitch = enginePitch.Max + airbournePitchAddition.Sin(Time.time * airbourneRevInterval * Mathf.PI * 2f);
        }
        else
        {
            float speed = gearSpeed / gear;
            pitch = Mathf.Clamp(Mathf.MoveTowards(pitch, enginePitch.Max, speed * Time.deltaTime), enginePitch.Min, enginePitch.Max);
            if (gear < gears)
            {
                var t = enginePitch.GetT(pitch);
                if (t > 0.9f)
                {
                    gear += 1;
                    var newPitch = enginePitch.Lerp(changeUpPitchShift);
                    pitch = newPitch;
                }
            }
        }

        float volumeScale = 1;
        if (cam == null && HeroCamera.Instance != null)
        {
            cam = HeroCamera.Instance.cameraNode;
        }
        if (screenSpaceVolume && cam != null)
        {
            volumeScale = Mathf.InverseLerp(0.4f, 0, cam.OutsideViewportFactor(gameObject.transform.position));
        }
        throttleSource.Volume = defaultVolume * volumeScale;
        throttleSource.Pitch = pitch + animatedPitch.Lerp(animatedPitchBlend);
    }
}
