using UnityEngine;
public class Blinker : MonoBehaviour
{
  public ProxyCurve blink;
  public bool loop;
  public bool startSelf;
  public bool realTime;
  public RendererExtra rendererExtra;
  private RendererExtra blinkable;
  private float blinkStartTime;
  private bool visible = true;
  private bool wasVisible = true;
  private float cachedLength = -1f;
  private bool ended;

  private void OnEnable()
  {
    if (!startSelf)
      return;
    Debug.LogWarning((object) "Blinker.OnEnable GetComponent RendererExtra", (Object) gameObject);
    if ((Object) rendererExtra == (Object) null)
      rendererExtra = GetComponent<RendererExtra>();
    this.Blink(rendererExtra);
  }

  public float Length()
  {
    if ((double) cachedLength >= 0.0)
      return cachedLength;
    cachedLength = blink.curve.Duration();
    return cachedLength;
  }

  public void Blink(RendererExtra blinkable)
  {
    this.blinkable = blinkable;
    blinkStartTime = GetTime();
    wasVisible = true;
    ended = false;
    Update();
  }

  public void EndBlink()
  {
    if (ended)
      return;
    ended = true;
    if ((Object) blinkable != (Object) null && !wasVisible)
      blinkable.SetVisible(true);
    blinkable = (RendererExtra) null;
    ObjectPoolManager.DestroyPooled(gameObject);
  }

  private void OnDisable() => EndBlink();

  private float GetTime() => !realTime ? Time.time : Time.unscaledTime;

  private void OnEndOfLevelAutoPool() => EndBlink();

  private void Update()
  {
    if ((Object) blinkable == (Object) null || !blinkable.gameObject.activeInHierarchy)
    {
      EndBlink();
    }
    else
    {
      float t = GetTime() - blinkStartTime;
      if (loop)
        t = Mathf.Repeat(t, Length());
      visible = (double) blink.curve.Evaluate(t) > 0.5;
      if (DebugMajorMayhem.CinematicMode)
        visible = true;
      if (!realTime && (double) Time.deltaTime <= 0.0)
        visible = true;
      if (wasVisible != visible)
      {
        wasVisible = visible;
        blinkable.SetVisible(visible);
      }
      if (loop || (double) Length() >= (double) t)
        return;
      EndBlink();
    }
  }

  public static Blinker Blink(Blinker blinker, RendererExtra blinkable)
  {
    if ((Object) blinker == (Object) null)
      return (Blinker) null;
    Blinker blinker1 = ObjectPoolManager.InstantiatePooled<Blinker>(blinker, Vector3.zero, Quaternion.identity);
    blinker1.Blink(blinkable);
    return blinker1;
  }
}
