/*
 * A level sequence step that plays an animator state or clip when its sequence starts, with
 * optional start, loop and end sounds. StartAnimation cross-fades the animator and schedules
 * CompleteSequencedAnimation for the remaining play time. That call stops the loop sound, plays
 * the end sound and completes the sequence, ending the step if it is still running. With
 * endSequenceImmediately, the step ends at once but the timed completion still fires later.
 */
using UnityEngine;

public class SequencedAnimation : LevelSequence
{
  public bool endSequenceImmediately = true;
  public Animator Animator;
  [Space]
  public GameObject searchChildrenForAnimator;
  [Space]
  public SoundEffectDefinition startSound;
  public SoundEffectDefinition loopSound;
  public SoundEffectDefinition endSound;
  [Space]
  public string stateName;
  public float length = 1f;
  [Space]
  public AnimationClip clip;
  public float startTimeNormalise;
  public float crossfadeDuration;
  public int layer;
  public bool forceSample;
  [Header("Info")]
  public float sequenceLength;
  public float clipPlaybackSpeed = 1f;
  public bool sample;
  private SoundEffectInstance loopSource;

  private SequencedAnimation()
  {
    this.onSequenceStart += new System.Action<LevelSequence>(this.StartAnimation);
  }

  public void StartAnimation(LevelSequence sequence)
  {
    // With no animator assigned, the first Animator under searchChildrenForAnimator is used and
    // kept for later calls.
    if (this.Animator == null)
      this.Animator = this.searchChildrenForAnimator.GetComponentInChildren<Animator>();
    float num = this.length;
    string str = this.stateName;
    if (this.clip != null)
    {
      AnimatorClipInfo[] currentAnimatorClipInfo = this.Animator.GetNextAnimatorClipInfo(this.layer);
      // If the animator is not mid-transition and this clip is already the first one playing on
      // the layer, the step ends without a restart or sounds, and no completion is scheduled.
      if (currentAnimatorClipInfo.Length == 0 && (currentAnimatorClipInfo = this.Animator.GetCurrentAnimatorClipInfo(this.layer)).Length != 0 && currentAnimatorClipInfo[0].clip == this.clip)
      {
        this.EndSequence();
        return;
      }
      num = this.clip.length;
      // A clip overrides length and stateName, so the animator state must share the clip's name.
      str = ((Object) this.clip).name;
    }
    if (this.startSound != null)
      SoundEffectManager.Play(this.startSound, ((Component) this.Animator).gameObject, 0.0f, 0.0f);
    if (this.loopSound != null)
    {
      this.loopSource = SoundEffectManager.Play(this.loopSound, ((Component) this.Animator).gameObject, 0.0f, 0.0f);
      this.loopSource.Reserve();
    }
    // The cross-fade is capped at the play length, and the start offset in seconds is
    // startTimeNormalise times length.
    this.Animator.CrossFadeInFixedTime(str, Mathf.Min(num, this.crossfadeDuration), this.layer, this.startTimeNormalise * num);
    this.Animator.speed = this.clipPlaybackSpeed;
    if (this.forceSample)
      this.Animator.Update(0.0f);
    if (this.endSequenceImmediately)
      this.EndSequencedAnimation();
    // Remaining time is (length - length * startTimeNormalise) / clipPlaybackSpeed; for example,
    // length 2, start 0.25 and speed 2 give (2 - 0.5) / 2 = 0.75 s.
    this.Invoke("CompleteSequencedAnimation", (float) (((double) num - (double) num * (double) this.startTimeNormalise) / (double) this.clipPlaybackSpeed));
  }

  private void CompleteSequencedAnimation()
  {
    if (this.loopSource != null)
    {
      this.loopSource.Stop();
      this.loopSource.Release();
      this.loopSource = (SoundEffectInstance) null;
    }
    if (this.endSound != null)
      SoundEffectManager.Play(this.endSound, ((Component) this.Animator).gameObject, 0.0f, 0.0f);
    this.CompleteSequence();
    // CompleteSequence may have ended the step already; EndSequence runs only if it has not.
    if (this.Ended)
      return;
    this.EndSequence();
  }

  private void EndSequencedAnimation() => this.EndSequence();

  /// <summary>
  /// Stops and releases a loop sound that is still playing when the object is destroyed before
  /// completion.
  /// </summary>
  private void OnDestroy()
  {
    if (this.loopSource == null)
      return;
    this.loopSource.Stop();
    this.loopSource.Release();
    this.loopSource = (SoundEffectInstance) null;
  }

  private void OnDrawGizmos()
  {
    if (Application.isPlaying)
      return;
    string str;
    if (this.Animator != null && this.clip != null)
    {
      // Shows the play time at the current speed; for example, a 3 s clip at speed 1.5 gives 2 s.
      this.sequenceLength = this.clip.length / this.clipPlaybackSpeed;
      str = ((Object) ((Component) this.Animator).gameObject).name + " SequencedAnimation - " + ((Object) this.clip).name;
    }
    else if (this.searchChildrenForAnimator != null && this.clip != null)
    {
      this.sequenceLength = this.clip.length / this.clipPlaybackSpeed;
      str = ((Object) this.searchChildrenForAnimator.gameObject).name + " SequencedAnimation - " + ((Object) this.clip).name;
    }
    else if (this.Animator != null && !string.IsNullOrEmpty(this.stateName))
      str = ((Object) ((Component) this.Animator).gameObject).name + " SequencedAnimation - " + this.stateName;
    else
      str = "SequencedAnimation - Null Animatior or Clip";
    if (((Object) ((Component) this).gameObject).name != str)
      ((Object) ((Component) this).gameObject).name = str;
    if (!this.sample)
      return;
    // sample works as an inspector button. It is cleared at once, then the clip is played and
    // stepped twice by 0.1 s so its pose shows in edit mode.
    this.sample = false;
    if (this.clip == null || this.Animator == null)
      return;
    this.Animator.Rebind();
    this.Animator.Play(((Object) this.clip).name, 0);
    this.Animator.Update(0.1f);
    this.Animator.Update(0.1f);
  }
}
