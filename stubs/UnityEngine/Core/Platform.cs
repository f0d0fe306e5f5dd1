// Stand-in for Unity (UnityEngine): Application, Screen, SystemInfo, QualitySettings and platform enums.
using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
    public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }
    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }
    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
        Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
        Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
        Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        internal static bool s_Focused = true;

        public static bool isPlaying => true;
        public static bool isEditor => Engine.IsEditor;
        /// <summary>
        /// Always true here, whatever Engine.Platform reports, while Unity gives true only on
        /// mobile platforms such as Android and iOS.
        /// </summary>
        public static bool isMobilePlatform => true;
        public static bool isFocused => s_Focused;
        public static RuntimePlatform platform => Engine.Platform;
        public static string version => Engine.Version;
        public static string identifier => "com.syletro.majormayhem";
        public static string productName => "Major Mayhem";
        public static string companyName => "Syletro";
        public static SystemLanguage systemLanguage => Language(CultureInfo.CurrentUICulture);
        public static NetworkReachability internetReachability => Engine.InternetReachability;
        public static string persistentDataPath { get { Directory.CreateDirectory(Engine.DataPath); return Engine.DataPath; } }
        public static string temporaryCachePath => Path.Combine(Engine.DataPath, "cache");
        public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\');
        public static int targetFrameRate { get; set; } = -1;
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.BelowNormal;
        public static bool runInBackground { get; set; }

        /// <summary>
        /// Only logs the URL here; Unity opens it with the system's default handler, such as a
        /// browser.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);
        public static void Quit()
        {
            Debug.Log("Application.Quit");
            Engine.QuitRequested = true;
        }

        internal static void RaiseLog(string message, string stackTrace, LogType type)
        {
            var h = logMessageReceived;
            if (h == null) return;
            try { h(message, stackTrace, type); } catch (Exception) { }
        }

        static SystemLanguage Language(CultureInfo c)
        {
            if (c.TwoLetterISOLanguageName == "zh")
                return c.Name.Contains("Hant") || c.Name.EndsWith("TW") || c.Name.EndsWith("HK") ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
            if (c.Equals(CultureInfo.InvariantCulture) || c.TwoLetterISOLanguageName == "iv") return SystemLanguage.English;
            var english = new CultureInfo(c.TwoLetterISOLanguageName).EnglishName.Split(' ', '(')[0];
            return Enum.TryParse(english, out SystemLanguage lang) ? lang : SystemLanguage.Unknown;
        }
    }

    public struct Resolution
    {
        public int width, height, refreshRate;
        public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
    }

    public static class Screen
    {
        internal static int s_Width = 1920, s_Height = 1080;
        internal static float s_Dpi = 326f;
        public static int width => s_Width;
        public static int height => s_Height;
        public static float dpi => s_Dpi;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static bool fullScreen { get; set; } = true;
        /// <summary>
        /// refreshRate is fixed at 60 here rather than read from the display as in Unity.
        /// </summary>
        public static Resolution currentResolution => new Resolution { width = s_Width, height = s_Height, refreshRate = 60 };
        public static void SetResolution(int width, int height, bool fullscreen) { s_Width = width; s_Height = height; fullScreen = fullscreen; }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// deviceModel through graphicsDeviceName are fixed values here, except processorCount,
        /// which reads the machine; Unity reports the real device for all of them.
        /// </summary>
        public static string deviceModel => "Stand-in Android Device";
        public static string deviceName => "Stand-in";
        public static string operatingSystem => "Android OS 13 / API-33";
        public static int systemMemorySize => 4096;
        public static int graphicsMemorySize => 1024;
        public static int processorCount => Environment.ProcessorCount;
        public static string graphicsDeviceName => "Stand-in GPU";
        /// <summary>
        /// Built here as the lowercase hex MD5 of the full Engine.DataPath, so it changes when that
        /// path changes; Unity derives it from the device.
        /// </summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                var hash = MD5.HashData(Encoding.UTF8.GetBytes(Path.GetFullPath(Engine.DataPath)));
                return Convert.ToHexString(hash).ToLowerInvariant();
            }
        }
    }

    public static class QualitySettings
    {
        static int s_Level = 2;
        // The project's quality levels (ProjectSettings/QualitySettings.asset): Unity's six defaults unless the host sets them.
        internal static string[] s_Names = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
        public static string[] names => (string[])s_Names.Clone();
        public static int GetQualityLevel() => s_Level;
        /// <summary>
        /// Only stores the index, clamped to the names (for example, 9 with the six default names
        /// gives 5); applyExpensiveChanges is ignored and, unlike Unity, no rendering setting
        /// follows the level.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) => s_Level = Mathf.Clamp(index, 0, names.Length - 1);
        public static float resolutionScalingFixedDPIFactor { get; set; } = 1f;
        public static int vSyncCount { get; set; } = 1;
        public static int antiAliasing { get; set; }
    }
}
