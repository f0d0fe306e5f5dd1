/*
 * Drives one node of the survival level strip. SetLevelIndex starts a filled, selected or unfilled
 * idle clip depending on where the node sits relative to the current level, and sets the counter
 * text. LateUpdate turns the two fill fractions into bar width and texture tiling every frame, in
 * edit mode too because of ExecuteInEditMode. PlayCompletedSound reads the index and count that
 * SetLevelIndex stores, so SetLevelIndex must be called first.
 */
using UnityEngine;

using TMPro;

[ExecuteInEditMode]
public class SurvivalLevelNode : MonoBehaviour
{
    public TextMeshPro levelCounter;
    public Renderer connector;
    public Renderer background;

    public Animator Animator;

    public AnimationClip completeAnimation;
    public AnimationClip selectedAnimation;
    public AnimationClip failedAnimation;

    public AnimationClip defaultFilled;
    public AnimationClip defaultSelected;
    public AnimationClip defaultUnfilled;

    public AnimationClip connectorFillClip;

    public SoundEffectDefinition completeSound;
    public SoundEffectDefinition selectedSound;
    public SoundEffectDefinition failedSound;

    /// <summary>
    /// Fill fractions, normally 0 to 1, read every LateUpdate: 1 draws the full bar and 0 collapses
    /// it.
    /// </summary>
    public float connectorFill;
    public float backgroundFill;

    private int levelCount;
    private int levelIndex;

    public void PlayCompletedSound()
    {
        var instance = SoundEffectManager.Play(completeSound, gameObject);
        // The pitch rises along the strip. With levelCount 5 and levelIndex 2, InverseLerp gives
        // 0.5, so the pitch sits midway in the range. With a single level, InverseLerp(0, 0, x)
        // returns 0 and the minimum pitch is used.
        instance.AudioSource.pitch = Mathf.Lerp(completeSound.pitchRange.Min,completeSound.pitchRange.Max, Mathf.InverseLerp(0, levelCount-1, levelIndex));
    }

    public void PlaySelectedSound()
    {
        SoundEffectManager.PlayUISound(selectedSound, null);
    }

    public void PlayFailedSound()
    {
        SoundEffectManager.PlayUISound(failedSound, null);
    }

    /// <summary>
    /// Returns the length of the idle clip it starts, so the caller can wait for it.
    /// </summary>
    public float SetLevelIndex(int levelIndex, int currentLevel, int levelCount)
    {
        this.levelCount = levelCount;
        this.levelIndex = levelIndex;
        SoundEffectDefinition.ResetClipSelection(completeSound);
        var waitTime = 0f;
        if (levelIndex < currentLevel)
        {
            Animator.Play(defaultFilled.name, 0, 0f);
            waitTime = defaultFilled.length;
        }
        else if (levelIndex == currentLevel)
        {
            Animator.Play(defaultSelected.name, 0, 0f);
            waitTime = defaultSelected.length;
        }
        else
        {
            Animator.Play(defaultUnfilled.name, 0, 0f);
            waitTime = defaultUnfilled.length;
        }
        // The first node (index 0) has its connector's parent hidden. The counter below is
        // 1-based.
        connector.transform.parent.gameObject.SetActive(levelIndex != 0);
        levelCounter.text = LocalisationManager.GetLocalisedString("ID_SURVIVAL_LEVEL_COUNTER", new string[] { (levelIndex + 1).ToString() });
        return waitTime;
    }

    void LateUpdate()
    {
        // Scaling by the fill and shifting by -0.5*(1-fill) keeps the left edge at -0.5 for a
        // unit-wide child. For example, fill 0.25 centres the bar at -0.375, so it spans -0.5 to
        // -0.25.
        background.transform.localPosition = new Vector3(-0.5f * (1 - backgroundFill), 0, 0);
        background.transform.localScale = new Vector3(backgroundFill, 1, 1);
        connector.transform.localPosition = new Vector3(-0.5f * (1 - connectorFill), 0, 0);
        connector.transform.localScale = new Vector3(connectorFill, 1, 1);
        // The texture scale follows the fill so the image is cropped rather than squashed. Outside
        // play mode the shared material is edited, because the material accessor would create a
        // copy per renderer.
        if (!Application.isPlaying)
        {
            background.sharedMaterial.SetTextureScale("_MainTex", new Vector2(backgroundFill, 1));
            connector.sharedMaterial.SetTextureScale("_MainTex", new Vector2(connectorFill, 1));
        }
        else
        {
            background.material.SetTextureScale("_MainTex", new Vector2(backgroundFill, 1));
            connector.material.SetTextureScale("_MainTex", new Vector2(connectorFill, 1));
        }
    }
}
