// Stand-in for Unity (UnityEngine): AnimationCurve, Keyframe, WrapMode (Hermite evaluation like Unity).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    [Serializable]
    public struct Keyframe
    {
        /// <summary>
        /// Only time, value and the two tangents are kept. Unity's Keyframe also has inWeight,
        /// outWeight and weightedMode, so weighted tangents cannot be set or evaluated in this
        /// stub.
        /// </summary>
        public float time, value, inTangent, outTangent;

        public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = 0f; outTangent = 0f; }
        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
        }
    }

    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] Keyframe[] m_Keys;
        [SerializeField] WrapMode m_PreWrapMode = WrapMode.ClampForever;
        [SerializeField] WrapMode m_PostWrapMode = WrapMode.ClampForever;

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
        public AnimationCurve() { m_Keys = new Keyframe[0]; }

        public Keyframe[] keys
        {
            get => (Keyframe[])Keys.Clone();
            set { m_Keys = value == null ? new Keyframe[0] : (Keyframe[])value.Clone(); Array.Sort(m_Keys, (a, b) => a.time.CompareTo(b.time)); }
        }
        Keyframe[] Keys => m_Keys ??= new Keyframe[0];
        public Keyframe this[int index] => Keys[index];
        public int length => Keys.Length;
        public WrapMode preWrapMode { get => m_PreWrapMode; set => m_PreWrapMode = value; }
        public WrapMode postWrapMode { get => m_PostWrapMode; set => m_PostWrapMode = value; }

        public float Evaluate(float time)
        {
            Keyframe[] k = Keys;
            if (k.Length == 0) return 0f;
            if (k.Length == 1) return k[0].value;
            float begin = k[0].time, end = k[k.Length - 1].time, span = end - begin;
            if (time < begin) time = Wrap(time, begin, span, m_PreWrapMode);
            else if (time > end) time = Wrap(time, begin, span, m_PostWrapMode);
            if (time <= begin) return k[0].value;
            if (time >= end) return k[k.Length - 1].value;
            int i = 0;
            while (k[i + 1].time < time) i++;
            Keyframe a = k[i], b = k[i + 1];
            float dt = b.time - a.time;
            if (dt <= 0f) return b.value;
            if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
            float t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
            return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * a.outTangent * dt
                 + (t3 - t2) * b.inTangent * dt + (-2f * t3 + 3f * t2) * b.value;
        }

        static float Wrap(float time, float begin, float span, WrapMode mode)
        {
            if (span <= 0f) return begin;
            if (mode == WrapMode.Loop) return Mathf.Repeat(time - begin, span) + begin;
            if (mode == WrapMode.PingPong) return Mathf.PingPong(time - begin, span) + begin;
            return time;
        }

        public int AddKey(float time, float value)
        {
            int i = AddKey(new Keyframe(time, value));
            if (i >= 0) SmoothTangent(i);
            return i;
        }
        public int AddKey(Keyframe key)
        {
            var list = new List<Keyframe>(Keys);
            if (list.Exists(k => k.time == key.time)) return -1;
            int i = 0;
            while (i < list.Count && list[i].time < key.time) i++;
            list.Insert(i, key);
            m_Keys = list.ToArray();
            return i;
        }
        public int MoveKey(int index, Keyframe key)
        {
            float oldTime = Keys[index].time;
            RemoveKey(index);
            int i = AddKey(key);
            if (i < 0) { key.time = oldTime; i = AddKey(key); }
            return i;
        }
        public void RemoveKey(int index) { var list = new List<Keyframe>(Keys); list.RemoveAt(index); m_Keys = list.ToArray(); }

        void SmoothTangent(int i)
        {
            Keyframe[] k = m_Keys;
            if (k.Length < 2) return;
            float m;
            if (i == 0) m = (k[1].value - k[0].value) / (k[1].time - k[0].time);
            else if (i == k.Length - 1) m = (k[i].value - k[i - 1].value) / (k[i].time - k[i - 1].time);
            else m = 0.5f * ((k[i].value - k[i - 1].value) / (k[i].time - k[i - 1].time) + (k[i + 1].value - k[i].value) / (k[i + 1].time - k[i].time));
            k[i].inTangent = k[i].outTangent = m;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
            float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
        }
        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
        }
        public static AnimationCurve Constant(float timeStart, float timeEnd, float value) => Linear(timeStart, value, timeEnd, value);
    }
}
