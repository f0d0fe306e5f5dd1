/*
 * A level sequence step that, on start, ends the running camera focus moment at once and then ends
 * itself. In edit mode it renames its object to its class name.
 */
using UnityEngine;

public class SequencedCameraFocusMomentEnd : LevelSequence
{
  private SequencedCameraFocusMomentEnd() => this.onSequenceStart += new System.Action<LevelSequence>(this.EndFocusMoment);

  public void EndFocusMoment(LevelSequence sequence)
  {
    CameraFocusMoment.EndFocusMomentNow();
    this.EndSequence();
  }

  private void OnDrawGizmos()
  {
    if (Application.isPlaying)
      return;
    string str = "SequencedCameraFocusMomentEnd";
    if (((Object) ((Component) this).gameObject).name == str)
      return;
    ((Object) ((Component) this).gameObject).name = str;
  }
}
