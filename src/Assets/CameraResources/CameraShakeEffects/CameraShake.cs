/*
 * Moves this object's local position each frame by a sum of sine waves. Callers either queue a raw
 * amplitude and phase pair for one frame through Shake, or register timed one-shot and open-ended
 * continuous shakes. Update turns each registered shake into a Shake call, weighted by a short
 * blend-in and a fade-out. It then sums every queued pair, scaled by a smoothed per-axis scale,
 * into localPosition and clears the queues. Pairs queued through Shake are therefore consumed by
 * the next Update only.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.Events;

public class CameraShake : MonoBehaviour
{
    public float blendScale = 1.0f;
    public Vector3 scale = Vector3.one;
    /// <summary>
    /// amplitudeList and sampleList are parallel lists: index i of each describes one wave, and
    /// they hold values for the current frame only.
    /// </summary>
    List<float> amplitudeList = new List<float>(10);
    List<float> sampleList = new List<float>(10);
    List<OneshotShake> oneshotShakeList = new List<OneshotShake>(10);
    List<OneshotShake> continuousShakeList = new List<OneshotShake>(10);
    /// <summary>
    /// Seconds over which each registered shake ramps from zero to full amplitude.
    /// </summary>
    float blendUpOneshotDuration = 0.05f;
   
    /// <summary>
    /// One record type serves both one-shot and continuous shakes. sample is the wave phase in
    /// cycles, and Update advances it by frequency each frame.
    /// </summary>
    public class OneshotShake
    {
        public float startTime;
        public float endTime;
        public float fadeDuration;
        public float frequency;
        public float amplitude;
        public float sample;
    }

    /// <summary>
    /// Queues one wave for the next Update only. sample is a phase in cycles, where 1.0 is one full
    /// sine period.
    /// </summary>
    public void Shake(float amplitude, float sample)
    {
        amplitudeList.Add(amplitude);
        sampleList.Add(sample);
    }

    public void ShakeOneshot(float amplitude, float frequency, float duration)
    {
        OneshotShake shake = new OneshotShake();
        shake.startTime = Time.time;
        shake.endTime = Time.time + duration;
        // The fade-out spans the whole duration except the 0.05 s blend-up. For example, a
        // duration of 0.5 gives a 0.45 s fade that starts 0.05 s after startTime.
        shake.fadeDuration = duration - blendUpOneshotDuration;
        shake.frequency = frequency;
        shake.amplitude = amplitude;
        shake.sample = Time.time;
        oneshotShakeList.Add(shake);
    }

    public OneshotShake StartShakeContinuous(float amplitude, float frequency)
    {
        OneshotShake shake = new OneshotShake();
        shake.startTime = Time.time;
        // A negative endTime keeps the shake running until EndContinuousShake gives it a real end
        // time.
        shake.endTime = -1.0f; // forever
        shake.fadeDuration = 0.0f;
        shake.frequency = frequency;
        shake.amplitude = amplitude;
        shake.sample = Time.time;
        continuousShakeList.Add(shake);
        return shake;
    }

    /// <summary>
    /// Acts only on handles from StartShakeContinuous that are still in the list. The shake then
    /// fades out over fadeDuration and is removed once that time has passed.
    /// </summary>
    public void EndContinuousShake(OneshotShake shake, float fadeDuration = 1.0f)
    {
        if (continuousShakeList.Contains(shake))
        {
            shake.endTime = Time.time + fadeDuration;
            shake.fadeDuration = fadeDuration;
        }
    }

    Vector3 currentScale = Vector3.zero;

    void Update()
    {
        // The loop runs backwards so that RemoveAt does not skip the element after a removed one.
        for (int i = oneshotShakeList.Count - 1; i >= 0; --i )
        {
            if(oneshotShakeList[i].endTime < Time.time)
            {
                oneshotShakeList.RemoveAt(i);
            }
            else
            {
                OneshotShake o = oneshotShakeList[i];
                float blendUp = Mathf.InverseLerp(o.startTime, o.startTime + blendUpOneshotDuration, Time.time);
                float blendDown = 1.0f - Mathf.InverseLerp(o.endTime - o.fadeDuration, o.endTime, Time.time);
                // Squaring makes the fade drop off early. Halfway through the fade, 1 - 0.5 = 0.5
                // becomes 0.25.
                blendDown *= blendDown;
                Shake(o.amplitude * blendDown * blendUp, o.sample);
                // Lerp(0, 1, blendDown) equals blendDown, so the phase advances more slowly as a
                // one-shot fades and stops advancing at the end.
                o.sample += Time.deltaTime * o.frequency * Mathf.Lerp(0.0f, 1.0f, blendDown);
                oneshotShakeList[i] = o;
            }
        }

        for (int i = continuousShakeList.Count - 1; i >= 0; --i)
        {
            // A continuous shake ends only once endTime has been set positive and that time has
            // passed.
            if (continuousShakeList[i].endTime > 0.0f && continuousShakeList[i].endTime < Time.time)
            {
                continuousShakeList.RemoveAt(i);
            }
            else
            {
                OneshotShake o = continuousShakeList[i];
                float blendUp = Mathf.InverseLerp(o.startTime, o.startTime + blendUpOneshotDuration, Time.time);
                float blendDown = 1.0f;
                if (o.endTime > 0.0f)
                {
                    blendDown = 1.0f - Mathf.InverseLerp(o.endTime - o.fadeDuration, o.endTime, Time.time);
                    blendDown *= blendDown;
                }
                Shake(o.amplitude * blendDown * blendUp, o.sample);
                // Unlike one-shots, continuous shakes keep at least half their frequency while
                // fading.
                o.sample += Time.deltaTime * o.frequency * Mathf.Lerp(0.5f, 1.0f, blendDown);
                continuousShakeList[i] = o;
            }
        }

        // Eases currentScale toward scale * blendScale at 5 units per second of vector length.
        // Dropping blendScale from 1 to 0 with scale (1,1,1), a length of about 1.73, takes about
        // 0.35 s.
        currentScale = Vector3.MoveTowards(currentScale, scale * blendScale, 5.0f * Time.deltaTime);
        // Once the scale has fully reached zero, localPosition is left where it was rather than
        // being reset.
        if (currentScale.sqrMagnitude > 0.0f)
        {
            Vector3 localPosition = Vector3.zero;
            for (int i = 0; i < sampleList.Count; ++i)
            {
                Vector3 p = Vector3.zero;
                p.x = Mathf.Sin(sampleList[i] * Mathf.PI * 2.0f);
                // The y wave runs 1.7674 times faster than x, so the two axes do not repeat
                // together. z stays zero.
                p.y += Mathf.Sin(sampleList[i] * 1.7674f * Mathf.PI * 2.0f);
                p = Vector3.Scale(p, currentScale * (amplitudeList[i]));
                localPosition += p;
            }
            transform.localPosition = localPosition;
        }

        // Clearing here means each Shake call affects exactly one frame.
        amplitudeList.Clear();
        sampleList.Clear();
    }
}
