/*
 * Collectible shown in world space that faces the camera with a sinusoidal sway and is scaled by
 * camera distance to keep a steady on-screen size. Outside the tutorial it blinks and recycles
 * itself after the blink length. Input down while the hero lives spawns effects, extends an active
 * combo, invokes onPickedUp and hides the renderer. Input up or cancel recycles the pickup, and
 * disabling restores visibility so a reused instance shows again.
 */
using System;
using UnityEngine;

public class Pickup : MonoBehaviour
{
    public GameObject pickedUpEffect;

    public Callout pickupCallout;

    public Blinker timeoutBlinker;

    public Rigidbody Rigidbody;

    public RendererExtra rendererExtra;

    public RecycleObject recycler;

    private float swaySpeed = 2.0f;

    private float swayDegrees = 30.0f;

    private Camera cam;

    public Action onPickedUp;

    private bool visible = true;

    private bool interacting;

    private float inverseDefaultDistance = 1f / 30f;

    private float globalDistanceScalar = 1.0f;

    private float globalScalar = 1.3f;

    private void OnEnable()
    {
        var camTransform = Camera.main.transform;
        float distance = Vector3.Distance(transform.position, camTransform.position) * globalDistanceScalar;
        transform.forward = (transform.position - camTransform.position).normalized;
        // Scale grows linearly with distance: at 30 units it is 1.3 and at 60 units 2.6, so the
        // pickup keeps roughly the same screen size.
        transform.localScale = (Vector3.one * globalScalar) * (inverseDefaultDistance * distance);
        interacting = false;

        cam = Camera.main;

        if (!TutorialManager.TutorialLevelActive)
        {
            Blinker.Blink(timeoutBlinker, rendererExtra);
            recycler.RecycleInSeconds(timeoutBlinker.Length());
        }
    }

    private void OnDisable()
    {
        if (!visible)
        {
            visible = true;
            rendererExtra.SetVisible(true);
        }
    }

    private void Update()
    {
        // Ensure we always have the camera.
        if (cam == null)
        {
            cam = Camera.main;
        }

        if (cam == null)
        {
            return;
        }

        // Sways up to 30 degrees either side about the camera's up axis; with swaySpeed 2, one
        // full swing takes about 3.14 seconds.
        transform.forward = Quaternion.AngleAxis((swayDegrees*Mathf.Sin(Time.time*swaySpeed)), cam.transform.up)*(transform.position - cam.transform.position).normalized;
    }

    public void OnInputUp(UIElementInputData inputData)
    {
        if (interacting)
        {
            inputData.processed = true;
        }

        // Recycles whether or not a pickup happened, so lifting a touch on it always removes it.
        recycler.Recycle();
    }

    public void OnInputMoved(UIElementInputData inputData)
    {
        if (interacting)
        {
            inputData.processed = true;
        }
    }

    public void OnInputStationary(UIElementInputData inputData)
    {
        if (interacting)
        {
            inputData.processed = true;
        }
    }

    public void OnInputCanceled(UIElementInputData inputData)
    {
        if (interacting)
        {
            inputData.processed = true;
        }

        recycler.Recycle();
    }

    public void OnInputDown(UIElementInputData inputData)
    {
        if (!Hero.GetHero().IsAlive)
        {
            return;
        }

        interacting = true;
        inputData.processed = true;

        // Effects, combo extension and hiding happen only when a listener is set; the touch is
        // still marked processed either way.
        if (onPickedUp != null)
        {
            if (pickedUpEffect != null)
            {
                EffectManager.SpawnEffect(pickedUpEffect, transform.position, Quaternion.identity, null);
            }

            if (pickupCallout != null)
            {
                EffectManager.SpawnEffect(pickupCallout, transform.position, Quaternion.identity, null);
            }

            if (ComboCounter.IsComboActive())
            {
                ComboCounter.ResetComboTimer();
            }

            onPickedUp();

            if (visible)
            {
                visible = false;
                rendererExtra.SetVisible(false);
            }
        }
    }
}
