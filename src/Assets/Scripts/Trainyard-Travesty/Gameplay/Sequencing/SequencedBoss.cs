/*
 * Runs a boss fight as a level sequence step. On start, a coroutine makes every listed Health
 * vulnerable and hooks its death to a damage reaction. It then keeps picking a random attack whose
 * health rule still holds, triggers that attack's animation and waits its length plus a random
 * pause. When no attack can play, the boss is deactivated and the step ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SequencedBoss : LevelSequence
{
  public MinMaxValue waitBetweenStates = new MinMaxValue(0.0f, 0.0f);
  public SequencedBoss.AnimationHealthPair[] attackState;
  public Animator animator;
  public AnimationClip damaged;
  public DamageEffect damageEffect;
  public BossBear boss;
  private float stateTimer;

  private SequencedBoss() => this.onSequenceStart += new System.Action<LevelSequence>(this.StartSequence);

  public void StartSequence(LevelSequence sequence) => this.StartCoroutine(this.BossSequence());

  /// <summary>
  /// True while at least one attack entry can still play.
  /// </summary>
  private bool IsAlive
  {
    get
    {
      for (int index = 0; index < this.attackState.Length; ++index)
      {
        if (this.attackState[index].CanPlay)
          return true;
      }
      return false;
    }
  }

  private void Damaged()
  {
    // Resetting the timer cuts short the current wait; with no damaged clip, the loop picks the
    // next attack on the next frame.
    this.stateTimer = 0.0f;
    if (this.damaged != null)
    {
      this.animator.SetTrigger(((Object) this.damaged).name);
      this.stateTimer += this.damaged.length;
    }
    if (this.damageEffect == null)
      return;
    this.damageEffect.PlayEffect();
  }

  private IEnumerator BossSequence()
  {
    for (int index = 0; index < this.attackState.Length; ++index)
    {
      for (int i = 0; i < this.attackState[index].healths.Length; ++i)
      {
        this.attackState[index].healths[i].onDeath += new System.Action(this.Damaged);
        this.attackState[index].healths[i].Invincible = false;
      }
    }
    bool isAlive = true;
    List<int> indices = new List<int>();
    while (isAlive)
    {
      this.boss.BossActivated = true;
      // Counts the wait down one frame at a time while the boss stays active.
      while ((double) this.stateTimer > 0.0)
      {
        this.stateTimer -= Time.deltaTime;
        yield return (object) null;
      }
      if (this.IsAlive)
      {
        indices.Clear();
        for (int index = 0; index < this.attackState.Length; ++index)
        {
          if (this.attackState[index].CanPlay)
            indices.Add(index);
        }
        // A uniform pick among playable entries; for example, if entries 0 and 2 qualify, indices
        // is [0, 2] and each has a 1 in 2 chance.
        int num = Random.Range(0, indices.Count);
        if (this.attackState[indices[num]].animation != null)
        {
          this.animator.SetTrigger(((Object) this.attackState[indices[num]].animation).name);
          this.stateTimer += this.attackState[indices[num]].animation.length + this.waitBetweenStates.RandomRange();
        }
        else
          this.stateTimer = 10f;
      }
      isAlive = this.IsAlive;
    }
    this.boss.BossActivated = false;
    this.EndSequence();
  }

  private void OnDrawGizmos()
  {
    if (Application.isPlaying)
      return;
    string name = "SequencedBossState";
    // Names the object after the first attack's first health, when there is one.
    if (this.attackState.Length != 0 && this.attackState[0].healths.Length != 0 && this.attackState[0].healths[0] != null)
      name = name + "_" + ((Object) this.attackState[0].healths[0]).name;
    if (((Object) ((Component) this).gameObject).name == name)
      return;
    ((Object) ((Component) this).gameObject).name = name;
  }

  [System.Serializable]
  public class AnimationHealthPair
  {
    public AnimationClip animation;
    public Health[] healths;
    public SequencedBoss.AnimationHealthPairType requiredType;

    /// <summary>
    /// AllAlive needs every health alive and OneAlive needs at least one. With three healths and
    /// two alive, AllAlive fails and OneAlive passes; with no healths, AllAlive passes (0 == 0) and
    /// OneAlive fails.
    /// </summary>
    public bool CanPlay
    {
      get
      {
        int num = 0;
        for (int index = 0; index < this.healths.Length; ++index)
        {
          if (this.healths[index].IsAlive)
            ++num;
        }
        if (this.requiredType == SequencedBoss.AnimationHealthPairType.AllAlive)
          return num == this.healths.Length;
        return num > 0;
      }
    }
  }

  public enum AnimationHealthPairType
  {
    AllAlive,
    OneAlive,
  }
}
