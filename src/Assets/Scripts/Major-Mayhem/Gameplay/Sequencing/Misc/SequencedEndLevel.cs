/*
 * A level sequence step that moves the game mode to the end-of-level podium state, completes the
 * level and ends itself. In edit mode it names the object and draws three magenta spheres above it
 * as a marker.
 */
using UnityEngine;

public class SequencedEndLevel : LevelSequence
{
  private SequencedEndLevel() => this.onSequenceStart += new System.Action<LevelSequence>(this.EndLevel);

  public void EndLevel(LevelSequence sequence)
  {
    GameModeController.TransitionEndOfLevelPodiumState();
    GameModeController.CompleteLevel();
    this.EndSequence();
  }

  private void OnDrawGizmos()
  {
    if (Application.isPlaying)
      return;
    string str = "SequencedEndLevel";
    if (((Object) ((Component) this).gameObject).name != str)
      ((Object) ((Component) this).gameObject).name = str;
    Gizmos.color = Color.magenta;
    Gizmos.DrawSphere(((Component) this).transform.position + Vector3.up * 4f, 0.5f);
    Gizmos.DrawSphere(((Component) this).transform.position + Vector3.up * 5f, 0.5f);
    Gizmos.DrawSphere(((Component) this).transform.position + Vector3.up * 6f, 0.5f);
  }
}
