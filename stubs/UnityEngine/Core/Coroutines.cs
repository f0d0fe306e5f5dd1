// Stand-in for Unity (UnityEngine): coroutines, yield instructions, AsyncOperation and Invoke scheduling.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        double m_Until = -1;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (m_Until < 0) m_Until = Time.s_Unscaled + waitTime;
                bool wait = Time.s_Unscaled + 1e-6 < m_Until;
                if (!wait) m_Until = -1;
                return wait;
            }
        }
        public override void Reset() => m_Until = -1;
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => !m_Predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => m_Predicate();
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal string m_MethodName;
        internal bool m_Done;
        internal int m_Phase, m_ReadyFrame;
        internal long m_YieldPass;
        internal Func<bool> m_Wait;
        internal Coroutine m_Child, m_Waiter;
        internal Coroutine() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool m_Done;
        internal float m_Progress;
        Action<AsyncOperation> m_Completed;
        public bool isDone => m_Done;
        public float progress => m_Progress;
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        public event Action<AsyncOperation> completed
        {
            add { if (m_Done) value(this); else m_Completed += value; }
            remove { m_Completed -= value; }
        }
        internal void Complete()
        {
            m_Done = true;
            m_Progress = 1f;
            var c = m_Completed;
            m_Completed = null;
            try { c?.Invoke(this); } catch (Exception e) { Debug.LogException(e); }
        }
    }

    public static partial class Engine
    {
        const int PhaseUpdate = 0, PhaseFixed = 1, PhaseEnd = 2;
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static long s_Pass;

        sealed class InvokeEntry { public MonoBehaviour owner; public string name; public double due; public float repeat; public bool dead; }
        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) { Debug.LogError("Coroutine couldn't be started: routine is null"); return null; }
            if (owner.m_Destroyed || owner.m_GameObject.m_IsAsset || !owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            return Launch(owner, routine, methodName);
        }

        static Coroutine Launch(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var co = new Coroutine { m_Owner = owner, m_Routine = routine, m_MethodName = methodName };
            s_Coroutines.Add(co);
            Advance(co);
            return co;
        }

        // Runs the routine to its next yield and works out what it waits for.
        static void Advance(Coroutine co)
        {
            object cur;
            try
            {
                if (!co.m_Routine.MoveNext()) { Finish(co); return; }
                cur = co.m_Routine.Current;
            }
            catch (Exception e) { Debug.LogException(e, co.m_Owner); Finish(co); return; }
            if (co.m_Done) return;
            co.m_Phase = PhaseUpdate;
            co.m_ReadyFrame = Time.frameCount + 1;
            co.m_YieldPass = s_Pass;
            co.m_Wait = null;
            switch (cur)
            {
                case WaitForSeconds w:
                    double until = Time.s_Time + w.m_Seconds;
                    co.m_Wait = () => Time.s_Time + 1e-6 >= until;
                    break;
                case WaitForFixedUpdate _: co.m_Phase = PhaseFixed; break;
                case WaitForEndOfFrame _: co.m_Phase = PhaseEnd; break;
                case CustomYieldInstruction c:
                    if (c.keepWaiting) co.m_Wait = () => !c.keepWaiting;
                    break;
                case Coroutine other:
                    if (!other.m_Done) { other.m_Waiter = co; co.m_Wait = () => other.m_Done; }
                    break;
                case IEnumerator e:
                    var child = Launch(co.m_Owner, e, null);
                    if (!child.m_Done) { co.m_Child = child; child.m_Waiter = co; co.m_Wait = () => child.m_Done; }
                    break;
                case AsyncOperation op:
                    if (!op.isDone) co.m_Wait = () => op.isDone;
                    break;
            }
        }

        static void Finish(Coroutine co)
        {
            co.m_Done = true;
            var w = co.m_Waiter;
            co.m_Waiter = null;
            if (w != null && !w.m_Done && w.m_Wait != null && OwnerLive(w)) { w.m_Wait = null; Advance(w); }
        }

        static bool OwnerLive(Coroutine co) => !co.m_Owner.m_Destroyed && co.m_Owner.m_GameObject.activeInHierarchy;

        static void RunCoroutines(int phase)
        {
            s_Pass++;
            foreach (var co in s_Coroutines.ToArray())
            {
                if (co.m_Done || co.m_Phase != phase) continue;
                if (phase == PhaseUpdate ? co.m_ReadyFrame > Time.frameCount : co.m_YieldPass >= s_Pass) continue;
                if (!OwnerLive(co)) continue;
                if (co.m_Wait != null)
                {
                    bool ready;
                    try { ready = co.m_Wait(); }
                    catch (Exception e) { Debug.LogException(e, co.m_Owner); co.m_Done = true; continue; }
                    if (!ready) continue;
                }
                Advance(co);
            }
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (var co in s_Coroutines)
                if ((object)co.m_Owner == owner && !co.m_Done && (match == null || match(co))) Stop(co);
        }

        static void Stop(Coroutine co)
        {
            co.m_Done = true;
            if (co.m_Child != null) Stop(co.m_Child);
        }

        internal static void AddInvoke(MonoBehaviour owner, string name, float time, float repeat)
        {
            if (!owner.m_Destroyed) s_Invokes.Add(new InvokeEntry { owner = owner, name = name, due = Time.s_Time + time, repeat = repeat });
        }

        static void RunInvokes()
        {
            foreach (var e in s_Invokes.ToArray())
            {
                if (e.dead) continue;
                if (e.owner.m_Destroyed) { e.dead = true; continue; }
                if (Time.s_Time + 1e-6 < e.due) continue;
                // A repeat of zero or less runs only once here, whereas Unity's InvokeRepeating
                // throws for rates that small.
                if (e.repeat > 0f) e.due += e.repeat; else e.dead = true;
                var m = Messages.Find(e.owner.GetType(), e.name, 0);
                if (m == null)
                {
                    Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.name + " couldn't be called.");
                    e.dead = true;
                }
                else Messages.Call(e.owner, m);
            }
        }

        internal static void CancelInvoke(MonoBehaviour owner, string name)
        {
            foreach (var e in s_Invokes) if ((object)e.owner == owner && (name == null || e.name == name)) e.dead = true;
        }

        internal static bool IsInvoking(MonoBehaviour owner, string name) =>
            s_Invokes.Exists(e => !e.dead && (object)e.owner == owner && (name == null || e.name == name));
    }
}
