using UnityEngine;
public class DebugEnableSoakMode : MonoBehaviour
{
  private void Awake()
  {
    if (DebugMajorMayhem.IsDebugBuild)
      return;
    Object.Destroy((Object) gameObject);
  }

  public void StartGameplaySoak() => DebugSoakTest.StartGameplaySoak(false);

  public void StartLoadingSoak() => DebugSoakTest.StartLoadingSoak();

  public void StopSoak() => DebugSoakTest.StopSoak();

  public void DoubleTime() => TimeController.DebugTimeControl = (double) TimeController.DebugTimeControl > 1.10000002384186 ? 1f : 2f;
}
