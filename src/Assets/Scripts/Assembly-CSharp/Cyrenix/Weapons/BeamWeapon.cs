/*
 * Drives a beam's visuals, sound and camera shake from a single beamBlend value in 0..1, which
 * samples several animation curves each frame. The beam fires along -transform.forward; a sphere
 * cast finds what it hits, and the length scale, width scale and impact marker are set to match.
 * Charge colour and texture scroll go into the charge renderer's shared material, and a reserved
 * sound follows beamVolume. Death of the linked Health deactivates the object and stops the shake.
 */
using UnityEngine;

public class BeamWeapon : MonoBehaviour
{
    [Range(0,1)]    
    public float beamBlend;
    public AnimationCurve beamWidth;
    public AnimationCurve beamLength;
    public AnimationCurve chargeColourAlpha;
    public AnimationCurve chargeScrollSpeed;
    public AnimationCurve beamShake;

    public Health health;

    public ProxyLayerMask beamHitMask;

    public Transform beamLengthScaleDynamic;
    public Transform beamScaleDynamic;

    public Transform beamImpactTransform;

    public Renderer chargeRenderer;

    public SoundEffectDefinition laserShootSoundEffect;

    private Color beamColor = Color.white;
    private Vector2 chargeScroll = Vector2.zero;

    public float length = 1.0f;
    public float maxLength = 100f;

    public float beamVolume;

    private int beamColourId;
    private int beamScrollId;

    private SoundEffectInstance lastShootSoundInstance;

    private CameraShake.OneshotShake cameraShake;

    private void SetPropertyBlock()
    {
        // Writes to sharedMaterial, so every renderer using that material shows the same colour
        // and scroll.
        chargeRenderer.sharedMaterial.SetTextureOffset(beamScrollId, chargeScroll);
        chargeRenderer.sharedMaterial.SetColor(beamColourId, beamColor);
    }

    private void Awake()
    {
        beamColourId = Shader.PropertyToID("_TintColor");
        beamScrollId = Shader.PropertyToID("_MainTex");
        if (health != null)
        {
            health.onDeath += DisableBeam;
        }

        beamColor = chargeRenderer.sharedMaterial.GetColor(beamColourId);
        // Starts fully transparent until Update applies the alpha curve.
        beamColor.a = 0f;
    }

    private void OnDisable()
    {
        if (lastShootSoundInstance != null)
        {
            lastShootSoundInstance.Stop();
            lastShootSoundInstance.Release();
            lastShootSoundInstance = null;
        }
    }

    private void Start()
    {
        // Starts a continuous shake at zero amplitude; Update raises it from beamShake.
        cameraShake = HeroCamera.ShakeContinuous(0f, 7f);
    }

    private void DisableBeam()
    {
        gameObject.SetActive(false);
        HeroCamera.StopContinuousShake(cameraShake, 0.3f);
    }

    private void Update()
    {
        float currentBeamLength = beamLength.Evaluate(beamBlend);
        float beamWidthScale = beamWidth.Evaluate(beamBlend);
        beamColor.a = chargeColourAlpha.Evaluate(beamBlend);
        chargeScroll.y += chargeScrollSpeed.Evaluate(beamBlend) * Time.deltaTime;

        Vector3 rotatedBeamLengthScale = Vector3.one;
        Vector3 beamOrigin = transform.position;
        RaycastHit rayCastHit;
        if (Physics.SphereCast(transform.position, 0.5f,  -transform.forward, out rayCastHit, maxLength, beamHitMask.layerMask))
        {
            // Overshoots the hit by 3 units and scales by the length curve. E.g. a hit at 20 with
            // curve value 0.5 gives Lerp(0, 23, 0.5) = 11.5, and with length 1 a z scale of 11.5.
            float scaledBeamLength = Mathf.Lerp(0, rayCastHit.distance + 3f, currentBeamLength);
            rotatedBeamLengthScale.z = Mathf.Abs(Mathf.Min(maxLength, scaledBeamLength) / length);
        }
        else
        {
            // With no hit, maxLength 100 and curve value 0.5 give a z scale of 50.
            rotatedBeamLengthScale.z = maxLength * currentBeamLength / length;
        }

        // cameraShake is only created in Start, so the edit-mode preview from OnDrawGizmosSelected
        // skips this.
        if (Application.isPlaying && cameraShake != null)
        {
            cameraShake.amplitude = beamShake.Evaluate(beamBlend);
        }

        Vector3 scale = Vector3.one;
        scale.x = beamWidthScale;
        scale.y = beamWidthScale;

        beamLengthScaleDynamic.localScale = rotatedBeamLengthScale;
        beamScaleDynamic.localScale = scale;

        // Places the impact marker at the beam's far end: the z scale times the unscaled length,
        // back along forward.
        beamImpactTransform.position = transform.position - (transform.forward * (rotatedBeamLengthScale.z * length));
        // Pulses between 0.7 and 1.0 at 30 radians per second.
        beamImpactTransform.localScale = Vector3.one*(Mathf.Sin(Time.time*30f) * 0.15f + 0.85f);

        // The sound is created on the first frame with positive volume and kept until OnDisable
        // stops and releases it.
        if (lastShootSoundInstance == null && beamVolume > 0f)
        {
            lastShootSoundInstance = SoundEffectManager.Play(laserShootSoundEffect, null, 0f, 0f);
            lastShootSoundInstance.Reserve();
        }

        if (lastShootSoundInstance != null)
        {
            lastShootSoundInstance.Volume = beamVolume;
        }

        SetPropertyBlock();
    }

    private void OnDrawGizmosSelected()
    {
        if (!Application.isPlaying)
        {
            // Runs setup and one update in edit mode so the beam previews while selected.
            Awake();
            Update();
        }
    }
}
