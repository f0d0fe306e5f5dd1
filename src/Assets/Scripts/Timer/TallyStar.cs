/*
 * Draws one tally star that fills from the bottom. SetFill clips the texture, shrinks the renderer
 * vertically and switches the shader and colour block once the star is full. Fill also plays the
 * fill animation and sound when progress first reaches 1.
 */
using UnityEngine;

public class TallyStar : MonoBehaviour
{
    public Renderer starRenderer;

    public Animator Animator;

    public AnimationClip starFilledAnimation;

    public Shader notFilledShader;

    public SoundEffectDefinition medalFilledSound { get; set; }

    Shader filledShader;

    public bool Filled { get; set; }

    MaterialPropertyBlock notFilled, filled;

    float previousProgress;

    float notFilledAlpha = 1;

    bool initialised;

    void Awake()
    {
        initialised = true;
        // The renderer's starting shader is kept as the filled shader. Both property blocks are
        // white, and the unfilled one uses notFilledAlpha as its alpha.
        filledShader = starRenderer.material.shader;
        var color = Color.white;
        filled = new MaterialPropertyBlock();
        filled.SetColor("_Color", color);
        color.a = notFilledAlpha;
        notFilled = new MaterialPropertyBlock();
        notFilled.SetColor("_Color", color);
    }

    void OnEnable()
    {
        // Jumps the fill animation to its end pose and resets progress, so the next crossing of 1
        // plays it again.
        Animator.Play(starFilledAnimation.name, 0, 1);
        previousProgress = 0;
    }

    public void SetFill(float percentage)
    {
        // SetFill can be called before Awake, so it initialises the star itself.
        if (!initialised)
            Awake();
        Filled = percentage >= 1;
        // A fill of 1% or less hides the star.
        if (percentage <= 0.01f)
        {
            starRenderer.enabled = false;
            return;
        }

        starRenderer.enabled = true;

        starRenderer.material.SetTextureScale("_MainTex", new Vector2(1, percentage));
        // For a percentage of 0.5 the texture V scale is 0.5, local Y is -0.25 and Y scale is 0.5,
        // which keeps the bottom edge at -0.5 for a one-unit mesh centred on its pivot.
        starRenderer.transform.localPosition = new Vector3(0, -0.5f + percentage * 0.5f, 0);
        starRenderer.transform.localScale = new Vector3(1, percentage, 1);

        starRenderer.material.shader = Filled ? filledShader : notFilledShader;
        starRenderer.SetPropertyBlock(Filled ? filled : notFilled);
    }

    public void Fill(float percentage, float progress)
    {
        SetFill(percentage);
        // Plays only on the frame where progress goes from below 1 to 1 or more while the star is
        // filled.
        if (Filled && previousProgress < 1 && progress >= 1)
        {
            Animator.Play(starFilledAnimation.name);
            SoundEffectManager.Play(medalFilledSound, null);
        }

        previousProgress = progress;
    }
}
