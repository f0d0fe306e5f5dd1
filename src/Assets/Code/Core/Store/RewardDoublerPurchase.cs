/*
 * Ties the InAppPurchase on the same GameObject to the reward doubler: a purchase unlocks it
 * permanently and a refund locks it again. It also registers as a descriptor with an empty
 * description at order 0.
 */
using UnityEngine;

public class RewardDoublerPurchase : MonoBehaviour, IInAppPurchaseDescripter
{
    private InAppPurchase inAppPurchase;

    public InAppPurchase InAppPurchase
    {
        get
        {
            return inAppPurchase;
        }
    }

    public string GetDescription()
    {
        return "";
    }

    public string GetDescriptionConnector()
    {
        return " ";
    }
     
    public int GetDescriptionOrder()
    {
        return 0;
    }

    void Awake()
    {
        // GetComponent returns null without an InAppPurchase here, so the next line would then
        // throw.
        inAppPurchase = GetComponent<InAppPurchase>();
        inAppPurchase.AddDescripter(this);

        inAppPurchase.onPurchased += OnPurchase;
        inAppPurchase.onRefunded += OnRefunded;
    }

    private void OnPurchase()
    {
        RewardDoublerManager.Unlock();
    }

    private void OnRefunded()
    {
        RewardDoublerManager.Lock();
    }

    public void InitiatePurcahse()
    {
        BillingManager.InitiateInAppPurchase(inAppPurchase, null, "", 0);
    }
}
