/*
 * Drives the scene's ambient light from static state shared by every instance: a base AmbientLight
 * that can blend toward a target along a curve, plus interior effects that add a colour following
 * a brightness curve. Each Update works out the base light, adds the per-channel maximum of all
 * live effects and writes the sum to RenderSettings.ambientLight. Start resets the base light to
 * defaultAmbientLight. Effects are only accepted while InteriorLightingEffectsEnabled is true.
 */
using System.Collections.Generic;
using UnityEngine;

public class LightingController : MonoBehaviour
{
    public static Color defaultAmbientLight = Color.white;
    static Color lastAmbientLight;
    static Color ambientLightTarget;
    public static Color AmbientLight { get; set; }

    static Color startBlendColour;
    static float startBlendTime;
    static AnimationCurve ambientBlendCurve;
    static Color additionalLight;

    public static bool InteriorLightingEffectsEnabled { get; set; }

    /// <summary>
    /// Live effects; Update removes each entry once its curve has run out.
    /// </summary>
    static List<LightingEffect> interiorLightingEffects = new List<LightingEffect>(10);
    struct LightingEffect
    {
        public Color colour;
        public float startTime;
        public AnimationCurve brightness;
        public LightingEffect(Color colour, AnimationCurve brightness)
        {
            this.colour = colour;
            this.brightness = brightness;
            // Curve time for an effect is measured from the moment it is created.
            startTime = Time.time;
        }
    }

    public static void StartInteriorLightingEffect(Color colour, AnimationCurve brightness)
    {
        if (InteriorLightingEffectsEnabled)
            interiorLightingEffects.Add(new LightingEffect(colour, brightness));
    }

    /// <summary>
    /// Set this up to allow ambient lighting to fluctuate but unused for now.
    /// </summary>
    public static void BlendAmbientLight(Color newAmbient, AnimationCurve blendCurve)
    {
        // A curve with positive duration blends from the current AmbientLight; otherwise the new
        // colour is applied at once.
        if (blendCurve != null && blendCurve.Duration() > 0)
        {
            startBlendTime = Time.time;
            ambientBlendCurve = blendCurve;
            startBlendColour = AmbientLight;
            ambientLightTarget = newAmbient;
        }
        else
        {
            startBlendTime = Time.time;
            var endLight = newAmbient;
            lastAmbientLight = endLight;
            ambientLightTarget = endLight;
            AmbientLight = endLight;
        }
    }

    void Start()
    {
        Color cDefault = defaultAmbientLight;
        lastAmbientLight = cDefault;
        ambientLightTarget = cDefault;
        startBlendColour = cDefault;
        AmbientLight = cDefault;
    }

    void Update()
    {
        // In the editor, a changed defaultAmbientLight re-runs Start, so edits to the default show
        // up while playing. Start sets lastAmbientLight back to the default, so the reset fires
        // once for each change.
        if (Application.isEditor)//Allow ambient light to be changed in the editor
        {
            bool changedLight = false;

            if (lastAmbientLight != defaultAmbientLight)
                changedLight = true;

            if (changedLight)
            {
                Start();
            }
        }
        float time = Time.time - startBlendTime;
        // Example: a 2-second curve evaluated at 0.5 s to 0.25 gives a colour a quarter of the way
        // from startBlendColour to the target; after 2 s the target is used directly.
        if (ambientBlendCurve == null || ambientBlendCurve.Duration() < time)
            AmbientLight = ambientLightTarget;
        else
            AmbientLight = Color.Lerp(startBlendColour, ambientLightTarget, ambientBlendCurve.Evaluate(time));


        //Update effects
        additionalLight = Color.black;
        // Walks backwards so RemoveAt does not skip the entry after a removed one.
        for(int i = interiorLightingEffects.Count-1; i >= 0; i--)
        {
            float time2 = Time.time - interiorLightingEffects[i].startTime;
            if (interiorLightingEffects[i].brightness.Duration() < time2)
            {
                interiorLightingEffects.RemoveAt(i);
            }
            else
            {
                Color eColour = interiorLightingEffects[i].colour * interiorLightingEffects[i].brightness.Evaluate(time2);
                // Overlapping effects are not summed; each channel takes the brightest effect, so
                // red 0.6 and red 0.3 give 0.6.
                additionalLight.r = Mathf.Max(additionalLight.r, eColour.r);
                additionalLight.g = Mathf.Max(additionalLight.g, eColour.g);
                additionalLight.b = Mathf.Max(additionalLight.b, eColour.b);
            }
        }

        // Color addition does not clamp, so base plus effects can exceed 1 in a channel.
        RenderSettings.ambientLight = additionalLight + AmbientLight;
    }
}
