// Stand-in for the Yodo1 SDK: SDK singleton, constants, utils, online params, analytics and Yodo1JSON.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

// The SDK's namespaces only appear in using lines; a type in each makes them exist for the game assembly.
namespace Yodo1Unity { internal static class NamespaceMarker { } }
namespace Yodo1Ads { internal static class NamespaceMarker { } }

public class Yodo1U3dSDK : MonoBehaviour
{
    static Yodo1U3dSDK instance;
    public static string AppKey { get; private set; }

    public static Yodo1U3dSDK Instance
    {
        get
        {
            if (instance == null)
            {
                var go = new GameObject("Yodo1U3dSDK");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<Yodo1U3dSDK>();
            }
            return instance;
        }
    }

    public static void InitWithAppKey(string appKey)
    {
        AppKey = appKey;
        Debug.Log("[Yodo1] InitWithAppKey " + appKey);
        _ = Instance;
    }

    // No agreement server: the terms never change, so isUpdate is false and the game keeps its own URLs.
    public static void QueryUserAgreementAndPrivacyInfo(Action<bool, int, string, string> callback) =>
        Later(() => callback?.Invoke(false, 0, "", ""));

    internal static void Later(Action action, float realtimeSeconds = 0f) => Instance.StartCoroutine(Run(action, realtimeSeconds));

    static IEnumerator Run(Action action, float seconds)
    {
        if (seconds > 0f) yield return new WaitForSecondsRealtime(seconds);
        else yield return null;
        action();
    }
}

public class Yodo1U3dConstants
{
    public enum LoginType { Channel, Device }
    public enum AccountEvent { Success, Fail, Cancel }
    public enum PayEvent { PayCannel = 0, PaySuccess = 1, PayFail = 2, PayVerifyFail = 3, PayCustomCode = 4 }
    public enum ImpubicProtectEvent
    {
        ERROR_PAYMENT_UPPER_LIMIT_PER = 1001,
        ERROR_PAYMENT_UPPER_LIMIT_TOTAL = 1002,
        ERROR_PAYMENT_HOLD_BACK = 1003,
        ERROR_PAYMENT_BAN_GUEST = 1004,
    }
}

public static class Yodo1U3dUtils
{
    // Host-set values; defaults: no channel, no online parameters.
    public static string PublishChannelCode = "";
    public static readonly Dictionary<string, string> OnlineParams = new Dictionary<string, string>();

    public static string getDeviceId() => SystemInfo.deviceUniqueIdentifier;
    public static string GetPublishChannelCode() => PublishChannelCode ?? "";

    public static string StringParams(string key, string defaultValue) =>
        OnlineParams.TryGetValue(key, out var v) && v != null ? v : defaultValue;

    public static bool BoolParams(string key, bool defaultValue)
    {
        if (!OnlineParams.TryGetValue(key, out var v) || v == null) return defaultValue;
        switch (v.Trim().ToLowerInvariant())
        {
            case "true": case "on": case "yes": return true;
            case "false": case "off": case "no": return false;
        }
        return int.TryParse(v, out int i) ? i != 0 : defaultValue;
    }

    public static void exit(MonoBehaviour receiver, Action<string> callback)
    {
        Debug.Log("[Yodo1] exit dialog: confirmed");
        Yodo1U3dSDK.Later(() => callback?.Invoke("{\"code\":1}"));
    }

    public static void ShowAlert(string title, string message, string positiveButton, string negativeButton, string neutralButton,
        MonoBehaviour receiver, Action<string> callback)
    {
        Debug.Log("[Yodo1] Alert: " + title + " / " + message + " [" + positiveButton + "]");
        Yodo1U3dSDK.Later(() => callback?.Invoke("{\"code\":1}"));
    }

    public static void ShowMoreGame() => Debug.Log("[Yodo1] ShowMoreGame");
    public static void openWebPage(string url) => Debug.Log("[Yodo1] openWebPage " + url);
    public static string getTermsLink() => "";
    public static string getPolicyLink() => "";
}

public static class Yodo1U3dAnalytics
{
    public static readonly List<(string sink, string eventId, Dictionary<string, string> values)> Events =
        new List<(string, string, Dictionary<string, string>)>();

    public static void customEvent(string eventId, Dictionary<string, string> values) => Record("Yodo1", eventId, values);
    public static void customEventAppsflyer(string eventId, Dictionary<string, string> values) => Record("AppsFlyer", eventId, values);
    public static void customEventSwrve(string eventId, Dictionary<string, string> values) => Record("Swrve", eventId, values);

    static void Record(string sink, string eventId, Dictionary<string, string> values)
    {
        Events.Add((sink, eventId, values == null ? null : new Dictionary<string, string>(values)));
        Debug.Log("[Yodo1] " + sink + " event " + eventId + (values == null ? "" : " " + JsonConvert.SerializeObject(values)));
    }
}

namespace Yodo1JSON
{
    public static class JSONObject
    {
        public static object Deserialize(string json)
        {
            try { return Convert(JToken.Parse(json)); }
            catch (JsonException) { return null; }
        }

        static object Convert(JToken t) => t switch
        {
            JObject o => o.Properties().ToDictionary(p => p.Name, p => Convert(p.Value)),
            JArray a => a.Select(Convert).ToList(),
            JValue v => v.Value,
            _ => null,
        };
    }
}
