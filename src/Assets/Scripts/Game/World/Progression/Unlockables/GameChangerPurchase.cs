/*
 * Binds in Awake to the InAppPurchase on the same object: a purchase plays the optional sound and
 * unlocks GameChanger, and a refund locks it again.
 */
using UnityEngine;

public class GameChangerPurchase : MonoBehaviour
{
	public SoundEffectDefinition purchaseSound;

	InAppPurchase inAppPurchase;
	public InAppPurchase InAppPurchase
	{
		get { return inAppPurchase; }
	}
	
	void Awake()
	{
		inAppPurchase = GetComponent<InAppPurchase>();
		inAppPurchase.onPurchased += OnPurchase;
		inAppPurchase.onRefunded += OnRefunded;
	}
	
	void OnPurchase()
	{
		if ( purchaseSound != null )
		{
			SoundEffectManager.Play(purchaseSound, null, 0, 0);
		}
		
		GameChanger.Unlock();
	}
	
	void OnRefunded()
	{
		GameChanger.Lock();
	}
}
