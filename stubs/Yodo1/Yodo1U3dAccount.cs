// Stand-in for the Yodo1 SDK: account (guest login by device id) and anti-addiction (Yodo1U3dImpubicProtect).
using System;
using System.Collections;
using UnityEngine;

public class Yodo1U3dUser
{
    public string PlayerId;
    public int Age;
    public bool IsGuest = true;
    public override string ToString() => "Yodo1U3dUser(" + PlayerId + ", age " + Age + (IsGuest ? ", guest)" : ")");
}

public static class Yodo1U3dAccount
{
    static Action<Yodo1U3dConstants.AccountEvent, Yodo1U3dUser> loginDelegate;
    static Action<Yodo1U3dConstants.AccountEvent> logoutDelegate;
    public static Yodo1U3dUser LoggedInUser { get; private set; }
    public static Yodo1U3dUser SubmittedUser { get; private set; }

    public static void SetLoginDelegate(Action<Yodo1U3dConstants.AccountEvent, Yodo1U3dUser> callback) => loginDelegate = callback;
    public static void SetLogoutDelegate(Action<Yodo1U3dConstants.AccountEvent> callback) => logoutDelegate = callback;

    public static void Login(Yodo1U3dConstants.LoginType type, string extra = "")
    {
        Debug.Log("[Yodo1] Login " + type + " " + extra);
        Yodo1U3dSDK.Later(() =>
        {
            LoggedInUser = new Yodo1U3dUser { PlayerId = Yodo1U3dUtils.getDeviceId() };
            loginDelegate?.Invoke(Yodo1U3dConstants.AccountEvent.Success, LoggedInUser);
        });
    }

    public static void Logout()
    {
        LoggedInUser = null;
        Yodo1U3dSDK.Later(() => logoutDelegate?.Invoke(Yodo1U3dConstants.AccountEvent.Success));
    }

    public static void SubmitUser(Yodo1U3dUser user)
    {
        SubmittedUser = user;
        Debug.Log("[Yodo1] SubmitUser " + user);
    }
}

public class Yodo1U3dImpubicProtectConfig
{
    public class Template { public bool Open = true; }
    Template playtime = new Template(), payment = new Template();
    public Template GetPlaytimeTemplete() => playtime;
    public Template GetPaymentTemplate() => payment;
}

public static class Yodo1U3dImpubicProtect
{
    public enum Indentify { Closed, Open }
    public enum VerifiedStatus { NO, ResumeGame, ForeignIP }

    // A guest may play this many seconds in total (kept across restarts in PlayerPrefs under PlayedKey).
    public static int GuestAllowanceSeconds = 3600;
    public const string PlayedKey = "Yodo1U3d_GuestPlayedSeconds";
    static bool guest;
    static int age = -1;
    static Coroutine keeper;
    static Yodo1U3dSDK keeperOwner;

    static bool Unlimited => !guest && age >= 18;
    public static int RemainingSeconds => Unlimited ? -1 : Math.Max(0, GuestAllowanceSeconds - PlayerPrefs.GetInt(PlayedKey, 0));

    // No real-name record exists for anyone here: every player is a guest (code 2).
    public static void IndentifyUser(string playerId, Action<int, Indentify, VerifiedStatus, int> callback)
    {
        guest = true;
        Yodo1U3dSDK.Later(() => callback?.Invoke(2, Indentify.Open, VerifiedStatus.ResumeGame, 0));
    }

    public static void QueryImpubicProtectConfig(Action<int, string, Yodo1U3dImpubicProtectConfig> callback) =>
        Yodo1U3dSDK.Later(() => callback?.Invoke(1, "", new Yodo1U3dImpubicProtectConfig()));

    public static void CreateImpubicProtectSystem(int userAge, Action<int, string> callback)
    {
        age = userAge;
        Yodo1U3dSDK.Later(() => callback?.Invoke(1, ""));
    }

    public static void QueryPlayerRemainingTime(Action<int, string, int> callback) =>
        Yodo1U3dSDK.Later(() => callback?.Invoke(1, "", RemainingSeconds));

    public static void StartPlaytimeKeeper(Action<int, int> onPlaytime, Action<int, string, int> onOvertime, Action<string, string> onReminder)
    {
        if (keeper != null && keeperOwner != null) keeperOwner.StopCoroutine(keeper);
        keeperOwner = Yodo1U3dSDK.Instance;
        keeper = keeperOwner.StartCoroutine(Keep(onPlaytime, onOvertime, onReminder));
    }

    static IEnumerator Keep(Action<int, int> onPlaytime, Action<int, string, int> onOvertime, Action<string, string> onReminder)
    {
        int played = 0;
        bool reminded = false;
        while (true)
        {
            yield return new WaitForSecondsRealtime(1f);
            played++;
            if (Unlimited) continue;
            PlayerPrefs.SetInt(PlayedKey, PlayerPrefs.GetInt(PlayedKey, 0) + 1);
            if (played % 30 == 0) PlayerPrefs.Save();
            int left = RemainingSeconds;
            if (played % 60 == 0) onPlaytime?.Invoke(played, left);
            if (!reminded && left > 0 && left <= 300)
            {
                reminded = true;
                onReminder?.Invoke("健康游戏提示", "您的游客体验时间还剩" + (left + 59) / 60 + "分钟");
            }
            if (left <= 0)
            {
                PlayerPrefs.Save();
                keeper = null;
                onOvertime?.Invoke(0, "您的游客体验时间已用完，请实名认证后继续游戏", played);
                yield break;
            }
        }
    }

    public static void VerifyPaymentAmount(double price, Action<int, string> callback)
    {
        int code = 1;
        string msg = "";
        if (guest) { code = (int)Yodo1U3dConstants.ImpubicProtectEvent.ERROR_PAYMENT_BAN_GUEST; msg = "根据国家相关规定，游客账号无法充值"; }
        else if (age >= 0 && age < 8) { code = (int)Yodo1U3dConstants.ImpubicProtectEvent.ERROR_PAYMENT_HOLD_BACK; msg = "未满8周岁的用户无法充值"; }
        else if ((age >= 0 && age < 16 && price > 50) || (age >= 0 && age < 18 && price > 100))
        { code = (int)Yodo1U3dConstants.ImpubicProtectEvent.ERROR_PAYMENT_UPPER_LIMIT_PER; msg = "单次充值金额超过限制"; }
        Yodo1U3dSDK.Later(() => callback?.Invoke(code, msg));
    }
}
