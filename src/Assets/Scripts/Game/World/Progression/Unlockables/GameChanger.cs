/// <summary>
/// Caches whether the game changer is unlocked; the static constructor registers a handler so the
/// flag follows UnlockablesManager. Unlock also grants 10000 coins, sourced as a purchase.
/// </summary>
public class GameChanger
{
	public static string UNLOCK_GAME_CHANGER = "UNLOCK_GAME_CHANGER";
	static bool gameChangerUnlocked = false;

	static GameChanger()
	{
		UnlockablesManager.RegisterUnlockableEvent( UNLOCK_GAME_CHANGER, OnUnlockChanged );
	}
	
	static void OnUnlockChanged()
	{
		gameChangerUnlocked = UnlockablesManager.IsUnlocked( UNLOCK_GAME_CHANGER );
	}
	
	public static void Unlock()
	{
		UnlockablesManager.Unlock( UNLOCK_GAME_CHANGER );
		
		VirtualCurrencyManager.SourceCurrency( StatID.CurrencyCoins, 10000, VirtualCurrencyManager.VirutalCurrencySourceType.Purchase );
	}
	
	public static void Lock()
	{
		UnlockablesManager.Lock( UNLOCK_GAME_CHANGER, false );
	}
	
	public static bool IsUnlocked()
	{
		return gameChangerUnlocked;
	}
}
