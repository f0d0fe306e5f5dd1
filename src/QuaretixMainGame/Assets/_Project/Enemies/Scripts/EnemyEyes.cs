/*
 * Makes an enemy's eyes blink by writing an emission strength into a MaterialPropertyBlock on one
 * renderer each frame, and keeps them dark once the linked Health reports death.
 */
using UnityEngine;

public class EnemyEyes : MonoBehaviour
{
    public Renderer Renderer;
    public Health health;
    MaterialPropertyBlock propertyBlock;
    float blinkTimer = 0;
    float nextBlink = 1;

    void Start()
    {
        propertyBlock = new MaterialPropertyBlock();
        if (Renderer == null)
        {
            Debug.LogWarning(gameObject.name + " " + "GetComponent<Renderer>()", gameObject);
            Renderer = GetComponent<Renderer>();
        }
    }

    bool IsAlive => health == null || health.IsAlive;

    void Update()
    {
        blinkTimer += Time.deltaTime;
        if (blinkTimer > nextBlink)
        {
            blinkTimer = 0;
            nextBlink = Random.Range(0.3f, 3f);
        }
        // The eyes stay dark for the first 0.1 s after each timer reset; a missing Health counts
        // as alive.
        propertyBlock.SetFloat(Constants.ShaderProperties.EmissionStrengthId, blinkTimer > 0.1f && IsAlive ? 1 : 0);
        Renderer.SetPropertyBlock(propertyBlock);
    }
}
