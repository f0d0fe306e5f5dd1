using UnityEngine;
public class CaseAnimationEvents : MonoBehaviour
{
  public UnityEngine.ParticleSystem open;
  public UnityEngine.ParticleSystem death;
  public UnityEngine.ParticleSystem death2;
  public SoundEffectDefinition unlock_crate_explode;
  public UnityEngine.ParticleSystem.Burst[] bursts = new UnityEngine.ParticleSystem.Burst[1];

  public void Death()
  {
    if ((Object) death != (Object) null)
    {
      death.emission.GetBursts(bursts);
      death.Emit(Random.Range((int) bursts[0].minCount, (int) bursts[0].maxCount));
    }
    if ((Object) death2 != (Object) null)
    {
      death2.emission.GetBursts(bursts);
      death2.Emit(Random.Range((int) bursts[0].minCount, (int) bursts[0].maxCount));
    }
    SoundEffectManager.Play(unlock_crate_explode, gameObject);
  }

  public void Open()
  {
    if (!((Object) open != (Object) null))
      return;
    open.emission.GetBursts(bursts);
    open.Emit(Random.Range((int) bursts[0].minCount, (int) bursts[0].maxCount));
  }
}
