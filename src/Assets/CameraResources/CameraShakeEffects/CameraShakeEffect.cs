/*
 * Sends its configured amplitude, frequency and duration to HeroCamera.ShakeOneshot, together with
 * its own position. It does this once in Start when shakeOnStart is set, and again each time Shake
 * is called.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class CameraShakeEffect : MonoBehaviour 
{
    public float amplitude;
    public float frequency;
    public float duration;

    public bool shakeOnStart = true;

    public void Start()
    {
        if (shakeOnStart)
            ShakeOneshot(transform.position);
    }

    public void Shake()
    {
        ShakeOneshot(transform.position);
    }

    public void ShakeOneshot(Vector3 position)
    {
        HeroCamera.ShakeOneshot(amplitude, frequency, duration, position);
    }

}
