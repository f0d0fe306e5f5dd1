/*
 * Spawns a SpeechBubble from speechBubblePrefab when its sequence starts, showing the text
 * returned by Companion.ProcessString for textId. endSequenceType decides how the step finishes:
 * by the player, by the bubble's timer, by a call to ManualDismiss, or by a forced dismiss tied to
 * sequence events. SiblingsFinished watches the parent's ProgressLeft. ParentFinished uses this
 * step's own end and reset events. Once a bubble is shown, its onDismiss event calls
 * OnBubbleDismissed, which ends the sequence if it is still running. In edit mode the GameObject
 * is renamed after textId.
 */
using UnityEngine;
using UnityEngine.Serialization;


public class SequencedSpeechBubble : LevelSequence
{
    
    public enum EndSequenceType {
        PlayerDismiss,
        SiblingsFinished,
        Manual,
        Timer,
        ParentFinished
    }
    
    [FormerlySerializedAs("position")]
    public Vector3 viewportPosition = new Vector3(0.75f, 0.9f, 0f);
    public bool showTag = true;
    public SpeechBubbleTagPosition tagPosition = SpeechBubbleTagPosition.Left; // if tag is visible, point in this direction

    public string textId;
    public Material portraitMaterial;
    public SpeechBubbleTagPosition tagDirection;
    public float minReadTime = 1f;
    public EndSequenceType endSequenceType = EndSequenceType.PlayerDismiss;
    
    public SpeechBubble speechBubblePrefab;

    private SpeechBubble bubble;
    
    
    private SequencedSpeechBubble()
    {
        onSequenceStart += Show;
        
    }

    public void Show(LevelSequence sequence)
    {

        // If the parent's ProgressLeft is already 1 or less, the step ends without spawning a
        // bubble. Otherwise the bubble is force-dismissed later, when a parent progress event
        // finds the count at 1 or less.
        if ( endSequenceType == EndSequenceType.SiblingsFinished ) {
            
            if ( sequence.ParentSequence.ProgressLeft <= 1 ) {
                // if it is the last sequence to progress in parent, end immediately
                EndSequence();
                return;
                
            }
            
            // CheckEndSequence re-tests the count each time the parent progresses, and a parent
            // reset force-dismisses the bubble.
            ParentSequence.onSequenceProgressed +=CheckEndSequence;
            ParentSequence.onSequenceReset += DismissOnExit;
        }


        if ( endSequenceType == EndSequenceType.ParentFinished ) {

            // If the parent has already ended, the step ends at once; otherwise the dismissal is
            // tied to this step's own end and reset events.
            if ( sequence.ParentSequence.Ended ) {
                // if the parent has already ended, end immediately
                EndSequence();
                return;
            }

            onSequenceEnd +=DismissOnExit;
            onSequenceReset +=DismissOnExit;
        }


        // Each start creates a new instance from the prefab and keeps it in bubble for the dismiss
        // handlers.
        bubble = (SpeechBubble) Instantiate(speechBubblePrefab);
        
        // With a portrait material the bubble shows it, and without one it falls back to
        // PopupAvatarType.Default. The two boolean arguments are true only for PlayerDismiss and
        // Timer respectively, so the other end types pass false for both.
        if ( portraitMaterial != null ) {
            
            bubble.Show( Companion.ProcessString( textId ),
                        viewportPosition,
                        showTag,
                        tagPosition,
                        tagDirection,
                        portraitMaterial,
                        minReadTime,
                        endSequenceType == EndSequenceType.PlayerDismiss,
                        endSequenceType == EndSequenceType.Timer,
                        1 
                         );
            
            
        } else {
            
            
            bubble.Show( Companion.ProcessString( textId ),
                        viewportPosition,
                        showTag,
                        tagPosition,
                        tagDirection,
                        PopupAvatarType.Default,
                        minReadTime,
                        endSequenceType == EndSequenceType.PlayerDismiss,
                        endSequenceType == EndSequenceType.Timer,
                        1 
                         );
        }

        // The handler ends the sequence only while it is running, so a dismissal after the step
        // has ended does nothing.
        bubble.onDismiss +=OnBubbleDismissed;
    }

    private void CheckEndSequence ( LevelSequence sequence ) {
        
        // Dismisses through ManualDismiss, which acts only while this step runs and has a bubble.
        if ( ParentSequence.ProgressLeft <= 1 ) {
            
            ManualDismiss();

        }
        
    }
    
    // called when sequence ended
    private void DismissOnExit ( LevelSequence sequence ) {

        // bubble is null when the step ended early without spawning one.
        if ( bubble != null ) {
            bubble.ForceDismiss( false );
        }

    }

    /// <summary>
    /// Public so other code can close the bubble; CheckEndSequence also uses it.
    /// </summary>
    public void ManualDismiss () {
        
        if ( Running && ( bubble != null ) ) {
            
            bubble.ForceDismiss(false);
            
        }
        
    }
    
    private void OnBubbleDismissed () {
        
        if ( Running ) {
            EndSequence();
        }
    }
    
    private void OnDrawGizmos ()
    {
        
        
        if (Application.isPlaying) {
            return;
        }
        
        
        string name = gameObject.name;
        
        
        
        // The name shows textId only when a prefab is assigned.
        if ( speechBubblePrefab != null ) {
            name = "SequencedSpeechBubble - textId " + textId;
        } else {
            name = "SequencedSpeechBubble - Null Prefab Defined";
        }
        
        
        if (gameObject.name != name) {
            gameObject.name = name;
        }
        
        
        
    }
}
