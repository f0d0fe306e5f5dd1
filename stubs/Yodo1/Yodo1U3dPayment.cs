// Stand-in for the Yodo1 SDK: payment. There is no store: product queries fail and purchases are reported unpaid.
using System;
using System.Collections.Generic;
using UnityEngine;

public class Yodo1U3dProductData
{
    public enum Yodo1U3dProductType { NONCONSUMABLE, CONSUMABLE, AUTO_SUBSCRIPTION }
    public string ProductId, ProductName, PriceDisplay;
    public Yodo1U3dProductType ProductType;
    public double Price;
}

public static class Yodo1U3dPayment
{
    // Test-only: when a test sets this, Purchase reports PaySuccess. No game code or host sets it.
    public static bool TestApprovePurchases;

    static Action<bool, List<Yodo1U3dProductData>> productsDelegate, lossOrderDelegate;
    static Action<Yodo1U3dConstants.PayEvent, string, string, string, string, string> purchaseDelegate;
    static Action<bool, string> sendGoodsOverDelegate, sendGoodsFailDelegate;

    public static void SetRequestProductsInfoDelegate(Action<bool, List<Yodo1U3dProductData>> callback) => productsDelegate = callback;
    public static void SetLossOrderIdPurchasesDelegate(Action<bool, List<Yodo1U3dProductData>> callback) => lossOrderDelegate = callback;
    public static void SetPurchaseDelegate(Action<Yodo1U3dConstants.PayEvent, string, string, string, string, string> callback) => purchaseDelegate = callback;
    public static void SetSendGoodsOverDelegate(Action<bool, string> callback) => sendGoodsOverDelegate = callback;
    public static void SetSendGoodsFailDelegate(Action<bool, string> callback) => sendGoodsFailDelegate = callback;

    public static void RequestProductsInfo() => Yodo1U3dSDK.Later(() => productsDelegate?.Invoke(false, new List<Yodo1U3dProductData>()));
    public static void ProductInfoWithProductId(string productId) => RequestProductsInfo();
    public static void QueryLossOrder() => Yodo1U3dSDK.Later(() => lossOrderDelegate?.Invoke(false, new List<Yodo1U3dProductData>()));
    public static void RestorePurchases() => Debug.Log("[Yodo1] RestorePurchases: no store, nothing to restore");

    public static void Purchase(string productId)
    {
        Debug.Log("[Yodo1] Purchase " + productId);
        bool approve = TestApprovePurchases;
        Yodo1U3dSDK.Later(() =>
        {
            if (approve) purchaseDelegate?.Invoke(Yodo1U3dConstants.PayEvent.PaySuccess, "test-" + Guid.NewGuid().ToString("N"), "", productId, "", "");
            else purchaseDelegate?.Invoke(Yodo1U3dConstants.PayEvent.PayFail, "", "", productId, "no store", "");
        });
    }

    public static void SendGoodsOver(string[] orderIds) => Yodo1U3dSDK.Later(() => sendGoodsOverDelegate?.Invoke(true, ""));
    public static void SendGoodsFail(string[] orderIds) => Yodo1U3dSDK.Later(() => sendGoodsFailDelegate?.Invoke(true, ""));
}
