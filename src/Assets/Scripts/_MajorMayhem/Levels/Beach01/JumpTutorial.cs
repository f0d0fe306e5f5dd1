/*
 * Teaches jumping after the hero falls into a hazard. When this object's LevelSequence starts and
 * the tutorial is not yet unlocked, it marks the start and hooks the hero's respawn. Each respawn
 * restarts a coroutine that shows a hazard bubble and waits for DeathTrigger to clear. It then
 * blends time to a stop, shows a jump bubble once the first is dismissed, and blends time back
 * after the second. Starting tutorialCompletedSequence marks completion and unhooks everything.
 */
using System.Collections;
using UnityEngine;

public class JumpTutorial : MonoBehaviour
{
    private Vector3 bubblePosition = new Vector3(0.5f, 0.75f, 0f);
    public LevelSequence tutorialCompletedSequence;
    private LevelSequence tutorialSequence;
    public SpeechBubble bubblePrefab;
    private SpeechBubble bubble;
    private Hero hero;
    /// <summary>
    /// True once the tutorial is complete, whether it was unlocked before Awake or finished now; it
    /// makes OnSequenceStart return early.
    /// </summary>
    private bool complete;
    /// <summary>
    /// True while time is blended to zero, so OnDestroy can restore normal speed if the object goes
    /// away mid-pause.
    /// </summary>
    private bool paused;

    private void Awake()
    {
        complete = UnlockablesManager.IsUnlocked("TUTORIAL_JUMP");
        // Expects a LevelSequence on the same GameObject.
        tutorialSequence = GetComponent<LevelSequence>();
        tutorialSequence.onSequenceStart += new System.Action<LevelSequence>(OnSequenceStart);
        tutorialCompletedSequence.onSequenceStart += new System.Action<LevelSequence>(TutorialComplete);
    }

    private void OnDestroy()
    {
        tutorialSequence.onSequenceStart -= new System.Action<LevelSequence>(OnSequenceStart);
        if (!paused)
            return;
        TimeController.BlendToTimeScale(1, 0.3f);
    }

    private void OnSequenceEnd(LevelSequence sequence)
    {
    }

    private void OnSequenceStart(LevelSequence sequence)
    {
        // The hero check means the respawn hook is added only once, even if the sequence starts
        // again.
        if (complete || !(hero == null))
            return;
        TutorialManager.MarkTutorialStart("TUTORIAL_JUMP");
        hero = Hero.GetHero();
        hero.onRespawn += new System.Action(OnFall);
    }

    private void TutorialComplete(LevelSequence sequence)
    {
        if (!complete)
        {
            complete = true;
            TutorialManager.MarkTutorialComplete("TUTORIAL_JUMP");
        }
        if (hero != null)
            hero.onRespawn -= new System.Action(OnFall);
        tutorialSequence.onSequenceStart -= new System.Action<LevelSequence>(OnSequenceStart);
        tutorialCompletedSequence.onSequenceStart -= new System.Action<LevelSequence>(TutorialComplete);
        // Clears the flag that StartTutorial sets.
        TutorialManager.TutorialSectionActive = false;
    }

    private IEnumerator StartTutorial()
    {
        TutorialManager.TutorialSectionActive = true;
        if (bubble != null)
        {
            bubble.ForceDismiss(false);
            bubble = null;
        }
        bubble = Instantiate(bubblePrefab);
        bubble.Show("ID_TUTORIAL_JUMP_HAZARD_01", bubblePosition, false, SpeechBubbleTagPosition.Right, SpeechBubbleTagPosition.Right, PopupAvatarType.Default, 1f, true, false);
        // Waits while DeathTrigger is set, then three more frames before freezing time.
        while (hero.DeathTrigger)
            yield return null;
        yield return null;
        yield return null;
        yield return null;
        hero.HeroAudio.Stop();
        // paused is set right after, so OnDestroy can undo the freeze if the object is destroyed
        // before the final blend.
        TimeController.BlendToTimeScale(0f, 0.1f);
        paused = true;
        while (!bubble.Dismissed)
            yield return null;
        bubble = Instantiate(bubblePrefab);
        bubble.Show("ID_TUTORIAL_JUMP_01", bubblePosition, false, SpeechBubbleTagPosition.Right, SpeechBubbleTagPosition.Right, PopupAvatarType.Default, 1f, true, false);
        while (!bubble.Dismissed)
            yield return null;
        TimeController.BlendToTimeScale(1, 0.3f);
        paused = false;
    }

    private void OnFall()
    {
        // A second fall during the walkthrough restarts it from the first bubble instead of
        // running two copies.
        StopAllCoroutines();
        StartCoroutine(StartTutorial());
    }
}
