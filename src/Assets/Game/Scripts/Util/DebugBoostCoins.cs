using UnityEngine;
public class DebugBoostCoins : MonoBehaviour
{
  private void Awake()
  {
    if (DebugMajorMayhem.IsDebugBuild)
      return;
    Object.Destroy((Object) gameObject);
  }

  public void BoostCoins()
  {
    VirtualCurrencyManager.SourceCurrency(StatID.CurrencyCoins, 990, VirtualCurrencyManager.VirutalCurrencySourceType.Debug);
  }

  public void BoostRevives()
  {
    VirtualCurrencyManager.SourceCurrency(StatID.CurrencyEnergy, 10, VirtualCurrencyManager.VirutalCurrencySourceType.Debug);
  }

  public void BoostEagles()
  {
    VirtualCurrencyManager.SourceCurrency(StatID.CurrencyGems, 90, VirtualCurrencyManager.VirutalCurrencySourceType.Debug);
  }
}
