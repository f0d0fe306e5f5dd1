/*
 * Draws a progress bar of parts collected toward an upgrade, either set at once with SetBar or
 * animated with AnimateBar. AnimateBar sets the starting state and then runs two coroutines side
 * by side: one slides the fill, and the other counts the text up one unit at a time with a sound
 * for each step. SetMaterials picks one of three looks: below total, full but not affordable, or
 * full and affordable. The fill renderer is scaled in x and shifted so that only its right edge
 * moves, and its texture scale is set to match so the texture is not stretched.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class InventoryItemBar : MonoBehaviour
{
    public TextMeshPro upgradeBarText;
    public Renderer fillRenderer;
    public Renderer backgroundRenderer;
    public Renderer iconRenderer;
    public Animator iconAnimator;
    public Animator barAnimator;

    public Material noUpgradeFill;
    public Material noUpgradeBackground;
    public Material noUpgradeIcon;
    public Material availableUpgradeFill;
    public Material availableUpgradeBackground;
    public Material availableUpgradeIcon;
    public Material affordableUpgradeFill;
    public Material affordableUpgradeBackground;
    public Material affordableUpgradeIcon;

    public SoundEffectDefinition counterSound;
    public SoundEffectDefinition counterFullSound;

    /// <summary>
    /// With a zero delay, the wait loops at the start of both coroutines are skipped.
    /// </summary>
    private const float initialAnimationDelay = 0;
    /// <summary>
    /// Seconds spent per unit of change, used both for the fill duration and for the gap between
    /// text steps.
    /// </summary>
    private const float unitBlendTime = 0.1f;

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void SetMaterials(int current, int total, bool canAfford)
    {
        // Example with a total of 10: at 10 and affordable, the icon plays UpgradeAvailable; at 10
        // but not affordable, the available look is used; at 7, the no-upgrade look is used.
        if (current >= total && canAfford)
        {
            // The fill uses .material, which gives this renderer its own material copy, because
            // its texture scale is changed per bar; the other renderers use shared materials.
            fillRenderer.material = affordableUpgradeFill;
            backgroundRenderer.sharedMaterial = affordableUpgradeBackground;
            iconRenderer.sharedMaterial = affordableUpgradeIcon;

            iconAnimator.Play("UpgradeAvailable");
        }
        else if (current >= total)
        {
            fillRenderer.material = availableUpgradeFill;
            backgroundRenderer.sharedMaterial = availableUpgradeBackground;
            iconRenderer.sharedMaterial = availableUpgradeIcon;
            iconAnimator.Play("Default");
        }
        else
        {
            fillRenderer.material = noUpgradeFill;
            backgroundRenderer.sharedMaterial = noUpgradeBackground;
            iconRenderer.sharedMaterial = noUpgradeIcon;
            iconAnimator.Play("Default");
        }
    }

    public void SetBar(int current, int total, bool canAfford, string textID)
    {
        gameObject.SetActive(true);
        // Example: 3 of 10 gives 0.3, and 12 of 10 is clamped to 1.
        float percent = Mathf.Clamp01(current / (float)total);

        SetMaterials(current, total, canAfford);

        fillRenderer.transform.localScale = new Vector3(percent, 1, 1);
        // For percent 0.3 the scale is 0.3 and x is -0.35, which keeps the left edge at -0.5 for a
        // fill of unit width centred on its pivot.
        fillRenderer.transform.localPosition = new Vector3(percent * 0.5f - 0.5f, 0, 0);

        fillRenderer.material.SetTextureScale("_MainTex", new Vector2(percent, 1));

        upgradeBarText.text = LocalisationManager.GetLocalisedString(textID, current.ToStringLookup(), total.ToStringLookup());
    }

    void OnDisable()
    {
        // Stops both animation coroutines, so the bar stays wherever it was when hidden.
        StopAllCoroutines();
    }

    public void AnimateBar(int total, int start, int end, bool canAfford, string textID)
    {
        gameObject.SetActive(true);
        // Stops any earlier animation so that two fills or counters do not run against each other.
        StopAllCoroutines();

        SetBar(start, total, canAfford, textID);

        StartCoroutine(AnimateBarFill(total, start, end, canAfford));
        StartCoroutine(AnimateBarText(total, start, end, textID));
    }

    public IEnumerator AnimateBarFill(int total, int start, int end, bool canAfford)
    {
        float delay = initialAnimationDelay;
        while (delay > 0)
        {
            delay -= Time.unscaledDeltaTime;
            yield return null;
        }

        // end is clamped to total for the fill only; the text coroutine still counts to the
        // unclamped end.
        end = Mathf.Min(end, total);

        float percentStart = Mathf.Clamp01(start / (float)total);
        float percentEnd = Mathf.Clamp01(end / (float)total);

        // Example: start 3, end 5 gives startBlend 0.2 and blend 0.3, so the fill holds at start
        // for 0.1 s while InverseLerp is clamped to 0, then moves linearly to end over 0.2 s.
        float startBlend = unitBlendTime * (end - start);
        float blend = startBlend + unitBlendTime; // pad out whole animation

        while (blend > 0)
        {
            float ratio = Mathf.InverseLerp(startBlend, 0, blend);

            float percent = Mathf.Lerp(percentStart, percentEnd, ratio);
            fillRenderer.transform.localScale = new Vector3(percent, 1, 1);

            fillRenderer.transform.localPosition = new Vector3(percent * 0.5f - 0.5f, 0, 0);

            fillRenderer.material.SetTextureScale("_MainTex", new Vector2(percent, 1));

            blend -= TimeController.deltaRealtime;
            yield return null;
        }

        // After the loop the exact end state is applied, and the materials switch only at this
        // point.
        SetMaterials(end, total, canAfford);
        fillRenderer.transform.localScale = new Vector3(percentEnd, 1, 1);

        fillRenderer.transform.localPosition = new Vector3(percentEnd * 0.5f - 0.5f, 0, 0);

        fillRenderer.material.SetTextureScale("_MainTex", new Vector2(percentEnd, 1));
    }

    public IEnumerator AnimateBarText(int total, int start, int end, string textID)
    {
        float delay = initialAnimationDelay;
        while (delay > 0)
        {
            delay -= Time.unscaledDeltaTime;
            yield return null;
        }

        // Runs one text step per unit from start+1 to end, and none when end is not above start.
        for (int i = start + 1; i <= end; i++)
        {
            if (upgradeBarText != null)
            {
                upgradeBarText.text = LocalisationManager.GetLocalisedString(textID, i.ToStringLookup(), total.ToStringLookup());
            }

            if (barAnimator != null)
            {
                barAnimator.Play("Full", 0, 0);
            }

            if (counterSound != null)
            {
                SoundEffectInstance inst = SoundEffectManager.Play(counterSound, gameObject);
                if (inst != null)
                {
                    // A single step is pitched by its position in total, for example 9 to 10 of 10
                    // plays at the top pitch; several steps spread the pitch from min to max
                    // across start to end.
                    if ((end - start) <= 1) // If we are only doing one we want to go high not low
                    {
                        inst.AudioSource.pitch = Mathf.Lerp(counterSound.pitchRange.Min, counterSound.pitchRange.Max, Mathf.InverseLerp(0, total, i));
                    }
                    else
                    {
                        inst.AudioSource.pitch = Mathf.Lerp(counterSound.pitchRange.Min, counterSound.pitchRange.Max, Mathf.InverseLerp(start, end, i));
                    }
                }
            }

            // The pause comes between steps, never after the last one.
            if (i < end)
            {
                delay = unitBlendTime;

                while (delay > 0)
                {
                    delay -= Time.unscaledDeltaTime;
                    yield return null;
                }
            }

        }

        if (counterFullSound != null)
        {
            // The full sound plays only when this animation crosses the total, not when the bar
            // already started full.
            if (start < total && end >= total)
            {
                SoundEffectManager.Play(counterFullSound);
            }
        }
    }

}
