// Stand-in for the Yodo1 SDK: ads (rewarded video and interstitial play for a few real seconds, then report).
using System;
using UnityEngine;

public class Yodo1U3dAdsConstants
{
    public enum AdEvent { AdEventClose = 0, AdEventFinish = 1, AdEventShowFail = 2 }
}

public static class Yodo1U3dAdsSDK
{
    internal static Action<Yodo1U3dAdsConstants.AdEvent, string> rewardVideo, interstitial;
    public static void setRewardVideoDelegate(Action<Yodo1U3dAdsConstants.AdEvent, string> callback) => rewardVideo = callback;
    public static void setInterstitialAdDelegate(Action<Yodo1U3dAdsConstants.AdEvent, string> callback) => interstitial = callback;
}

public static class Yodo1U3dAds
{
    // Host-tunable play times (realtime seconds).
    public static float VideoSeconds = 5f, InterstitialSeconds = 3f;
    public static bool Initialized { get; private set; }
    public static bool LogEnable, TagForUnderAgeOfConsent, DoNotSell, UserConsent;
    static Yodo1U3dSDK playingOn;

    public static bool Playing => playingOn != null;

    public static void SetLogEnable(bool value) => LogEnable = value;
    public static void SetTagForUnderAgeOfConsent(bool value) => TagForUnderAgeOfConsent = value;
    public static void SetDoNotSell(bool value) => DoNotSell = value;
    public static void SetUserConsent(bool value) => UserConsent = value;

    public static void InitializeSdk()
    {
        Initialized = true;
        _ = Yodo1U3dSDK.Instance;
    }

    public static void ShowSplash() { }
    public static bool VideoIsReady() => Initialized && !Playing;
    public static bool InterstitialIsReady() => Initialized && !Playing;
    public static void ShowVideo() => Show(true);
    public static void ShowInterstitial() => Show(false);

    static void Show(bool video)
    {
        Action<Yodo1U3dAdsConstants.AdEvent, string> Listener() => video ? Yodo1U3dAdsSDK.rewardVideo : Yodo1U3dAdsSDK.interstitial;
        if (!Initialized || Playing)
        {
            Yodo1U3dSDK.Later(() => Listener()?.Invoke(Yodo1U3dAdsConstants.AdEvent.AdEventShowFail, "no ad ready"));
            return;
        }
        Debug.Log("[Yodo1] showing " + (video ? "rewarded video" : "interstitial"));
        playingOn = Yodo1U3dSDK.Instance;
        Yodo1U3dSDK.Later(() =>
        {
            playingOn = null;
            if (video) Listener()?.Invoke(Yodo1U3dAdsConstants.AdEvent.AdEventFinish, "");
            Listener()?.Invoke(Yodo1U3dAdsConstants.AdEvent.AdEventClose, "");
        }, video ? VideoSeconds : InterstitialSeconds);
    }
}
