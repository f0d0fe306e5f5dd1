/*
 * Wraps the platform SDK's startup, ads, account login with identity and play-time checks,
 * payments, analytics and online parameters behind one static class whose members share static
 * state. InitSDK must run first: it creates the SDK host object whose coroutines drive Delay, sets
 * m_inited, attaches the receiver used by Quit, and loads the terms and privacy links. Most SDK
 * results come back through delegates registered just before each request, and many outcomes are
 * routed through Delay, so callers get their callback on a later frame rather than inside their
 * own call. Login chains identification, protection config, protection system creation and a
 * remaining-time query, and every path it reports ends in OnAccountStateChange. Purchase may first
 * verify the amount when the stored protection config enables payment checks.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Yodo1Unity;
using Yodo1Ads;

namespace ZenteBex
{
    public class VeldeDex
    {
        /// <summary>
        /// Set to true once InitSDK runs its setup. The AD, Account, Analytics and Params members
        /// check it and report failure or a default value while it is false.
        /// </summary>
        private static bool m_inited = false;
        /// <summary>
        /// Holds whether the online-parameter ready flag was true. InitSDK repeats its full setup
        /// while either this or m_inited is false.
        /// </summary>
        private static bool m_configAvailable = false;
        /// <summary>
        /// Starts as true and is recomputed by InitSDK from the device id. While it is true, a
        /// successful SDK login lets the player in without identification or protection setup.
        /// </summary>
        private static bool m_whitepackage = true;

        /// <summary>
        /// Online parameter whose text is searched for UniqueID by IsDebugMode.
        /// </summary>
        private const string OP_DEBUG_DEVICE_LIST = "DEBUG_DEVICE_LIST";
        /// <summary>
        /// Online boolean that InitSDK reads to learn whether online parameters have arrived; it
        /// defaults to false when missing.
        /// </summary>
        private const string OP_ONLINE_PARAM_READY = "ONLINE_PARAM_READY";
        /// <summary>
        /// Online boolean that decides whether Login lets the player in while offline; it defaults
        /// to true when missing.
        /// </summary>
        private const string OP_OFFLINE_ENTER_GAME_SWITCH = "OFFLINE_ENTER_GAME_SWITCH";

        /// <summary>
        /// PlayerPrefs key holding agreement acceptance as 1 or 0.
        /// </summary>
        private const string PP_CHECK_AGREEMENT = "CHECK_AGREEMENT";

        /// <summary>
        /// Device id cached by UniqueID; null means it has not been fetched yet.
        /// </summary>
        private static string m_uniqueId = null;

        private static ReceiveMessageDelegate m_receiveMessageDelegate = null;
        private static Action<bool> m_agreementChangeDelegate = null;
        private static Action<string> m_logDelegate = null;

        /// <summary>
        /// User from the last successful SDK login outside the white-package case. Identification
        /// fills its PlayerId if empty, and protection setup writes its Age and submits it.
        /// </summary>
        private static Yodo1U3dUser m_currentUser = null;
        /// <summary>
        /// Kept from the last successful config query during login.
        /// CreateImpubicProtectSystemForLogin reads its playtime template, and Purchase reads its
        /// payment template.
        /// </summary>
        private static Yodo1U3dImpubicProtectConfig m_impubicProtectConfig = null;

        /// <summary>
        /// Chosen by the most recent InitSDK call and used for every SDK login request.
        /// </summary>
        private static Yodo1U3dConstants.LoginType m_loginType = Yodo1U3dConstants.LoginType.Channel;

        #region ===== Base

        /// <summary>
        /// Runs the full setup while m_inited or m_configAvailable is false; a call after both are
        /// true only warns and schedules the callback. The callback always goes through Delay, so
        /// it runs at the earliest on the next frame. When online parameters are not ready yet and
        /// the network is reachable, the callback waits one real-time second and the flag is read
        /// once more first. The callback still runs if the flag stays false.
        /// </summary>
        public static void InitSDK(string appKey, bool deviceLogin = false, Action callback = null)
        {
            Log("InitSDK : {0} {1}", appKey, deviceLogin);
            // Assigned before the setup guard, so a repeated InitSDK call still switches the login
            // type used by later logins.
            m_loginType = deviceLogin ? Yodo1U3dConstants.LoginType.Device : Yodo1U3dConstants.LoginType.Channel;
            if (!m_inited || !m_configAvailable)
            {
                Yodo1U3dSDK.InitWithAppKey(appKey);
                // Unity appends "(Clone)" to the names of instantiated objects; the replace
                // restores the plain name on the SDK's host object.
                var gameObj = Yodo1U3dSDK.Instance.gameObject;
                gameObj.name = gameObj.name.Replace("(Clone)", "");

                // The receiver lives on the SDK host object, and Quit uses it as the target for
                // the exit result.
                m_receiver = gameObj.AddComponent<VeldeDexReceiver>();

                string deviceId = Yodo1U3dUtils.getDeviceId();
                // An empty device id, or the literal text "deviceId", marks a white package. Login
                // then lets the player in without identification or protection setup.
                m_whitepackage = string.IsNullOrEmpty(deviceId) || deviceId == "deviceId";
                if (m_whitepackage)
                {
                    Log("PA White Package");
                }

                // Only this publish channel code triggers an early login. Delay sends the request
                // on a later frame, after the rest of this setup has run.
                if (Yodo1U3dUtils.GetPublishChannelCode() == "4399")
                {
                    Log("InitSDK : 4399 CallLogin for InitSDK");
                    Delay(() =>
                    {
                        //4399 SDK need CALL LOGIN TO INIT
                        Yodo1U3dAccount.Login(m_loginType);
                    });
                }

                // Fills the terms and privacy links and starts the asynchronous query for
                // agreement updates.
                GetPrivacyAndTerms();

                // Ads start with consent-related tags set to false.
                // CreateImpubicProtectSystemForLogin later sets the under-age tag again from the
                // player's age.
                Yodo1U3dAds.SetLogEnable(true);
                Yodo1U3dAds.SetTagForUnderAgeOfConsent(false);
                Yodo1U3dAds.SetDoNotSell(false);
                Yodo1U3dAds.InitializeSdk();

                // Set before the config check, so a later ShowVideo or Login passes the init gate
                // even if online parameters never arrive. InitSDK will still redo the full setup
                // while the config flag stays false.
                m_inited = true;

                m_configAvailable = Yodo1U3dUtils.BoolParams(OP_ONLINE_PARAM_READY, false);
                if (!m_configAvailable)
                {
                    // When offline, execution falls through to the final Delay(callback). The
                    // callback then runs on the next frame with m_configAvailable still false.
                    if (Application.internetReachability == NetworkReachability.NotReachable)
                    {
                        Warning("InitSDK : Network Not Reachable");
                    }
                    else
                    {
                        // WaitForSecondsRealtime ignores Time.timeScale, so a paused game still
                        // waits one second of real time before the flag is read again.
                        Delay(() =>
                        {
                            m_configAvailable = Yodo1U3dUtils.BoolParams(OP_ONLINE_PARAM_READY, false);
                            if (callback != null)
                            {
                                callback();
                            }
                        }, new WaitForSecondsRealtime(1f));
                        // Returning here skips the final Delay, so the callback is scheduled only
                        // once.
                        return;
                    }
                }
            }
            else
            {
                Warning("InitSDK : Again");
            }

            Delay(callback);
        }

        private static VeldeDexReceiver m_receiver = null;
        /// <summary>
        /// After InitSDK, Quit hands the callback to the receiver and starts the SDK exit flow,
        /// whose result string reaches OnExitCallback. Before InitSDK there is no receiver, so the
        /// app quits at once and the callback is not called.
        /// </summary>
        public static void Quit(Action<bool> callback = null)
        {
            Log("Quit");

            if (m_receiver)
            {
                m_receiver.m_onExitCallback = callback;
                Yodo1U3dUtils.exit(m_receiver, m_receiver.OnExitCallback);
            }
            else
            {
                Application.Quit();

            }


        }

        /// <summary>
        /// The getter reads PlayerPrefs with a default of 0, so a fresh install reads false. The
        /// setter forwards consent to the ads SDK and saves at once. Setting the value does not
        /// notify the agreement delegate; GetPrivacyAndTerms calls OnAgreementChange itself after
        /// resetting it.
        /// </summary>
        public static bool CheckAgreement
        {
            get
            {
                return PlayerPrefs.GetInt(PP_CHECK_AGREEMENT, 0) != 0;
            }
            set
            {
                Yodo1U3dAds.SetUserConsent(value);
                PlayerPrefs.SetInt(PP_CHECK_AGREEMENT, value ? 1 : 0);
                PlayerPrefs.Save();
            }
        }
        /// <summary>
        /// Both links stay empty until InitSDK calls GetPrivacyAndTerms. An agreement update can
        /// replace them later.
        /// </summary>
        private static string m_termsURL = "";
        private static string m_privacyUrl = "";

        public static void OpenTerms()
        {
            OpenWebPage(m_termsURL);
        }

        public static void OpenPolicy()
        {
            OpenWebPage(m_privacyUrl);
        }

        public static void OpenMoreGame()
        {
            Yodo1U3dUtils.ShowMoreGame();
        }
        public static string GetPublishChannelCode()
        {
            return Yodo1U3dUtils.GetPublishChannelCode();
        }
        
        /// <summary>
        /// The device id is fetched only while the cache is null. If the fetch gives an empty
        /// value, a fixed error text is cached and a warning is logged, so later reads return that
        /// text without asking again.
        /// </summary>
        public static string UniqueID
        {
            get
            {
                if (m_uniqueId == null)
                {
                    m_uniqueId = Yodo1U3dUtils.getDeviceId();
                }
                if (string.IsNullOrEmpty(m_uniqueId))
                {
                    m_uniqueId = "Error UniqueID";
                    Warning("Get UniqueID Failed");
                }

                return m_uniqueId;
            }
        }

        /// <summary>
        /// Recomputed on every read. Matching is a plain substring test of UniqueID within the list
        /// text, so an id contained inside a longer listed id also matches. If UniqueID failed, its
        /// error text is what gets searched.
        /// </summary>
        public static bool IsDebugMode
        {
            get
            {
                string debugList = Yodo1U3dUtils.StringParams(OP_DEBUG_DEVICE_LIST, "");
                return !string.IsNullOrEmpty(debugList) && debugList.Contains(UniqueID);
            }
        }

        public static void SetLogDelegate(Action<string> logDelegate)
        {
            m_logDelegate = logDelegate;
        }

        public static void SetReceiveMessageDelegate(ReceiveMessageDelegate receiveMessageDelegate)
        {
            m_receiveMessageDelegate = receiveMessageDelegate;
        }

        public enum MessageType
        {
            Log,
            Alert,
            Quit,
        }

        public delegate void ReceiveMessageDelegate(string title, string message, MessageType messageType);

        /// <summary>
        /// Forwards play-time messages to the game's delegate. Exceptions from the delegate are
        /// caught and logged with their stack trace, so they do not escape into the SDK callback
        /// that triggered them.
        /// </summary>
        private static void OnReceiveMessage(string title, string message, MessageType messageType)
        {
            Log("OnReceiveMessage : {0}, {1}, {2}", title, message, messageType);

            if (m_receiveMessageDelegate != null)
            {
                try
                {
                    m_receiveMessageDelegate(title, message, messageType);
                }
                catch (Exception e)
                {
                    Warning("OnReceiveMessage Error :\n{0}", e.StackTrace);
                }
            }
        }

        /// <summary>
        /// The new delegate is called at once with the stored agreement value, so the game sees the
        /// current state on registration.
        /// </summary>
        public static void SetAgreementChangeDelegate(Action<bool> callback)
        {
            m_agreementChangeDelegate = callback;
            OnAgreementChange(CheckAgreement);
        }
        #endregion

        #region ===== UI

        /// <summary>
        /// Shows an alert carrying msg. Its button callback is QuitGame, so confirming the alert
        /// closes the application.
        /// </summary>
        public static void Exit(string msg)
        {
            Yodo1U3dUtils.ShowAlert("提示", msg, "好的", "", "", null, QuitGame);
        }

        /// <summary>
        /// The string from the alert callback is not used; any button result quits.
        /// </summary>
        private static void QuitGame(string mes)
        {
            Application.Quit();
        }

        /// <summary>
        /// Logs the URL, then opens it through the SDK's web page call, which receives only the
        /// URL.
        /// </summary>
        private static void OpenWebPage(string url)
        {
            Log("OpenWebPage : " + url);
            
            Dictionary<string, string> eventParams = new Dictionary<string, string>();
            eventParams.Add("isDialog", "true");
            eventParams.Add("hideActionBar", "false");
            eventParams.Add("isCloseTouchOutSide", "false");
            Yodo1U3dUtils.openWebPage(url);
        }
        #endregion

        #region ===== AD

        /// <summary>
        /// Thin wrappers over the ads SDK. The show methods report through an optional callback
        /// that gets true for a finished rewarded video, or for a closed or finished interstitial,
        /// and false otherwise.
        /// </summary>
        public class AD
        {
            public static void ShowSplash()
            {
                Yodo1U3dAds.ShowSplash();
            }

            public static bool IsVideoReady()
            {
                return Yodo1U3dAds.VideoIsReady();
            }

            /// <summary>
            /// Registers the reward delegate before checking readiness, so each call replaces any
            /// earlier delegate with one that captures this call's callback. Before init, a
            /// provided callback gets false on the next frame. A Close event reports false (no
            /// reward) and a Finish event reports true.
            /// </summary>
            public static void ShowVideo(Action<bool> callback = null)
            {
                Log("ShowVideo");

                if (callback == null)
                {
                    Warning("ShowVideo : Callback is null");
                }

                if (!m_inited)
                {
                    Warning("Run VeldeDex.InitSDK() first");

                    if (callback != null)
                    {
                        Delay(() =>
                        {
                            callback(false);
                        });
                    }
                    return;
                }

                Yodo1U3dAdsSDK.setRewardVideoDelegate((adEvent, error) =>
                {
                    if (callback == null)
                    {
                        Warning("ShowVideo : Callback is null or destroyed");
                        return;
                    }

                    // Events other than Close and Finish are only logged, so the callback waits
                    // for one of those two.
                    switch (adEvent)
                    {
                        case Yodo1U3dAdsConstants.AdEvent.AdEventClose:
                            callback(false);
                            break;
                        case Yodo1U3dAdsConstants.AdEvent.AdEventFinish:
                            callback(true);
                            break;
                        default:
                            Warning("ShowVideo Event Skipped : {0}, {1}", adEvent, error);
                            break;
                    }
                });

                // When no video is ready, the callback gets false on the next frame and an alert
                // tells the player that no ad is available.
                if (!Yodo1U3dAds.VideoIsReady())
                {
                    Delay(() =>
                    {
                        callback(false);
                    });
                    Warning("ShowVideo : Not Ready");
                    Yodo1U3dUtils.ShowAlert("提示", "暂无广告", "确定", "", "", null, null);
                    return;
                }

                Yodo1U3dAds.ShowVideo();
            }

            public static bool IsInterstitialReady()
            {
                return Yodo1U3dAds.InterstitialIsReady();
            }

            /// <summary>
            /// Works like ShowVideo, but both Close and Finish report true, since an interstitial
            /// has no reward to withhold. Before init, a provided callback gets false on the next
            /// frame.
            /// </summary>
            public static void ShowInterstitial(Action<bool> callback = null)
            {
                Log("ShowInterstitial");

                if (!m_inited)
                {
                    Warning("Run VeldeDex.InitSDK() first");

                    if (callback != null)
                    {
                        Delay(() =>
                        {
                            callback(false);
                        });
                    }
                    return;
                }

                Yodo1U3dAdsSDK.setInterstitialAdDelegate((adEvent, error) =>
                {
                    if (callback == null)
                    {
                        return;
                    }

                    switch (adEvent)
                    {
                        case Yodo1U3dAdsConstants.AdEvent.AdEventClose:
                        case Yodo1U3dAdsConstants.AdEvent.AdEventFinish:
                            callback(true);
                            break;
                        default:
                            Warning("ShowInterstitial Event Skipped : {0}, {1}", adEvent, error);
                            break;
                    }
                });

                // When no interstitial is ready, the callback gets false on the next frame; no
                // alert is shown.
                if (!Yodo1U3dAds.InterstitialIsReady())
                {
                    Warning("ShowInterstitial : Not Ready");
                    Delay(() =>
                    {
                        callback(false);
                    });
                    return;
                }

                Yodo1U3dAds.ShowInterstitial();
            }
        }
        #endregion

        #region ===== Account

        public class Account
        {
            public enum FailReason
            {
                None,
                Fail,
                Logout,
                Cancel,
                Agreement,
                NetworkError,
                IndentifyError,
                ImpubicProtectError,
                TimeOver,
            }

            /// <summary>
            /// Values other than None are sent to the SDK login as their number in text form, such
            /// as TencentQQ sent as "2". None sends an empty string.
            /// </summary>
            public enum LoginExtra
            {
                None = -1,
                TencentGuest = 0,
                TencentWeChat = 1,
                TencentQQ = 2,
                TencentAuto = 3,
            }

            /// <summary>
            /// allowInGame says whether the player may enter. reason and message explain a refusal;
            /// message falls back to GetMessageForReason when empty.
            /// </summary>
            public delegate void AccountStateChangeDelegate(bool allowInGame, FailReason reason, string message);
            private static AccountStateChangeDelegate m_loginResultDelegate;
            private static AccountStateChangeDelegate m_accountStateChangeDelegate;

            /// <summary>
            /// Holds the last allowInGame passed to OnAccountStateChange and starts as false.
            /// OnAccountStateChange compares against it to decide whether the state-change delegate
            /// fires.
            /// </summary>
            public static bool AllowInGame
            {
                get;
                private set;
            }

            /// <summary>
            /// This delegate persists across logins and hears only changes of AllowInGame, while
            /// the login result delegate is one-shot per Login call.
            /// </summary>
            public static void SetAccountStateChangeDelegate(AccountStateChangeDelegate accountStateChangeDelegate)
            {
                m_accountStateChangeDelegate = accountStateChangeDelegate;
            }

            /// <summary>
            /// A null result delegate ends the call without any callback. Otherwise the delegate is
            /// stored, and the checks run in order: init, agreement, network. Each early outcome is
            /// reported through Delay. Only when all checks pass is the SDK login delegate
            /// registered and the login requested.
            /// </summary>
            public static void Login(AccountStateChangeDelegate loginResultDelegate, LoginExtra extra = LoginExtra.None)
            {
                Log("Login : {0}", extra);

                if (loginResultDelegate == null)
                {
                    Warning("Login : LoginResultDelegate is null");
                    return;
                }

                m_loginResultDelegate = loginResultDelegate;

                if (!m_inited)
                {
                    Warning("Run VeldeDex.InitSDK() first");

                    Delay(() =>
                    {
                        OnAccountStateChange(false);
                    });
                    return;
                }

                // Until the player accepts the agreement, every Login fails with
                // FailReason.Agreement and its fixed message.
                if (!CheckAgreement)
                {
                    Delay(() =>
                    {
                        OnAccountStateChange(false, FailReason.Agreement);
                    });
                    return;
                }

                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    Warning("Login : Network NotReachable");

                    // Offline entry is allowed when the online switch is on or missing, and the
                    // channel code differs from the one InitSDK logs in early. Example: no
                    // parameter and any other channel lets the player in with no identification at
                    // all.
                    if (Yodo1U3dUtils.BoolParams(OP_OFFLINE_ENTER_GAME_SWITCH, true) && Yodo1U3dUtils.GetPublishChannelCode() != "4399")
                    {
                        Delay(() =>
                        {
                            OnAccountStateChange(true);
                        });
                        return;
                    }

                    Delay(() =>
                    {
                        OnAccountStateChange(false, FailReason.NetworkError);
                    });
                    return;
                }

                // Registered before the login request, so a quick SDK result is not missed. It
                // replaces any delegate left by an earlier Login.
                Yodo1U3dAccount.SetLoginDelegate((accountEvent, user) =>
                {
                    Log("Login : Delegate Result {0}, {1}", accountEvent, user);

                    // OnAccountStateChange clears the pending delegate after reporting, so SDK
                    // login events that arrive without a new Login call stop here.
                    if (m_loginResultDelegate == null)
                    {
                        Warning("Login : LoginResultDelegate is null");
                        return;
                    }

                    switch (accountEvent)
                    {
                        case Yodo1U3dConstants.AccountEvent.Success:
                            if (m_whitepackage)
                            {
                                Warning("Login : White Package, Skip Indentify User and Impubic Protect System");
                                OnAccountStateChange(true);
                            }
                            else
                            {
                                // The user object is kept for the follow-up steps; a null user on
                                // a success event counts as a failed login.
                                m_currentUser = user;
                                if (m_currentUser == null)
                                {
                                    Warning("Login : Error Result For User");
                                    OnAccountStateChange(false, FailReason.Fail);
                                }
                                else
                                {
                                    IndentifyUserForLogin();
                                }
                            }
                            break;
                        case Yodo1U3dConstants.AccountEvent.Fail:
                            OnAccountStateChange(false, FailReason.Fail);
                            break;
                        case Yodo1U3dConstants.AccountEvent.Cancel:
                            OnAccountStateChange(false, FailReason.Cancel);
                            break;
                    }
                });

                // The login type comes from InitSDK. The extra is sent as text or as an empty
                // string, as described on LoginExtra.
                Yodo1U3dAccount.Login(m_loginType, extra == LoginExtra.None ? "" : ((int)extra).ToString());
            }

            /// <summary>
            /// Before init, the callback gets false synchronously rather than through Delay. After
            /// init, only a logging delegate is registered before the SDK logout.
            /// </summary>
            public static void Logout(Action<bool> callback = null)
            {
                Log("Logout");

                if (!m_inited)
                {
                    Warning("Run VeldeDex.InitSDK() first");

                    if (callback != null)
                    {
                        callback(false);
                    }
                    return;
                }

                Yodo1U3dAccount.SetLogoutDelegate((accountEvent) =>
                {
                    Log("Logout with event : {0}", accountEvent);
                });

                Yodo1U3dAccount.Logout();
            }

            /// <summary>
            /// The single sink for login outcomes. An empty message is replaced by the reason's
            /// fixed text. The state-change delegate fires only when allowInGame differs from the
            /// stored AllowInGame. The login result delegate fires once and is then cleared, even
            /// if it throws. Exceptions from either delegate are logged, not propagated.
            /// </summary>
            private static void OnAccountStateChange(bool allowInGame, FailReason reason = FailReason.None, string message = "")
            {
                if(reason == FailReason.ImpubicProtectError)
                {
                    Debug.Log("dev message " + message);
                }

                if (string.IsNullOrEmpty(message))
                {
                    message = GetMessageForReason(reason);
                }

                // Example: AllowInGame false and a result of true fires the state-change delegate;
                // a second result of true does not, though a pending login delegate still hears
                // it.
                if (AllowInGame != allowInGame && m_accountStateChangeDelegate != null)
                {
                    try
                    {
                        m_accountStateChangeDelegate(allowInGame, reason, message);
                    }
                    catch (Exception e)
                    {
                        Warning("OnAccountStateChange Error :\n{0}", e.StackTrace);
                    }
                }

                // Updated after the comparison and before the login delegate runs, so that
                // delegate already sees the new AllowInGame.
                AllowInGame = allowInGame;

                if (m_loginResultDelegate != null)
                {
                    try
                    {
                        m_loginResultDelegate(allowInGame, reason, message);
                    }
                    catch (Exception e)
                    {
                        Warning("OnLoginResult Error :\n{0}", e.StackTrace);
                    }
                    m_loginResultDelegate = null;
                }
            }

            /// <summary>
            /// Expects m_currentUser to be set, which the Login success branch ensures. An empty
            /// PlayerId is replaced by UniqueID before identification. The callback checks a Closed
            /// identify state first, then resultCode 1 (age known) and 2 (guest), then the verified
            /// status. Each reported branch either lets the player in or moves on to the protection
            /// config query.
            /// </summary>
            private static void IndentifyUserForLogin()
            {
                Log("IndentifyUser");

                if (string.IsNullOrEmpty(m_currentUser.PlayerId))
                {
                    m_currentUser.PlayerId = UniqueID;
                }

                Yodo1U3dImpubicProtect.IndentifyUser(m_currentUser.PlayerId, (resultCode, indentify, verifiedStatus, age) =>
                {
                    Log("IndentifyUser : Delegate Result {0}, {1}, {2}, {3}", resultCode, indentify, verifiedStatus, age);

                    // A Closed identify state wins over every result code and lets the player in
                    // at once.
                    if (indentify == Yodo1U3dImpubicProtect.Indentify.Closed)
                    {
                        Log("Login : IndentifyUser closed");
                        OnAccountStateChange(true);
                    }
                    else if (resultCode == 1) {
                        // A negative age from a successful identification skips the protection
                        // system entirely.
                        if (age < 0)
                        {
                            Log("Login : Skip Impubic Protect System");
                            OnAccountStateChange(true);
                        }
                        else
                        {
                            QueryImpubicProtectConfigForLogin(age);
                        }
                    }
                    else if (resultCode == 2){
                        Log("Login : Guest");

                        // Guests continue with an age of 1. CreateImpubicProtectSystemForLogin
                        // then sets the under-age ads tag to true, since 1 < 16.
                        QueryImpubicProtectConfigForLogin(1);                        
                    }
                    else if (verifiedStatus == Yodo1U3dImpubicProtect.VerifiedStatus.NO)
                    {
                        OnAccountStateChange(false, FailReason.IndentifyError);
                    }
                    else if (verifiedStatus == Yodo1U3dImpubicProtect.VerifiedStatus.ResumeGame) {
                        OnAccountStateChange(true);
                    }
                    else if (verifiedStatus == Yodo1U3dImpubicProtect.VerifiedStatus.ForeignIP) {
                        OnAccountStateChange(true);
                    }
                });
            }

            /// <summary>
            /// A successful query with a non-null config stores it in m_impubicProtectConfig, where
            /// later Purchase calls also read it, and then creates the protection system. Any other
            /// result lets the player in without protection.
            /// </summary>
            private static void QueryImpubicProtectConfigForLogin(int age)
            {
                Log("QueryImpubicProtectConfig : {0}", age);

                Yodo1U3dImpubicProtect.QueryImpubicProtectConfig((resultCode, msg, config) =>
                {
                    Log("QueryImpubicProtectConfig : Delegate Result {0}, {1}, {2}", resultCode, msg, config);

                    if (resultCode == 1 && config != null)
                    {
                        m_impubicProtectConfig = config;
                        CreateImpubicProtectSystemForLogin(age);
                    }
                    else
                    {
                        OnAccountStateChange(true);
                    }
                });
            }

            /// <summary>
            /// Writes the age to the user and submits the user before creating the system. The ads
            /// under-age tag follows age &lt; 16: age 15 sets it true, age 16 sets it false. On
            /// creation result 1, the playtime template decides between a remaining-time query and
            /// starting the keeper at once. Any other result refuses entry with the SDK's message.
            /// </summary>
            private static void CreateImpubicProtectSystemForLogin(int age)
            {
                Log("CreateImpubicProtectSystem : {0}", age);

                m_currentUser.Age = age;
                Yodo1U3dAccount.SubmitUser(m_currentUser);

                Yodo1U3dAds.SetTagForUnderAgeOfConsent(age < 16);

                Yodo1U3dImpubicProtect.CreateImpubicProtectSystem(age, (resultCode, msg) =>
                {
                    Log("CreateImpubicProtectSystem : Delegate Result {0}, {1}", resultCode, msg);

                    if (resultCode == 1)
                    {
                        // Reads the config stored by QueryImpubicProtectConfigForLogin just before
                        // this call in the same login chain.
                        if (m_impubicProtectConfig.GetPlaytimeTemplete().Open)
                        {
                            QueryPlayerRemainingTimeForLogin();
                        }
                        else
                        {
                            StartPlaytimeKeeperForLogin();
                            OnAccountStateChange(true);
                        }
                    }
                    else
                    {
                        // The SDK message is passed through, so the fixed text for this reason
                        // appears only when msg is empty.
                        OnAccountStateChange(false, FailReason.ImpubicProtectError, msg);
                    }
                });
            }

            /// <summary>
            /// A negative time lets the player in without starting the keeper. Zero refuses entry
            /// with TimeOver. A positive time starts the keeper and then lets the player in.
            /// Example: time 30 takes the last branch.
            /// </summary>
            private static void QueryPlayerRemainingTimeForLogin()
            {
                Yodo1U3dImpubicProtect.QueryPlayerRemainingTime((resultCode, msg, time) =>
                {
                    Log("QueryPlayerRemainingTime : Delegate Result {0}, {1}, {2}", resultCode, msg, time);

                    if (time < 0)
                    {
                        Log("Playtime Close1");
                        OnAccountStateChange(true);
                    }
                    else if (time == 0)
                    {
                        Log("Playtime Close2");
                        OnAccountStateChange(false, FailReason.TimeOver);
                    }
                    else
                    {
                        StartPlaytimeKeeperForLogin();
                        OnAccountStateChange(true);
                    }
                });
            }

            /// <summary>
            /// Registers three callbacks with the SDK's play-time keeper. Progress ticks become Log
            /// messages. The over-time event shows the Exit alert, which quits on confirmation.
            /// Reminders become Alert messages for the game.
            /// </summary>
            private static void StartPlaytimeKeeperForLogin()
            {
                Yodo1U3dImpubicProtect.StartPlaytimeKeeper((playedTime, consumeTime) =>
                {
                    Debug.Log("playedTime " + "consume");
                    // Example: playedTime 120 and consumeTime 60 give "Played Time : 120,
                    // Remaining Time : 60", labels as written in the code.
                    OnReceiveMessage("", string.Format("Played Time : {0}, Remaining Time : {1}", playedTime, consumeTime), MessageType.Log);
                }, (code, msg, playedTime) =>
                {
                    Debug.Log("playedTime " + "overtime");
                    Exit(msg);
                }, (title, content) =>
                {
                    Debug.Log("playedTime " + "remainTime");
                    OnReceiveMessage(title, content, MessageType.Alert);
                });
            }

            /// <summary>
            /// Returns a fixed message for Agreement, NetworkError, IndentifyError,
            /// ImpubicProtectError and TimeOver; None, Fail, Logout and Cancel yield an empty
            /// string.
            /// </summary>
            private static string GetMessageForReason(FailReason reason)
            {
                switch (reason)
                {
                    case FailReason.Agreement:
                        return "请详细阅读并同意用户条款和隐私协议";
                    case FailReason.NetworkError:
                        return "请检查当前网络环境";
                    case FailReason.IndentifyError:
                        return "实名认证失败";
                    case FailReason.ImpubicProtectError:
                        return "防沉迷系统创建失败";
                    case FailReason.TimeOver:
                        return "根据健康系统限制，您当前已超过游戏时间，不能进行游戏";
                }

                return "";
            }
        }
        #endregion

        #region ===== Payment

        public class Payment
        {
            public enum FailReason
            {
                None,
                Cannel,
                Fail,
                Purchased,
                OPSVerifyFail,
                ImpubicVerifyFail,
                NetworkError,
                CustomCode,
            }

            /// <summary>
            /// success is true only for a completed payment. orderId is empty for failures decided
            /// before the SDK is called, and message is empty unless the verification step supplied
            /// one.
            /// </summary>
            public delegate void PurchaseDelegate(bool success, string productId, string orderId, FailReason reason, string message);

            /// <summary>
            /// Holds a single pending callback. A new Purchase overwrites it, and OnPurchase clears
            /// it after use.
            /// </summary>
            private static PurchaseDelegate m_purchaseDelegate;

            /// <summary>
            /// Keyed by ProductId and filled only by RequestProductsInfo. Purchase needs a product
            /// here to verify its price, and CheckPurchasedNonConsumables needs it to know the
            /// product type.
            /// </summary>
            private static Dictionary<string, Yodo1U3dProductData> m_productsData = new Dictionary<string, Yodo1U3dProductData>();
            /// <summary>
            /// Called by SetRestoreBuyDelete with the products list it received.
            /// </summary>
            public static Action<List<Yodo1U3dProductData>> restoreBuyAction;
            /// <summary>
            /// A null callback returns before any request. A response counts as successful only if
            /// the list is non-null and every product has a usable price display. The callback gets
            /// the list on a later frame; any failure retries the same request after five real-time
            /// seconds. A non-empty productId asks for that single product instead of the full
            /// list.
            /// </summary>
            public static void RequestProductsInfo(Action<List<Yodo1U3dProductData>> callback, string productId = null)
            {
                Log("RequestProductsInfo : {}", productId);

                if (callback == null)
                {
                    Warning("RequestProductsInfo : Callback is null or destroyed");
                    return;
                }

                Yodo1U3dPayment.SetRequestProductsInfoDelegate((success, products) =>
                {
                    Log("RequestProductsInfo : Delegate Result {0}, {1}", success, products);

                    if (products == null || products.Count < 0)
                    {
                        success = false;
                    }

                    if (success)
                    {
                        foreach (Yodo1U3dProductData info in products)
                        {
                            Log("RequestProductsInfo : Get {0}", ProductToString(info));
                            // A missing price display or one containing '?' fails the whole
                            // response and triggers a retry. Products cached before the bad one
                            // stay in m_productsData.
                            if (string.IsNullOrEmpty(info.PriceDisplay) || info.PriceDisplay.Contains("?"))
                            {
                                Warning("RequestProductsInfo : Error ProductInfo");

                                success = false;
                                break;
                            }
                            m_productsData[info.ProductId] = info;
                        }
                    }

                    if (success)
                    {
                        Delay(() =>
                        {
                            callback(products);
                        });
                    }
                    else
                    {
                        // Each retry calls RequestProductsInfo again and re-registers the
                        // delegate; nothing here limits the number of retries, so the loop ends
                        // only on success.
                        Delay(() =>
                        {
                            RequestProductsInfo(callback, productId);
                        }, new WaitForSecondsRealtime(5f));
                    }
                });

                if (string.IsNullOrEmpty(productId))
                {
                    Yodo1U3dPayment.RequestProductsInfo();
                }
                else
                {
                    Yodo1U3dPayment.ProductInfoWithProductId(productId);
                }
            }

            /// <summary>
            /// Returns the products that CheckPurchasedNonConsumables does not report as already
            /// owned, and calls the callback directly inside the SDK delegate rather than through
            /// Delay. A null callback returns before any request.
            /// </summary>
            public static void QueryLossOrder(Action<List<Yodo1U3dProductData>> callback)
            {
                Log("QueryLossOrder");

                if (callback == null)
                {
                    Warning("QueryLossOrder : Callback is null");
                    return;
                }

                Yodo1U3dPayment.SetLossOrderIdPurchasesDelegate((success, products) =>
                {
                    Log("QueryLossOrder : Delegate Result {0}, {1}", success, products);

                    List<Yodo1U3dProductData> lossProducts = new List<Yodo1U3dProductData>();
                    if (success || products != null)
                    {
                        foreach (Yodo1U3dProductData info in products)
                        {
                            Log("QueryLossOrder : Get {0}", ProductToString(info));
                            // The check marks by default. Example: an unmarked non-consumable is
                            // included and marked, so a later query excludes it. Consumables and
                            // uncached products are always included.
                            if (!CheckPurchasedNonConsumables(info.ProductId))
                            {
                                lossProducts.Add(info);
                            }
                        }
                    }

                    if (callback != null)
                    {
                        callback(lossProducts);
                    }
                });

                Yodo1U3dPayment.QueryLossOrder();
            }

            /// <summary>
            /// A null callback returns before the request. The restored list arrives through
            /// SetRestoreBuyDelete, which passes it to restoreBuyAction rather than to this
            /// callback.
            /// </summary>
            public static void RestorePurchases(Action<List<Yodo1U3dProductData>> callback)
            {
                Log("RestorePurchases");

                if (callback == null)
                {
                    Warning("RestorePurchases : Callback is null");
                    return;
                }

                Yodo1U3dPayment.RestorePurchases();
            }

            /// <summary>
            /// Shows an alert when the restore failed and another when the list is null, then runs
            /// each product through CheckPurchasedNonConsumables with marking on. Marked
            /// non-consumables make later Purchase calls fail with Purchased. Finally
            /// restoreBuyAction receives the unfiltered products list.
            /// </summary>
            public static void SetRestoreBuyDelete(bool success, List<Yodo1U3dProductData> products)
            {
                Log("RestorePurchases : Delegate Result {0}, {1}", success, products);

                List<Yodo1U3dProductData> lossProducts = new List<Yodo1U3dProductData>();
                if (!success)
                {
                    Yodo1U3dUtils.ShowAlert("提示", "恢复购买失败", "好的", "", "", null, null);
                }
                if (products == null)
                {
                    Yodo1U3dUtils.ShowAlert("提示", "没有可恢复的产品", "好的", "", "", null, null);
                }

                if (success || products != null)
                {
                    foreach (Yodo1U3dProductData info in products)
                    {
                        Log("RestorePurchases : Get {0}", ProductToString(info));
                        if (!CheckPurchasedNonConsumables(info.ProductId))
                        {
                            lossProducts.Add(info);
                        }
                    }
                }

                if (restoreBuyAction != null)
                {
                    restoreBuyAction(products);
                }
            }

            /// <summary>
            /// A null callback returns without a report. The order is: network check
            /// (NetworkError), ownership check (Purchased), optional payment-amount verification,
            /// then the real purchase. Early outcomes reach the callback on a later frame through
            /// Delay.
            /// </summary>
            public static void Purchase(string productId, PurchaseDelegate callback, bool autoSendGoods = true)
            {
                Log("Purchase : {0}", productId);

                if (callback == null)
                {
                    Warning("Purchase : Callback is null");
                    return;
                }

                m_purchaseDelegate = callback;

                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    Delay(() =>
                    {
                        OnPurchase(false, productId, "", FailReason.NetworkError);
                    });
                    return;
                }

                // Marking is off here, so only asking about a product never marks it as owned;
                // marking happens on a successful payment in PurchaseInner.
                if (CheckPurchasedNonConsumables(productId, false))
                {
                    Delay(() =>
                    {
                        OnPurchase(false, productId, "", FailReason.Purchased);
                    });
                    return;
                }

                // Verification runs only when login stored a protection config whose payment
                // template is open; in every other case the purchase goes straight to
                // PurchaseInner.
                if (m_impubicProtectConfig != null && m_impubicProtectConfig.GetPaymentTemplate().Open)
                {
                    bool verifyStarted = false;
                    try
                    {
                        // The price comes from m_productsData, which throws KeyNotFoundException
                        // for a product that RequestProductsInfo never cached. The catch below
                        // then leaves verifyStarted false, and the purchase continues without
                        // verification.
                        Yodo1U3dImpubicProtect.VerifyPaymentAmount(m_productsData[productId].Price, (resultCode, msg) =>
                        {
                            Log("VerifyPaymentAmount : Delegate Result {0}, {1}", resultCode, msg);

                            if (resultCode == 1)
                            {
                                PurchaseInner(productId, autoSendGoods);
                            }
                            else
                            {
                                switch (resultCode)
                                {
                                    // These four protection result codes refuse the purchase with
                                    // ImpubicVerifyFail and the SDK's message.
                                    case ((int)Yodo1U3dConstants.ImpubicProtectEvent.ERROR_PAYMENT_UPPER_LIMIT_PER):
                                    case ((int)Yodo1U3dConstants.ImpubicProtectEvent.ERROR_PAYMENT_UPPER_LIMIT_TOTAL):
                                    case ((int)Yodo1U3dConstants.ImpubicProtectEvent.ERROR_PAYMENT_HOLD_BACK):
                                    case ((int)Yodo1U3dConstants.ImpubicProtectEvent.ERROR_PAYMENT_BAN_GUEST):
                                        OnPurchase(false, productId, "", FailReason.ImpubicVerifyFail, msg);
                                        break;
                                }
                            }
                        });
                        // Reached only when the verification call returns without throwing; from
                        // then on the verification callback owns the outcome.
                        verifyStarted = true;
                    }
                    catch (Exception)
                    {
                        Warning("Purchase : VerifyPaymentAmount Error {0}", productId);
                    }

                    if (verifyStarted)
                    {
                        return;
                    }
                }

                Log("Purchase : Skip Impubic Protect System");
                PurchaseInner(productId, autoSendGoods);
            }

            /// <summary>
            /// Reports delivery of one or more orders back to the SDK: confirmed when success is
            /// true, failed otherwise. The registered delegates only log the SDK's answer.
            /// PurchaseInner calls it with a single order id.
            /// </summary>
            public static void SendGoods(bool success, params string[] orderIds)
            {
                Log("SendGoods : {0}, {1}", success, orderIds);

                if (success)
                {
                    Yodo1U3dPayment.SetSendGoodsOverDelegate((success2, error) =>
                    {
                        Log("SetSendGoodsOverDelegate : {0}, {1}", success2, error);
                    });
                    Yodo1U3dPayment.SendGoodsOver(orderIds);
                }
                else
                {
                    Yodo1U3dPayment.SetSendGoodsFailDelegate((success2, error) =>
                    {
                        Log("SetSendGoodsFailDelegate : {0}, {1}", success2, error);
                    });
                    Yodo1U3dPayment.SendGoodsFail(orderIds);
                }
            }

            /// <summary>
            /// Calls the pending callback once and clears it, so a second outcome for the same
            /// purchase reaches no one. Exceptions from the callback are not caught here.
            /// </summary>
            private static void OnPurchase(bool success, string productId, string orderId = "", FailReason reason = FailReason.None, string message = "")
            {
                if (m_purchaseDelegate != null)
                {
                    m_purchaseDelegate(success, productId, orderId, reason, message);
                }
                m_purchaseDelegate = null;
            }
            /// <summary>
            /// Registers the payment delegate, then starts the SDK purchase. Outcomes use the
            /// product id the SDK returns. Each pay status maps to a FailReason, and a successful
            /// payment is reported before delivery is confirmed.
            /// </summary>
            private static void PurchaseInner(string productId, bool autoSendGoods = true)
            {
                Yodo1U3dPayment.SetPurchaseDelegate((status, orderId, channelOrderid, productId2, extra, payType) =>
                {
                    Log("Purchase : Delegate Result {0}, {1}, {2}, {3}, {4}, {5}", status, orderId, channelOrderid, productId2, extra, payType);

                    switch (status)
                    {
                        case Yodo1U3dConstants.PayEvent.PaySuccess:
                            // The return value is ignored; the call marks a non-consumable as
                            // owned, so later Purchase and loss-order checks treat it as bought.
                            CheckPurchasedNonConsumables(productId2);
                            OnPurchase(true, productId2, orderId);
                            // With autoSendGoods false, the game must call SendGoods itself after
                            // handing out the goods.
                            if (autoSendGoods)
                            {
                                SendGoods(true, orderId);
                            }
                            break;
                        case Yodo1U3dConstants.PayEvent.PayCannel:
                            OnPurchase(false, productId2, orderId, FailReason.Cannel);
                            break;
                        case Yodo1U3dConstants.PayEvent.PayFail:
                            OnPurchase(false, productId2, orderId, FailReason.Fail);
                            break;
                        case Yodo1U3dConstants.PayEvent.PayVerifyFail:
                            OnPurchase(false, productId2, orderId, FailReason.OPSVerifyFail);
                            break;
                        case Yodo1U3dConstants.PayEvent.PayCustomCode:
                            OnPurchase(false, productId2, orderId, FailReason.CustomCode);
                            break;
                    }
                });

                Yodo1U3dPayment.Purchase(productId);
            }

            /// <summary>
            /// Returns true only for a cached non-consumable already marked in PlayerPrefs.
            /// Otherwise it returns false and, when autoMark is set, writes the mark and saves.
            /// Uncached products throw inside the try, so they return false without a mark.
            /// Consumables never return true.
            /// </summary>
            private static bool CheckPurchasedNonConsumables(string productId, bool autoMark = true)
            {
                try
                {
                    Yodo1U3dProductData info = m_productsData[productId];
                    if (info.ProductType == Yodo1U3dProductData.Yodo1U3dProductType.NONCONSUMABLE)
                    {
                        // Example: product id "gold" gives the key "VeldeDex_NonConsumables_gold";
                        // only the key's presence is checked, not its value.
                        string markKey = "VeldeDex_NonConsumables_" + info.ProductId;
                        if (PlayerPrefs.HasKey(markKey))
                        {
                            return true;
                        }
                        else if (autoMark)
                        {
                            PlayerPrefs.SetInt(markKey, 1);
                            PlayerPrefs.Save();
                        }
                    }
                }
                catch { }

                return false;
            }

            /// <summary>
            /// Example: a product named Coins with id c1, type CONSUMABLE and display 6.00 gives
            /// "Coins(c1, CONSUMABLE) 6.00".
            /// </summary>
            private static string ProductToString(Yodo1U3dProductData product)
            {
                return string.Format("{0}({1}, {2}) {3}", product.ProductName, product.ProductId, product.ProductType, product.PriceDisplay);
            }
        }
        #endregion

        #region ===== Analytics

        public class Analytics
        {

            /// <summary>
            /// Before init it logs a warning and sends nothing. Otherwise the same id and
            /// parameters go to three analytics calls in order. An exception from any of them is
            /// caught and logged, and the calls after it in that order are skipped.
            /// </summary>
            public static void Event(string eventId, Dictionary<string, string> value = null)
            {
                try
                {
                    if (!m_inited)
                    {
                        Warning("Run VeldeDex.InitSDK() first");
                        return;
                    }

                    Yodo1U3dAnalytics.customEvent(eventId, value);
                    Yodo1U3dAnalytics.customEventAppsflyer(eventId, value);
                    Yodo1U3dAnalytics.customEventSwrve(eventId, value);
                }
                catch (Exception)
                {
                    Warning("CustomEvent : Error {0}, {1}", eventId, value);
                }
            }
        }
        #endregion

        #region ===== Params

        public class Params
        {
            /// <summary>
            /// Before init it returns defaultValue with a warning. Otherwise it reads the online
            /// parameter with that default.
            /// </summary>
            public static string GetParam(string key, string defaultValue = "")
            {
                if (!m_inited)
                {
                    Warning("Run VeldeDex.InitSDK() first");

                    return defaultValue;
                }

                return Yodo1U3dUtils.StringParams(key, defaultValue);
            }

            /// <summary>
            /// The text is lowercased first, and "on" or "yes" means true. Otherwise an integer is
            /// parsed, and any non-zero value is true. Examples: "YES" is true, "0" is false, and
            /// "true" or "off" fail the integer parse and return defaultValue. A missing parameter
            /// reads as an empty string and also returns defaultValue.
            /// </summary>
            public static bool GetParamBool(string key, bool defaultValue = false)
            {
                string stringValue = GetParam(key).ToLower();
                if (stringValue == "on" || stringValue == "yes")
                {
                    return true;
                }

                int intValue = 0;
                if (!int.TryParse(stringValue, out intValue))
                {
                    return defaultValue;
                }

                return intValue != 0;
            }

            /// <summary>
            /// GetParam is called without the default, so a missing parameter reads as an empty
            /// string, fails the parse and returns defaultValue. Example: "12" gives 12, while
            /// "1.5" returns defaultValue.
            /// </summary>
            public static int GetParamInt(string key, int defaultValue = 0)
            {
                int value = 0;
                if (!int.TryParse(GetParam(key), out value))
                {
                    return defaultValue;
                }
                return value;
            }

            public static long GetParamLong(string key, long defaultValue = 0)
            {
                long value = 0;
                if (!long.TryParse(GetParam(key), out value))
                {
                    return defaultValue;
                }
                return value;
            }

            /// <summary>
            /// float.TryParse without a culture argument uses the current culture, so the decimal
            /// separator it expects depends on the device settings; the same holds for
            /// GetParamDouble.
            /// </summary>
            public static float GetParamFloat(string key, float defaultValue = 0)
            {
                float value = 0;
                if (!float.TryParse(GetParam(key), out value))
                {
                    return defaultValue;
                }
                return value;
            }

            public static double GetParamDouble(string key, double defaultValue = 0)
            {
                double value = 0;
                if (!double.TryParse(GetParam(key), out value))
                {
                    return defaultValue;
                }
                return value;
            }

            /// <summary>
            /// TryParse overwrites the initial DateTime.Now in every case. Parsing follows the
            /// current culture. A failed or missing value returns defaultValue, which is
            /// DateTime.MinValue when none is given.
            /// </summary>
            public static DateTime GetParamDateTime(string key, DateTime defaultValue = default(DateTime))
            {
                DateTime value = DateTime.Now;
                if (!DateTime.TryParse(GetParam(key), out value))
                {
                    return defaultValue;
                }
                return value;
            }
        }
        #endregion

        #region ===== Util

        /// <summary>
        /// Returns the prefix plus the formatted text. If AppendFormat throws, the raw format text,
        /// a line break and each argument preceded by ", " are appended instead. Example: prefix
        /// "[X] ", format "{1}" and one argument "a" give "[X] {1}", a line break, then ", a".
        /// </summary>
        private static string Format(string prefix, string logFormat, params object[] args)
        {
            StringBuilder sb = new StringBuilder(prefix);
            try
            {
                sb.AppendFormat(logFormat, args);
            }
            catch
            {
                sb.Append(logFormat);
                sb.AppendLine();
                foreach (object obj in args)
                {
                    sb.Append(", ");
                    sb.Append(obj);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Attached to the SDK host object by InitSDK; Quit points the SDK exit flow at its
        /// OnExitCallback.
        /// </summary>
        private class VeldeDexReceiver : MonoBehaviour
        {
            public Action<bool> m_onExitCallback;
            public void OnExitCallback(string msg)
            {
                Log("OnExitCallback : {0}" + msg);

                // The exit result is parsed as a JSON object. Only a "code" entry that parses as
                // the integer 1 means quitting; a missing key, a non-numeric value or a null parse
                // keeps hasExit false.
                Dictionary<string, object> json = (Dictionary<string, object>)Yodo1JSON.JSONObject.Deserialize(msg);

                bool hasExit = false;

                if (json != null && json.ContainsKey("code"))
                {
                    int code = 0;
                    if (int.TryParse(json["code"].ToString(), out code))
                    {
                        hasExit = code == 1;
                    }
                }

                // Exceptions from the callback are caught and logged, so the quit decision below
                // still runs.
                if(m_onExitCallback!=null){
                    try
                    {
                        m_onExitCallback(false);
                    }
                    catch (Exception e)
                    {
                        Warning("OnExitCallback Error :\n{0}", e.StackTrace);
                    }
                }

                Debug.Log("exit result:" + hasExit);

                if(hasExit){
                    Application.Quit();
                }

            }
        }

        /// <summary>
        /// Runs the action on a coroutine of the SDK instance after yielding yieldReturn. Null
        /// waits until the next frame, and a WaitForSecondsRealtime waits that many real seconds.
        /// Throws when the SDK instance does not exist yet, which is the case before InitSDK.
        /// </summary>
        private static void Delay(Action delayCallback, object yieldReturn = null)
        {
            if (Yodo1U3dSDK.Instance == null)
            {
                throw (new Exception("Run VeldeDex.InitSDK() first"));
            }

            Yodo1U3dSDK.Instance.StartCoroutine(CR_Delay(delayCallback, yieldReturn));
        }

        /// <summary>
        /// Exceptions from the action are logged with their stack trace, so the coroutine ends
        /// normally instead of passing the error to Unity.
        /// </summary>
        private static System.Collections.IEnumerator CR_Delay(Action delayCallback, object yieldReturn = null)
        {
            yield return yieldReturn;

            if (delayCallback != null)
            {
                try
                {
                    delayCallback();
                }
                catch (Exception e)
                {
                    Warning("Delay Call Fail : \n{0}", e.StackTrace);
                }
            }
        }

        /// <summary>
        /// Writes the prefixed message to the Unity console and also hands it to the game's log
        /// delegate when one is set; Warning and Error below follow the same pattern with their own
        /// prefix and console level.
        /// </summary>
        private static void Log(string logFormat, params object[] args)
        {
            var message = Format("[VeldeDex] ", logFormat, args);
            Debug.Log(message);

            if (m_logDelegate != null)
            {
                m_logDelegate(message);
            }
        }

        private static void Warning(string logFormat, params object[] args)
        {
            var message = Format("[VeldeDex_Warning] ", logFormat, args);
            Debug.LogWarning(message);

            if (m_logDelegate != null)
            {
                m_logDelegate(message);
            }
        }

        private static void Error(string logFormat, params object[] args)
        {
            var message = Format("[VeldeDex_Error] ", logFormat, args);
            Debug.LogError(message);

            if (m_logDelegate != null)
            {
                m_logDelegate(message);
            }
        }

        /// <summary>
        /// The delegate receives CheckAgreement as read at call time. If it throws, the error is
        /// logged and the delegate is unregistered, so it is not called again until
        /// SetAgreementChangeDelegate registers one.
        /// </summary>
        private static void OnAgreementChange(bool value)
        {
            if (m_agreementChangeDelegate != null)
            {
                try
                {
                    m_agreementChangeDelegate(CheckAgreement);
                }
                catch (Exception e)
                {
                    Warning("OnAgreementChange Error :\n{0}", e.StackTrace);
                    m_agreementChangeDelegate = null;
                }
            }
        }

        /// <summary>
        /// Takes the SDK's terms and privacy links first, and falls back per link to a fixed URL
        /// when the SDK returns nothing. The bundle id is checked for one substring before the
        /// system language. Then it asks the SDK asynchronously whether the agreement changed.
        /// </summary>
        private static void GetPrivacyAndTerms()
        {
            // Lowercased so the substring test below ignores case in the bundle id.
            string bundleId = Application.identifier.ToLower();

            m_termsURL = Yodo1U3dUtils.getTermsLink();
            m_privacyUrl = Yodo1U3dUtils.getPolicyLink();
            if (string.IsNullOrEmpty(m_termsURL))
            {
                if (bundleId.Contains("syletro"))
                {
                    m_termsURL = "https://www.studio.example/terms/";
                }
                else
                {
                    // Both Chinese system languages share one terms link, Japanese has its own,
                    // and every other language gets the default link.
                    switch (Application.systemLanguage)
                    {
                        case SystemLanguage.Chinese:
                        case SystemLanguage.ChineseSimplified:
                            m_termsURL = "https://www.publisher.example/cn/user_agreement/";
                            break;
                        case SystemLanguage.Japanese:
                            m_termsURL = "https://www.publisher.example/en/jpn-terms-of-use/";
                            break;
                        default:
                            m_termsURL = "https://www.publisher.example/en/terms/";
                            break;
                    }
                }
            }

            if (string.IsNullOrEmpty(m_privacyUrl))
            {
                if (bundleId.Contains("syletro"))
                {
                    m_privacyUrl = "https://www.studio.example/privacy/";
                }
                else
                {
                    // Privacy links have no Japanese case, so Japanese falls to the default
                    // privacy link.
                    switch (Application.systemLanguage)
                    {
                        case SystemLanguage.Chinese:
                        case SystemLanguage.ChineseSimplified:
                            m_privacyUrl = "https://www.publisher.example/cn/privacy_policy/";
                            break;
                        default:
                            m_privacyUrl = "https://home.publisher.example/privacy-policy/";
                            break;
                    }
                }
            }

            Yodo1U3dSDK.QueryUserAgreementAndPrivacyInfo((isUpdate, ageLimit, termsUrl, privacyUrl) =>
            {
                // On an update, the links switch to the new ones and the stored acceptance is
                // reset to false, which also withdraws ads consent. The agreement delegate is
                // told, and the next Login fails with Agreement until the player accepts again.
                if (isUpdate)
                {
                    Log("QueryUserAgreementAndPrivacyInfo : Agreement Updated");
                    m_termsURL = termsUrl;
                    m_privacyUrl = privacyUrl;
                    CheckAgreement = false;
                    OnAgreementChange(CheckAgreement);
                }
            });
        }
        #endregion
    }
}
