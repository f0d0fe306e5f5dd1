using UnityEngine;
public class DebugDisableInSoakTest : MonoBehaviour
{
  private void OnEnable()
  {
    if (!DebugSoakTest.IsEnabled)
      return;
    gameObject.SetActive(false);
  }
}
