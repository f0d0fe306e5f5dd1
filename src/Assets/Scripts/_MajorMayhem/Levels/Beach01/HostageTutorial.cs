/*
 * Runs a hostage-rescue tutorial by reacting to a hostage sequence's progress events and a captors
 * sequence's start, showing one speech bubble at a time. When the captors start, it marks the
 * tutorial started and shows a how-to-rescue hint half a second later. A rescue shows a pickup
 * hint. A kill shows a distressed bubble and turns on the parent sequence's repeat flag, and the
 * next hostage spawn turns that flag off. Once the pickup expires or is collected, any bubble is
 * dismissed and the tutorial is marked complete.
 */
using UnityEngine;

public class HostageTutorial : MonoBehaviour
{
    /// <summary>
    /// Passed as the position argument to every Show call in this class.
    /// </summary>
    private Vector3 bubblePosition = new Vector3(0.5f, 0.75f, 0f);
    public SequencedHostage hostageSequence;
    public LevelSequence captorsSequence;
    /// <summary>
    /// Set by a kill and cleared by the next spawn, so a delayed HowToRescue that fires after a
    /// death shows nothing.
    /// </summary>
    private bool hostageDead;
    public SpeechBubble bubblePrefab;
    /// <summary>
    /// The bubble currently owned here, or null; every new bubble dismisses this one first, so at
    /// most one is live.
    /// </summary>
    private SpeechBubble bubble;

    private void Awake()
    {
        // Either sequence may be left unassigned; OnDestroy repeats the same null checks when
        // unhooking.
        if (hostageSequence != null)
            hostageSequence.onProgress += new System.Action<SequencedHostage.ProgressionEvent>(OnProgress);
        if (!(captorsSequence != null))
            return;
        captorsSequence.onSequenceStart += new System.Action<LevelSequence>(OnCaptorsStart);
    }

    private void OnDestroy()
    {
        if (hostageSequence != null)
            hostageSequence.onProgress -= new System.Action<SequencedHostage.ProgressionEvent>(OnProgress);
        if (!(captorsSequence != null))
            return;
        captorsSequence.onSequenceStart -= new System.Action<LevelSequence>(OnCaptorsStart);
    }

    private void OnCaptorsStart(LevelSequence sequence)
    {
        TutorialManager.MarkTutorialStart("TUTORIAL_HOSTAGE_RESCUE");
        // Drops any HowToRescue still pending from an earlier start, so only the latest start
        // shows the hint, 0.5 seconds later.
        CancelInvoke();
        Invoke("HowToRescue", 0.5f);
    }

    private void HowToRescue()
    {
        if (hostageDead)
            return;
        if (bubble != null)
        {
            bubble.ForceDismiss(false);
            bubble = null;
        }
        bubble = Instantiate(bubblePrefab);
        bubble.Show("ID_TUTORIAL_HOSTAGE_HOW_TO_RESCUE", bubblePosition, false, SpeechBubbleTagPosition.Center, SpeechBubbleTagPosition.Center, PopupAvatarType.Default, 0.5f);
    }

    private void OnProgress(SequencedHostage.ProgressionEvent progressEvent)
    {
        // Event values not listed here are ignored.
        if (progressEvent == SequencedHostage.ProgressionEvent.OnSpawned)
            HostageSpawned();
        else if (progressEvent == SequencedHostage.ProgressionEvent.OnRescue)
            PickupSpawned();
        else if (progressEvent == SequencedHostage.ProgressionEvent.OnKilled)
            RestartTutorial();
        else if (progressEvent == SequencedHostage.ProgressionEvent.OnPickupExpiredOrCollected)
        {
            if (bubble != null)
            {
                bubble.ForceDismiss(false);
                bubble = null;
            }
            TutorialManager.MarkTutorialComplete("TUTORIAL_HOSTAGE_RESCUE");
        }
    }

    private void HostageSpawned()
    {
        hostageDead = false;
        hostageSequence.ParentSequence.repeat = false;
        if (!(bubble != null))
            return;
        bubble.ForceDismiss(false);
        bubble = null;
    }

    private void PickupSpawned()
    {
        if (bubble != null)
        {
            bubble.ForceDismiss(false);
            bubble = null;
        }
        bubble = Instantiate(bubblePrefab);
        bubble.Show("ID_TUTORIAL_PICKUP", bubblePosition, false, SpeechBubbleTagPosition.Center, SpeechBubbleTagPosition.Center, PopupAvatarType.Default, 0.5f);
    }

    private void RestartTutorial()
    {
        // HostageSpawned turns repeat off again when the hostage next spawns.
        hostageSequence.ParentSequence.repeat = true;
        if (bubble != null)
        {
            bubble.ForceDismiss(false);
            bubble = null;
        }
        hostageDead = true;
        bubble = Instantiate(bubblePrefab);
        // Unlike the other hints, this bubble is flagged pauseGame and uses the Distressed avatar.
        bubble.pauseGame = true;
        bubble.Show("ID_TUTORIAL_HOSTAGE_DEAD", bubblePosition, false, SpeechBubbleTagPosition.Center, SpeechBubbleTagPosition.Center, PopupAvatarType.Distressed, 0.5f, true, false);
    }
}
