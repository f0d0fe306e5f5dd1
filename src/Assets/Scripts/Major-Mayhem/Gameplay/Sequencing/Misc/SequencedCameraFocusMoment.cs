/*
 * A level sequence step that starts a camera focus moment from its parameters. It ends in one of
 * three ways: when its parent sequence ends, at once, or after parameters.duration seconds.
 */
using UnityEngine;

public class SequencedCameraFocusMoment : LevelSequence
{
  public CameraFocusMomentParameters parameters;
  public bool endImmediately;
  public bool finishOnParentSequenceEnd;

  private SequencedCameraFocusMoment() => this.onSequenceStart += new System.Action<LevelSequence>(this.StartFocusMoment);

  public void StartFocusMoment(LevelSequence sequence)
  {
    // Cancels a pending FinishMoment from an earlier start, so a restart is not ended early.
    this.CancelInvoke();
    CameraFocusMoment.StartFocusMomentStatic(this.parameters);
    if (this.finishOnParentSequenceEnd)
    {
      // The step ends now, but the focus moment itself ends only when the parent sequence ends;
      // each start adds the handler again.
      this.EndSequence();
      this.ParentSequence.onSequenceEnd += new System.Action<LevelSequence>(this.EndMoment);
    }
    else if (this.endImmediately)
      this.EndSequence();
    else
      this.Invoke("FinishMoment", this.parameters.duration);
  }

  private void EndMoment(LevelSequence sequence)
  {
    CameraFocusMoment.EndFocusMomentNow();
    this.FinishMoment();
  }

  private void FinishMoment() => this.EndSequence();

  private void OnDrawGizmos()
  {
    if (Application.isPlaying)
      return;
    string str = "SequencedCameraFocusMoment";
    if (((Object) ((Component) this).gameObject).name == str)
      return;
    ((Object) ((Component) this).gameObject).name = str;
  }
}
