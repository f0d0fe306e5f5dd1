// Stand-in for Unity (UnityEngine): UnityEvent/UnityAction, Assertions, Profiler, Analytics, RemoteSettings, UnityException, Event, Display.
using System;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class UnityEvent
    {
        [NonSerialized] UnityAction m_Calls;
        public void AddListener(UnityAction call) => m_Calls += call;
        public void RemoveListener(UnityAction call) => m_Calls -= call;
        public void RemoveAllListeners() => m_Calls = null;
        public void Invoke() => m_Calls?.Invoke();
    }
}

namespace UnityEngine.Assertions
{
    public static class Assert
    {
        public static void IsTrue(bool condition, string message = null) { if (!condition) Fail("Value was False", message); }
        public static void IsNotNull(object value, string message = null) { if (IsNullish(value)) Fail("Value was Null", message); }
        public static void AreEqual<T>(T expected, T actual, string message = null)
        {
            if (!Equals(expected, actual)) Fail("Values are not equal. Expected: " + expected + " == " + actual, message);
        }
        static bool IsNullish(object v) => v is Object o ? o == null : v == null;
        static void Fail(string what, string message) => Debug.LogAssertion("Assertion failed. " + what + (message == null ? "" : "\n" + message));
    }
}

namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        /// <summary>
        /// Does nothing here, so no sample reaches any profiler; in Unity, BeginSample and
        /// EndSample mark a named profiler sample.
        /// </summary>
        public static void BeginSample(string name) { }
        public static void EndSample() { }
    }
}

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        /// <summary>
        /// Sends nothing and returns void here, whereas Unity's CustomEvent sends the event to
        /// Unity Analytics and returns an AnalyticsResult.
        /// </summary>
        public static void CustomEvent(string customEventName) { }
    }
}

namespace UnityEngine
{
    public static class RemoteSettings
    {
        // No remote settings service: nothing to fetch.
        public static void ForceUpdate() { }
    }
}

namespace UnityEngine
{
    public class UnityException : Exception
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
    }

    // IMGUI event: only exists while GUI code runs, and nothing is drawn here, so current is null (as outside OnGUI in Unity).
    public sealed class Event
    {
        public static Event current => null;
        public bool shift, control, command, alt;
        public Vector2 mousePosition;
    }

    // One display: the screen.
    public sealed class Display
    {
        public static Display[] displays { get; } = { new Display() };
        public bool active => true;
    }
}
