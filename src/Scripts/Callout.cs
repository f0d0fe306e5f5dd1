/*
 * On spawn, a callout applies its configured score, hit, multiplier and combo effects and can fire
 * objective events. It then moves itself to the camera, faces away from it and pushes its child
 * transforms back out along that direction, scaled by distance and field of view so the callout
 * keeps a steady on-screen size. A damage or multiplier addition stops the forced combo extension.
 * The counter text shows one bonus and is rebuilt when the language changes and while drawing
 * gizmos in the editor.
 */
using UnityEngine;
using System;

public class Callout : MonoBehaviour
{
    public float comboExtensionScalar = 1f;
    public int priority;
    public int scoreAddition;
    public int damageAddition;
    public int multiplierAddition;
    public bool forceExtendCombo;
    public bool cancelCombo;
    public bool forceTallyCombo;
    public Transform[] distanceScaleTransforms;
    public TMPro.TextMeshPro counterText;
    public Action<Callout> onDisable;

    /// <summary>
    /// With a distance of 40 and a field of view of 28, both factors are 1 and the scale is
    /// globalScalar, 1.3. At a distance of 80 with the same field of view it becomes 2.6.
    /// </summary>
    float inverseDefaultDistance = 1f / 40f;
    float inverseDefaultFOV = 1f / 28f;

    Camera cam;

    float globalDistanceScalar = 1f;
    float globalScalar = 1.3f;
    public string objectiveEvent = "";
    public string objectiveEventSpecific = "";
    void Awake()
    {
        if (DebugMajorMayhem.CinematicMode)
        {
            gameObject.SetLayerRecursively(LayerManager.disabledLayer);
        }
        // Sets the text once at once; OnDestroy removes the handler.
        LocalisationManager.onLanguageChanged += OnLanguageChanged;
        OnLanguageChanged("");
    }
	void OnDestroy()
	{
        LocalisationManager.onLanguageChanged -= OnLanguageChanged;
	}
    void OnLanguageChanged(string languageCode)
	{
        if (counterText != null)
        {
            string output = "";
            // Only one bonus is shown, chosen in the order multiplier, score, damage. Score and
            // damage share the same bonus-plus string.
            if (multiplierAddition > 0)
                output = LocalisationManager.InsertValueString(LocalisationManager.GetLocalisedString("ID_CALLOUT_MULTI"), multiplierAddition.ToStringLookup());
            else if (scoreAddition > 0)
                output = LocalisationManager.InsertValueString(LocalisationManager.GetLocalisedString("ID_CALLOUT_BONUSPLUS"), scoreAddition.ToStringLookup());
            else if (damageAddition > 0)
                output = LocalisationManager.InsertValueString(LocalisationManager.GetLocalisedString("ID_CALLOUT_BONUSPLUS"), damageAddition.ToStringLookup());
            counterText.text = output;
        }
	}

    void Start()
    {
        // Cleared by a damage or multiplier addition, so forceExtendCombo only applies when
        // neither is set.
        bool allowCallout = true;
        if (scoreAddition > 0)
            ScoreCounter.AddBonusScore(scoreAddition, 0.7f);
        if (damageAddition > 0)
        {
            allowCallout = false;
            ComboCounter.AddHit(damageAddition);
        }
        if (multiplierAddition > 0)
        {
            allowCallout = false;
            ComboCounter.AddMultiplier(multiplierAddition, comboExtensionScalar);
        }
        if (allowCallout && forceExtendCombo)
            ComboCounter.ExtendCombo(comboExtensionScalar);
        if (cancelCombo)
            ComboCounter.ComboLost();
        if (forceTallyCombo)
            ComboCounter.ComboTally();

        // Cached on the first Start; callouts rely on HeroCamera.Instance being present by then.
        if (cam == null)
            cam = HeroCamera.Instance.cameraNode;
        // Force all callouts to scale to the camera regardless of their position in the scene
        Vector3 camPos = cam.transform.position;
        // The children sit at local z equal to the scaled distance. After the parent faces away
        // from the camera and moves onto it, they land back on the callout's original point when
        // globalDistanceScalar is 1.
        Vector3 targetDistance = Vector3.zero;
        targetDistance.z = Vector3.Distance(transform.position, camPos) * globalDistanceScalar;
        transform.forward = (transform.position - camPos).normalized;
        transform.position = camPos;

        Vector3 targetScale = Vector3.one * globalScalar * (inverseDefaultDistance * targetDistance.z) * (cam.fieldOfView * inverseDefaultFOV);

        for (int i = 0; i < distanceScaleTransforms.Length; i++)
        {
            distanceScaleTransforms[i].localPosition = targetDistance;
            distanceScaleTransforms[i].localScale = targetScale;
        }
        if (!string.IsNullOrEmpty(objectiveEvent))
            Objective.TriggerObjectiveEvent(objectiveEvent, 1f);

        if (!string.IsNullOrEmpty(objectiveEventSpecific))
            Objective.TriggerObjectiveEvent(objectiveEventSpecific, 1f);
    }

    void OnDrawGizmos()
    {
        // Runs in edit mode only, so designers can preview the text that Awake would set.
        if (Application.isPlaying) return;
        Gizmos.DrawSphere(transform.position, 0.2f);

        if (counterText != null)
        {
            string output = "";
            if (multiplierAddition > 0)
                output = LocalisationManager.InsertValueString(LocalisationManager.GetLocalisedString("ID_CALLOUT_MULTI"), multiplierAddition.ToStringLookup());
            else if (scoreAddition > 0)
                output = LocalisationManager.InsertValueString(LocalisationManager.GetLocalisedString("ID_CALLOUT_BONUSPLUS"), scoreAddition.ToStringLookup());
            else if (damageAddition > 0)
                output = LocalisationManager.InsertValueString(LocalisationManager.GetLocalisedString("ID_CALLOUT_BONUSPLUS"), damageAddition.ToStringLookup());
            counterText.text = output;
        }
    }
}
