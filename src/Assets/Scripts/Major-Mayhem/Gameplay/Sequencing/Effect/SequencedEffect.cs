/*
 * A level sequence step that, when its sequence starts, spawns the effect prefab at
 * spawnTransform, or at this object when none is set, and ends the step at once without waiting
 * for the effect.
 */
using UnityEngine;

public class SequencedEffect : LevelSequence
{
  public GameObject effect;
  [Header("Optional")]
  public Transform spawnTransform;

  private SequencedEffect() => this.onSequenceStart += new System.Action<LevelSequence>(this.Spawn);

  public void Spawn(LevelSequence sequence)
  {
    Transform transform = ((Component) this).transform;
    if (this.spawnTransform != null)
      transform = this.spawnTransform;
    EffectManager.SpawnEffect(this.effect, transform.position, transform.rotation, (Transform) null);
    this.EndSequence();
  }

  /// <summary>
  /// In edit mode, renames the object after its effect so steps read clearly in the hierarchy.
  /// </summary>
  private void OnDrawGizmos()
  {
    if (Application.isPlaying)
      return;
    string str;
    if (this.effect != null)
      str = "SequencedEffect - " + ((Object) this.effect).name;
    else
      str = "SequencedEffect - Null effect";
    if (((Object) ((Component) this).gameObject).name == str)
      return;
    ((Object) ((Component) this).gameObject).name = str;
  }
}
