/*
 * A level sequence step that, once started, waits for its linked enemy step to end and then ends
 * its own parent sequence.
 */
using UnityEngine;

public class SequencedBonusTarget : LevelSequence
{
  public SequencedEnemy enemy;

  private SequencedBonusTarget()
  {
    this.onSequenceStart += new System.Action<LevelSequence>(this.Spawn);
    this.EndSequence();
  }

  public void Spawn(LevelSequence sequence)
  {
    this.enemy.onSequenceEnd += new System.Action<LevelSequence>(this.OnEnemyKilled);
  }

  /// <summary>
  /// Ends the parent sequence, not only this step.
  /// </summary>
  private void OnEnemyKilled(LevelSequence sequence) => this.ParentSequence.EndSequence();

  private void OnDrawGizmos()
  {
    if (Application.isPlaying)
      return;
    string str;
    if (this.enemy != null)
      str = "SequencedForceProgressionKill - " + ((Object) this.enemy).name;
    else
      str = "SequencedForceProgressionKill - Null enemy";
    if (((Object) ((Component) this).gameObject).name == str)
      return;
    ((Object) ((Component) this).gameObject).name = str;
  }
}
