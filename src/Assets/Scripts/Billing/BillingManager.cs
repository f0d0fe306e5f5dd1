/*
 * Keeps a registry of purchasable items and sends each purchase request down one of three routes
 * by currency type. Custom items are fulfilled at once. Native items go through the store path, or
 * through a timed fake transaction in the editor or a debug soak test. Every other currency type
 * is handed to VirtualCurrencyManager. The static fields currentPurchase, popup and
 * onSuccessfulPurchaseCallback are shared by all routes, and currentPurchase allows only one
 * native purchase at a time. Awake must run before any purchase starts, because the native paths
 * start their coroutines on the instance it sets.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Serialization;
using System.Collections.Generic;

public class BillingManager : MonoBehaviour
{
	/// <summary>
	/// Only ApproveAll is acted on in ProcessFakeTransation; the other values reach FinishPurchase
	/// without fulfilling the item.
	/// </summary>
	public enum TestTransactionBehaviour
	{
		ApproveAll,
		FailAll,
		RefundAll
	}
	/// <summary>
	/// Last reachability seen by InitialiseByReachability, compared every frame to detect a change.
	/// </summary>
	static NetworkReachability reachability = NetworkReachability.NotReachable;

	//Billing specific stuff.
	static bool initialising = false;
	/// <summary>
	/// Parallel to inAppPurchaseIds: index i of one list matches index i of the other, and
	/// AddInAppPurchase appends to both to keep it so. With a duplicate id, IndexOf finds the first
	/// entry.
	/// </summary>
	static List<InAppPurchase> inAppPurchases = new List<InAppPurchase>();
	static List<string> inAppPurchaseIds = new List<string>();

	/// <summary>
	/// Processing popup for the native purchase in progress; FailedPurchase and FinishPurchase
	/// dismiss it and set it back to null.
	/// </summary>
	static GenericPopup popup = null;
	/// <summary>
	/// Raised only from the fake transaction path, after an ApproveAll fulfilment.
	/// </summary>
	public static System.Action<InAppPurchase> onPostPurchase;

	public static System.Action<string, string, string> onPurchaseFailed;

	public static System.Action<string, string, string> onPurchaseCancelled;

	// IAP
	static BillingManager 	instance;
	public static System.Action	 		onInitialised;

	//Unity Specific Stuff.
	static StatCounter totalValueVerified = null;


	public TestTransactionBehaviour testTransactionBehaviour = TestTransactionBehaviour.ApproveAll;

	//Connection.
	void Start()
	{
		StartCoroutine(AutoInitialise());
	}

	/// <summary>
	/// Makes up to 6 passes, each ending with a 10 second realtime wait, so about 60 seconds in all
	/// before handing off to the reachability watcher. When busy or offline the pass yields one
	/// frame and then carries on.
	/// </summary>
	IEnumerator AutoInitialise()
	{
		int attempts = 6;
		while( !IsInitialized() && attempts > 0 )
		{
			attempts--;
			//We don't want to stack purchase coroutines.
			if( initialising || Application.internetReachability == NetworkReachability.NotReachable )
			{
				yield return null;
			}
			
			if ( !IsInitialized() )
			{
				InitializePurchasing();
			}
			yield return new WaitForSecondsRealtime(10);
		}
		if ( !IsInitialized() )
		{
			//We have 6 attempts longer than 60 seconds. Initialise on network change instead.
			StartCoroutine( InitialiseByReachability() );
		}
	}

	/// <summary>
	/// Polls every frame and tries to initialise only when reachability changes to a reachable
	/// state, after a further 10 second wait.
	/// </summary>
	IEnumerator InitialiseByReachability()
	{
		while( !IsInitialized() )
		{
			if ( !IsInitialized() )
			{
				//Detect change in reachability.
				if ( reachability != Application.internetReachability && Application.internetReachability != NetworkReachability.NotReachable )
				{
					yield return new WaitForSecondsRealtime(10);
					if ( initialising )
					{
						yield return null;
					}

					if ( !IsInitialized() )
					{
						InitializePurchasing();
					}
				}
			}

			// Recorded every frame, so a change is acted on once rather than on every frame while
			// online.
			reachability = Application.internetReachability;
			yield return null;
		}
	}

	static bool IsSupported()
	{
		return true;
	}

	/// <summary>
	/// Returns early when unsupported, already initialised, or with no internet connection.
	/// </summary>
	public static void InitializePurchasing() 
	{
		if (!IsSupported())
		{
			return;
		}

		// If we have already connected to Purchasing ...
		if (IsInitialized())
		{
			// ... we are done here.
			return;
		}

		if ( Application.internetReachability == NetworkReachability.NotReachable )
		{
			return;
		}
	}



	public static bool IsInitialized()
	{
		return false;
	}


	/// <summary>
	/// When not initialised, it reports the failure to onPurchaseFailed with an empty second
	/// argument, shows the failure popup, then retries initialisation. A thrown exception is
	/// reported the same way, with its message.
	/// </summary>
	private static void BuyProductID(string productId, string metaData)
	{
		try
		{
			if (!IsInitialized())
			{
				Debug.Log("BuyProductID FAIL. Not initialized.");
				if ( onPurchaseFailed != null )
					onPurchaseFailed(productId, "", "BuyProductID Failed: Store controller not initialised");
				FailedPurchase();
				//Attempt to reinit the system.
				InitializePurchasing();
				
			}
		}
		catch (System.Exception e)
		{
			Debug.Log("BuyProductID: FAIL. Exception during purchase. " + e);
			if ( onPurchaseFailed != null )
				onPurchaseFailed(productId, "", "BuyProductID Failed: " + e.Message);
			FailedPurchase();
		}
	}

	public void RestorePurchases()
	{
	}

	public static StatCounter GetTotalValueVerifiedCounter()
	{
		return totalValueVerified;
	}

	public static List<InAppPurchase> GetInAppPurchases()
	{
		return inAppPurchases;
	}
	public static bool IsReady
	{
		get{ return IsInitialized(); }
	}
	public static bool CanStartPurchase
	{
		// Requires that no purchase is in progress, since currentPurchase is set until
		// FailedPurchase or FinishPurchase clears it.
		get{ return currentPurchase == null && IsInitialized(); }
	}
	/// <summary>
	/// Returns null for an id that was never added.
	/// </summary>
	public static InAppPurchase GetInAppPurchase(string id)
	{
		if ( inAppPurchaseIds.Contains(id) )
		{
			return inAppPurchases[inAppPurchaseIds.IndexOf(id)];
		}
		return null;
	}

	public static int GetVerifiedUserValue()
	{
		return StatCounter.GetStatCounter(StatID.TotalUserValueVerified).IntValue;
	}

	void Awake()
	{
		instance = this;
		totalValueVerified = StatCounter.GetStatCounter(StatID.TotalUserValueVerified);
		
		// Total verified value is merged with MergeMethod.AddChange when save stats are combined.
		SaveStatsManager.RegisterSaveStat(StatIdHelper.Name(StatID.TotalUserValueVerified), MergeMethod.AddChange);
		
		//For setup
		VirtualCurrencyManager.RegisterVirtualCurrency(StatID.CurrencyCoins);
		VirtualCurrencyManager.RegisterVirtualCurrency(StatID.CurrencyEnergy);
		VirtualCurrencyManager.RegisterVirtualCurrency(StatID.CurrencyGems);
	}

	public static void AddInAppPurchase(InAppPurchase newIAP)
	{
		inAppPurchases.Add(newIAP);
		inAppPurchaseIds.Add(newIAP.id);
	}

	
	/// <summary>
	/// Clears currentPurchase so a new purchase can start. The message key is chosen in order: no
	/// internet wins over not initialised, and anything else is the generic error.
	/// </summary>
	static void FailedPurchase()
	{
		currentPurchase = null;
		if ( popup != null )
		{
			popup.Dismiss();
			popup = null;
		}
		string message = "ID_PURCHASE_ERROR_GENERIC";
		if ( Application.internetReachability == NetworkReachability.NotReachable )
		{
			message = "ID_PURCHASE_ERROR_NO_INTERNET_CONNECTION";
		}
		else if ( !IsInitialized() )
		{
			message = "ID_PURCHASE_ERROR_NOT_INITIALISED_GOOGLE";
		}
		GenericPopup.GetInstance(UIMenuManager.StackOptions.Push).ShowLocalisedWithNoOptions(message, true, "");
	}

	static void FinishPurchase()
	{
		currentPurchase = null;
		if ( popup != null )
		{
			popup.Dismiss();
			popup = null;
		}
	}

	/// <summary>
	/// Invokes the pending callback once and clears it, so a later purchase without a callback
	/// cannot trigger it; the save runs afterwards.
	/// </summary>
	public static void ForfillPurchase(InAppPurchase purchase, string transactionId)
	{
		purchase.OnPurhased();
		if ( onSuccessfulPurchaseCallback != null )
		{
			onSuccessfulPurchaseCallback(true, "");
			onSuccessfulPurchaseCallback = null;
		}

		LoadSaveManager.Save();
	}

	static System.Action<bool, string> onSuccessfulPurchaseCallback = null;
	static InAppPurchase currentPurchase = null;
	/// <summary>
	/// The callback is stored first, replacing any pending one. depth is 0 on a caller's request
	/// and 1 on the retry after WaitWhileInitialising, so the initialise-and-wait step runs at most
	/// once per request.
	/// </summary>
	public static void InitiateInAppPurchase(InAppPurchase puchaseItem, System.Action<bool, string> callback = null, string metaData = "", int depth = 0)
	{
		onSuccessfulPurchaseCallback = callback;

		// Fulfilled immediately without a popup, and currentPurchase is not touched.
		if( puchaseItem.currencyType == CurrencyType.Custom)
		{
			ForfillPurchase( puchaseItem, "ad_view" );
			return;
		}
		
		//If item is native, attempt to purchase this way, otherwise to go the virtual currency route.
		if( puchaseItem.currencyType == CurrencyType.Native)
		{
			//Fake transactions are cool.
			if( Application.isEditor || (DebugMajorMayhem.IsDebugBuild && DebugSoakTest.IsEnabled) )
			{
				if ( currentPurchase != null )
				{
					Debug.LogError("Purchase already underway!");
					return;
				}
				currentPurchase = puchaseItem;

				popup = GenericPopup.GetInstance(UIMenuManager.StackOptions.Push);
				popup.ShowPopupAndTranslate("ID_PROCESSING_PURCHASE");
				// StopAllCoroutines also ends the initialisation coroutines started from Start on
				// this instance.
				instance.StopAllCoroutines();
				instance.StartCoroutine( instance.ProcessFakeTransation(1f) );
			}
			else
			{
				//If we have no internet, and have failed multiple times (Now. have attempted once) just don't init again until connection is available.
				if ( !IsInitialized() && depth == 0 )
				{
					//We initialise before each purchase.
					InitializePurchasing();					
				}
				
				// If initialisation is still running, waits for up to 5 seconds, then repeats the
				// request with depth + 1.
				if ( depth == 0 && initialising && Application.internetReachability != NetworkReachability.NotReachable )
				{
					instance.StartCoroutine( instance.WaitWhileInitialising( delegate{InitiateInAppPurchase(puchaseItem, callback, metaData, depth + 1);}  ) );
					return;
				}

				if ( currentPurchase != null )
				{
					Debug.LogError("Purchase already underway!");
					return;
				}
				currentPurchase = puchaseItem;
				popup = GenericPopup.GetInstance(UIMenuManager.StackOptions.Push);
				popup.ShowPopupAndTranslate("ID_PROCESSING_PURCHASE");
				BuyProductID(currentPurchase.id, metaData);
			}
		}
		else
		{
			// Fulfilment happens only when the virtual currency purchase reports success.
			VirtualCurrencyManager.TryPurchaseWithVirtualCurrency(puchaseItem, 
			                                                      delegate(bool success, string error)
			                                                      {
			                                                      	if ( success )
			                                                      		ForfillPurchase(puchaseItem, "virtual_currency");
			                                                      }
			                                                      );
		}
	}

	/// <summary>
	/// Polls until initialising clears or 5 unscaled seconds pass, then dismisses the waiting popup
	/// and runs the action either way.
	/// </summary>
	IEnumerator WaitWhileInitialising( System.Action action )
	{
		GenericPopup waitingPopup = GenericPopup.GetInstance( UIMenuManager.StackOptions.Push );
		waitingPopup.ShowLocalisedWithNoOptions("ID_PURCHASING_IS_INITIALISING", false, "");
		float timeOut = 5;

		while ( initialising && timeOut > 0)
		{
			timeOut -= Time.unscaledDeltaTime;
			yield return null;
		}

		//Might be lost during timeout (iPlayer returning from sleep etc.)
		if ( waitingPopup != null )
		{
			waitingPopup.Dismiss();
		}
		
		action();
	}

	/// <summary>
	/// Counts the delay down with TimeController.deltaRealtime; with 1f it finishes after about one
	/// realtime second.
	/// </summary>
	IEnumerator ProcessFakeTransation(float delay)
	{
		while( delay > 0 )
		{
			delay -= TimeController.deltaRealtime;
			yield return null;
		}
		// Captured before FinishPurchase nulls currentPurchase, so onPostPurchase still receives
		// the item.
		InAppPurchase purchase = currentPurchase;
		switch( testTransactionBehaviour )
		{
			case TestTransactionBehaviour.ApproveAll:
			{
				ForfillPurchase( purchase, "fake_test_transaction" );
				break;
			}
		}
		FinishPurchase();
		if ( testTransactionBehaviour == TestTransactionBehaviour.ApproveAll && onPostPurchase != null )
			onPostPurchase( purchase );
	}

	public static void InitiateInAppPurchase(string puchaseItemId, System.Action<bool, string> callback = null, string metaData = "")
	{
		// An unknown id gives IndexOf -1, and the list indexer then throws
		// ArgumentOutOfRangeException.
		InitiateInAppPurchase(inAppPurchases[inAppPurchaseIds.IndexOf(puchaseItemId)], callback, metaData, 0);
	}
}
