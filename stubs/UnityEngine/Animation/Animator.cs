// Stand-in for Unity (UnityEngine): Animator state machine (layers, states, cross-fades, parameters, StateMachineBehaviours).
using System;
using System.Collections.Generic;
using System.Text;
using State = UnityEngine.AnimatorControllerStandIn.State;

namespace UnityEngine
{
    public enum AnimatorUpdateMode { Normal = 0, AnimatePhysics = 1, UnscaledTime = 2 }
    public enum AnimatorCullingMode { AlwaysAnimate = 0, CullUpdateTransforms = 1, CullCompletely = 2 }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public struct AnimatorStateInfo
    {
        internal int full, shortHash, tag;
        internal float norm, len, spd, mult;
        internal bool lp;

        public int fullPathHash => full;
        public int shortNameHash => shortHash;
        public int nameHash => full;
        public float normalizedTime => norm;
        public float length => len;
        public float speed => spd;
        public float speedMultiplier => mult;
        public int tagHash => tag;
        public bool loop => lp;
        public bool IsName(string name) { int h = Animator.StringToHash(name); return h == full || h == shortHash; }
        public bool IsTag(string tag) => Animator.StringToHash(tag) == this.tag;
    }

    public struct AnimatorClipInfo
    {
        internal AnimationClip c;
        internal float w;
        public AnimationClip clip => c;
        public float weight => w;
    }

    public struct AnimatorTransitionInfo
    {
        internal float norm, dur;
        /// <summary>
        /// These three hashes are always 0 in this stub, whereas Unity returns the hashes of the
        /// transition in progress.
        /// </summary>
        public int fullPathHash => 0;
        public int nameHash => 0;
        public int userNameHash => 0;
        public float normalizedTime => norm;
        public float duration => dur;
    }

    public class Animator : Behaviour, IEngineTick
    {
        RuntimeAnimatorController controller;
        public float speed { get; set; } = 1f;
        public AnimatorUpdateMode updateMode { get; set; }
        public AnimatorCullingMode cullingMode { get; set; }
        public bool applyRootMotion { get; set; }
        public bool stabilizeFeet { get; set; }
        public float feetPivotActive { get; set; }
        public bool logWarnings { get; set; } = true;
        public bool keepAnimatorControllerStateOnDisable { get; set; }

        [NonSerialized] Run run;
        [NonSerialized] bool evaluating;
        [NonSerialized] bool queued;
        [NonSerialized] float queuedDelta;

        sealed class StateRun
        {
            public State def;
            public float time;
            public bool entered;
        }

        sealed class Request
        {
            public State target;
            public float offset, duration;
            public bool fixedOffset, fixedDuration, fade;
        }

        sealed class LayerRun
        {
            public AnimatorControllerStandIn.Layer def;
            public StateRun cur, next;
            public float fadeDuration, fadeElapsed, fadeGiven, weight;
            public Request pending;
        }

        sealed class Param
        {
            public AnimatorControllerParameter def;
            public float f;
            public int i;
            public bool b;
        }

        sealed class Run
        {
            public RuntimeAnimatorController source;
            public AnimatorControllerStandIn def;
            public LayerRun[] layers;
            public readonly Dictionary<int, Param> pars = new Dictionary<int, Param>();
            public readonly Dictionary<State, StateMachineBehaviour[]> behaviours = new Dictionary<State, StateMachineBehaviour[]>();
        }

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => controller;
            set { if (controller != value) { controller = value; run = null; } }
        }

        public bool isInitialized => controller != null && (run != null || isActiveAndEnabled);
        public int layerCount => Get()?.layers.Length ?? 0;
        public AnimatorControllerParameter[] parameters => Get()?.def.parameters.ToArray() ?? new AnimatorControllerParameter[0];
        public int parameterCount => Get()?.def.parameters.Count ?? 0;

        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320u & (uint)-(int)(crc & 1));
            }
            return (int)~crc;
        }

        Run Get()
        {
            if (run != null && run.source == controller) return run;
            run = null;
            var def = controller?.Definition;
            if (def == null) return null;
            var r = new Run { source = controller, def = def, layers = new LayerRun[def.layers.Count] };
            for (int i = 0; i < r.layers.Length; i++)
            {
                var l = def.layers[i];
                r.layers[i] = new LayerRun { def = l, weight = i == 0 ? 1f : l.defaultWeight };
                if (l.defaultState != null) r.layers[i].cur = new StateRun { def = l.defaultState };
            }
            foreach (var p in def.parameters)
                r.pars[StringToHash(p.name)] = new Param { def = p, f = p.defaultFloat, i = p.defaultInt, b = p.defaultBool };
            return run = r;
        }

        public void Rebind() { run = null; Get(); }

        void OnDisable() { if (!keepAnimatorControllerStateOnDisable) run = null; }

        void IEngineTick.EngineTick()
        {
            if (Get() == null) return;
            // AnimatePhysics is treated like Normal here, stepping by Time.deltaTime on the engine
            // tick. Unity advances such an Animator in the physics update by the fixed time step.
            Update(updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime);
        }

        public void Update(float deltaTime)
        {
            if (evaluating) { queuedDelta = queued ? queuedDelta + deltaTime : deltaTime; queued = true; return; }
            evaluating = true;
            try
            {
                Evaluate(deltaTime);
                for (int guard = 0; queued && guard < 8; guard++)
                {
                    queued = false;
                    Evaluate(queuedDelta);
                }
            }
            finally { evaluating = false; queued = false; }
        }

        /// <summary>
        /// Only state times, cross-fades, transitions, clip events and behaviour callbacks are run.
        /// Unlike Unity, no clip values are written to the GameObject, and applyRootMotion,
        /// cullingMode, stabilizeFeet and feetPivotActive are stored but never read here.
        /// </summary>
        void Evaluate(float dt)
        {
            var r = Get();
            if (r == null) return;
            for (int li = 0; li < r.layers.Length && run == r; li++)
            {
                var L = r.layers[li];
                if (L.pending != null) { var q = L.pending; L.pending = null; Apply(r, L, li, q); }
                if (L.cur == null) continue;
                if (!L.cur.entered) Enter(r, L.cur, li);
                float step = dt * speed;
                Advance(r, L.cur, step * EffectiveSpeed(r, L.cur.def));
                if (L.next != null)
                {
                    Advance(r, L.next, step * EffectiveSpeed(r, L.next.def));
                    L.fadeElapsed += Mathf.Abs(step);
                    if (L.fadeElapsed >= L.fadeDuration) { var old = L.cur; L.cur = L.next; L.next = null; Exit(r, old, li); }
                }
                if (run != r) return;
                if (L.next == null && TakeTransition(r, L, li) && run != r) return;
                Call(r, L.cur, li, 1);
                if (L.next != null) Call(r, L.next, li, 1);
            }
        }

        bool TakeTransition(Run r, LayerRun L, int li)
        {
            foreach (var t in L.def.anyState)
                if (t.to != L.cur.def && Met(r, t, L.cur)) return Take(r, L, li, t);
            foreach (var t in L.cur.def.transitions)
                if (Met(r, t, L.cur)) return Take(r, L, li, t);
            return false;
        }

        /// <summary>
        /// A condition can only test a bool or trigger parameter, or its negation with a leading
        /// '!'. Unlike Unity, there are no float or int comparisons for transitions.
        /// </summary>
        bool Met(Run r, AnimatorControllerStandIn.Transition t, StateRun s)
        {
            if (t.exitTime >= 0f && Info(r, s).normalizedTime < t.exitTime) return false;
            if (t.condition == null) return t.exitTime >= 0f;
            if (t.condition[0] == '!') return r.pars.TryGetValue(StringToHash(t.condition.Substring(1)), out var n) && !n.b;
            return r.pars.TryGetValue(StringToHash(t.condition), out var p) && p.b;
        }

        bool Take(Run r, LayerRun L, int li, AnimatorControllerStandIn.Transition t)
        {
            if (t.condition != null && r.pars.TryGetValue(StringToHash(t.condition), out var p) && p.def.type == AnimatorControllerParameterType.Trigger) p.b = false;
            Apply(r, L, li, new Request { target = t.to, offset = 0f, duration = t.duration, fixedDuration = true, fade = true });
            return true;
        }

        void Apply(Run r, LayerRun L, int li, Request q)
        {
            bool keepTime = float.IsNegativeInfinity(q.offset);
            if (L.cur != null && L.cur.def == q.target && L.next == null && keepTime) return;
            float len = ClipLength(r, q.target);
            float start = keepTime ? 0f : q.fixedOffset ? q.offset : q.offset * len;
            if (q.fade && q.duration > 0f && L.cur != null)
            {
                if (L.next != null) { var old = L.cur; L.cur = L.next; L.next = null; Exit(r, old, li); }
                if (L.cur.def == q.target && keepTime) return;
                L.fadeGiven = q.duration;
                L.fadeDuration = q.fixedDuration ? q.duration : q.duration * StateLength(r, L.cur.def);
                L.fadeElapsed = 0f;
                L.next = new StateRun { def = q.target, time = start };
                Enter(r, L.next, li);
                return;
            }
            if (keepTime && L.cur != null && L.next != null && L.next.def == q.target) start = L.next.time;
            if (L.next != null) { var n = L.next; L.next = null; Exit(r, n, li); }
            if (L.cur != null) Exit(r, L.cur, li);
            L.cur = new StateRun { def = q.target, time = start };
            Enter(r, L.cur, li);
        }

        void Enter(Run r, StateRun s, int li) { s.entered = true; Call(r, s, li, 0); }
        void Exit(Run r, StateRun s, int li) { if (s.entered) Call(r, s, li, 2); }

        void Call(Run r, StateRun s, int li, int kind)
        {
            var bs = Behaviours(r, s.def);
            if (bs.Length == 0) return;
            var info = Info(r, s);
            foreach (var b in bs)
            {
                if (run != r) return;
                if (kind == 0) b.OnStateEnter(this, info, li);
                else if (kind == 1) b.OnStateUpdate(this, info, li);
                else b.OnStateExit(this, info, li);
            }
        }

        StateMachineBehaviour[] Behaviours(Run r, State s)
        {
            if (!r.behaviours.TryGetValue(s, out var bs))
            {
                bs = new StateMachineBehaviour[s.behaviours.Count];
                for (int i = 0; i < bs.Length; i++) bs[i] = s.behaviours[i]();
                r.behaviours[s] = bs;
            }
            return bs;
        }

        float ClipLength(Run r, State s) => r.source.Resolve(s.clip)?.length ?? 1f;

        float Multiplier(Run r, State s) => string.IsNullOrEmpty(s.speedParameter) ? 1f
            : r.pars.TryGetValue(StringToHash(s.speedParameter), out var p) ? p.f : 1f;

        float EffectiveSpeed(Run r, State s) => s.speed * Multiplier(r, s);

        float StateLength(Run r, State s)
        {
            float len = ClipLength(r, s), sp = Mathf.Abs(EffectiveSpeed(r, s));
            return sp > 0f ? len / sp : len;
        }

        AnimatorStateInfo Info(Run r, StateRun s)
        {
            var clip = r.source.Resolve(s.def.clip);
            float len = clip?.length ?? 1f;
            return new AnimatorStateInfo
            {
                full = s.def.fullPathHash, shortHash = s.def.shortNameHash, tag = StringToHash(s.def.tag ?? ""),
                norm = len > 0f ? s.time / len : 1f, len = StateLength(r, s.def), spd = s.def.speed,
                mult = Multiplier(r, s.def), lp = clip != null && clip.isLooping
            };
        }

        LayerRun Layer(int layer)
        {
            var r = Get();
            return r != null && layer >= 0 && layer < r.layers.Length ? r.layers[layer] : null;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            var L = Layer(layerIndex);
            return L?.cur != null ? Info(run, L.cur) : default;
        }

        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex)
        {
            var L = Layer(layerIndex);
            return L?.next != null ? Info(run, L.next) : default;
        }

        public bool IsInTransition(int layerIndex) => Layer(layerIndex)?.next != null;

        public AnimatorTransitionInfo GetAnimatorTransitionInfo(int layerIndex)
        {
            var L = Layer(layerIndex);
            if (L?.next == null) return default;
            return new AnimatorTransitionInfo { norm = L.fadeDuration > 0f ? L.fadeElapsed / L.fadeDuration : 1f, dur = L.fadeGiven };
        }

        float FadeWeight(LayerRun L) => L.next == null ? 0f : L.fadeDuration > 0f ? Mathf.Clamp01(L.fadeElapsed / L.fadeDuration) : 1f;

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            var L = Layer(layerIndex);
            var clip = L?.cur != null ? run.source.Resolve(L.cur.def.clip) : null;
            // Each state holds a single clip here, so at most one entry is returned. Unity returns
            // one entry per contributing clip, for example for each clip of a blend tree.
            return clip == null ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo { c = clip, w = 1f - FadeWeight(L) } };
        }

        public AnimatorClipInfo[] GetNextAnimatorClipInfo(int layerIndex)
        {
            var L = Layer(layerIndex);
            var clip = L?.next != null ? run.source.Resolve(L.next.def.clip) : null;
            return clip == null ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo { c = clip, w = FadeWeight(L) } };
        }

        public bool HasState(int layerIndex, int stateID) => Layer(layerIndex)?.def.Find(stateID) != null;

        public int GetLayerIndex(string layerName)
        {
            var r = Get();
            if (r != null) for (int i = 0; i < r.layers.Length; i++) if (r.layers[i].def.name == layerName) return i;
            return -1;
        }

        public string GetLayerName(int layerIndex) => Layer(layerIndex)?.def.name;
        public float GetLayerWeight(int layerIndex) => Layer(layerIndex)?.weight ?? 0f;

        public void SetLayerWeight(int layerIndex, float weight)
        {
            var L = Layer(layerIndex);
            if (L != null) L.weight = weight;
            else if (run != null) Warn("Invalid Layer Index '" + layerIndex + "'");
        }

        public T GetBehaviour<T>() where T : StateMachineBehaviour
        {
            var all = GetBehaviours<T>();
            return all.Length > 0 ? all[0] : null;
        }

        public T[] GetBehaviours<T>() where T : StateMachineBehaviour
        {
            var list = new List<T>();
            var r = Get();
            if (r != null)
                foreach (var l in r.def.layers)
                    foreach (var s in l.states)
                        foreach (var b in Behaviours(r, s))
                            if (b is T t) list.Add(t);
            return list.ToArray();
        }

        void Goto(int stateHash, int layer, float offset, bool fixedOffset, float duration, bool fixedDuration, bool fade)
        {
            var r = Get();
            if (r == null) return;
            for (int i = 0; i < r.layers.Length; i++)
            {
                if (layer >= 0 && i != layer) continue;
                var s = r.layers[i].def.Find(stateHash);
                if (s == null) continue;
                r.layers[i].pending = new Request
                {
                    target = s, offset = offset, fixedOffset = fixedOffset, duration = duration,
                    fixedDuration = fixedDuration, fade = fade
                };
                return;
            }
            Warn("Animator.GotoState: State could not be found");
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
            => Play(StringToHash(stateName), layer, normalizedTime);
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
            => Goto(stateNameHash, layer, normalizedTime, false, 0f, false, false);
        public void PlayInFixedTime(string stateName, int layer = -1, float fixedTime = float.NegativeInfinity)
            => PlayInFixedTime(StringToHash(stateName), layer, fixedTime);
        public void PlayInFixedTime(int stateNameHash, int layer = -1, float fixedTime = float.NegativeInfinity)
            => Goto(stateNameHash, layer, fixedTime, true, 0f, false, false);

        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity)
            => CrossFade(StringToHash(stateName), normalizedTransitionDuration, layer, normalizedTimeOffset);
        public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity)
            => Goto(stateHashName, layer, normalizedTimeOffset, false, normalizedTransitionDuration, false, true);
        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0f)
            => CrossFadeInFixedTime(StringToHash(stateName), fixedTransitionDuration, layer, fixedTimeOffset);
        public void CrossFadeInFixedTime(int stateHashName, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0f)
            => Goto(stateHashName, layer, fixedTimeOffset, true, fixedTransitionDuration, true, true);

        void Warn(string message) { if (logWarnings) Debug.LogWarning(message); }

        // Moves a state's time on and fires the events of its clip passed in [from, to), each loop of a looping clip.
        void Advance(Run r, StateRun s, float step)
        {
            float from = s.time;
            s.time += step;
            var clip = r.source.Resolve(s.def.clip);
            if (clip == null || clip.events.Length == 0 || step <= 0f) return;
            float len = clip.length;
            int first = clip.isLooping && len > 0f ? Mathf.FloorToInt(from / len) : 0, last = clip.isLooping && len > 0f ? Mathf.FloorToInt(s.time / len) : 0;
            for (int k = first; k <= last; k++)
                foreach (var e in clip.events)
                {
                    float t = e.time + k * len;
                    if (t >= from && t < s.time && run == r) SendEvent(clip, e);
                }
        }

        void SendEvent(AnimationClip clip, AnimationEvent e)
        {
            bool received = false;
            foreach (var script in GetComponents<MonoBehaviour>())
            {
                var m = Messages.Find(script.GetType(), e.functionName, 1) ?? Messages.Find(script.GetType(), e.functionName, 0);
                if (m == null) continue;
                received = true;
                var p = m.GetParameters();
                var t = p.Length == 1 ? p[0].ParameterType : null;
                object arg = t == typeof(int) ? e.intParameter : t == typeof(float) ? e.floatParameter : t == typeof(string) ? e.stringParameter : t == typeof(AnimationEvent) ? e : (object)e.objectReferenceParameter;
                Messages.Call(script, m, t == null ? null : new[] { arg });
            }
            if (!received) Debug.LogError("AnimationEvent '" + e.functionName + "' on animation '" + clip.name + "' has no receiver! Are you missing a component?");
        }

        Param Par(int id, string name, AnimatorControllerParameterType type)
        {
            var r = Get();
            if (r == null) return null;
            if (!r.pars.TryGetValue(id, out var p)) { Warn("Parameter '" + (name ?? "Hash " + id) + "' does not exist."); return null; }
            var t = p.def.type;
            bool boolish = type == AnimatorControllerParameterType.Bool || type == AnimatorControllerParameterType.Trigger;
            bool ok = t == type || (boolish && (t == AnimatorControllerParameterType.Bool || t == AnimatorControllerParameterType.Trigger));
            if (!ok) { Warn("Parameter '" + (name ?? p.def.name) + "' is not a " + type + "."); return null; }
            return p;
        }

        public void SetFloat(string name, float value) => SetFloat(StringToHash(name), value, name);
        public void SetFloat(int id, float value) => SetFloat(id, value, null);
        void SetFloat(int id, float value, string name) { var p = Par(id, name, AnimatorControllerParameterType.Float); if (p != null) p.f = value; }
        public float GetFloat(string name) => Par(StringToHash(name), name, AnimatorControllerParameterType.Float)?.f ?? 0f;
        public float GetFloat(int id) => Par(id, null, AnimatorControllerParameterType.Float)?.f ?? 0f;

        public void SetInteger(string name, int value) => SetInteger(StringToHash(name), value, name);
        public void SetInteger(int id, int value) => SetInteger(id, value, null);
        void SetInteger(int id, int value, string name) { var p = Par(id, name, AnimatorControllerParameterType.Int); if (p != null) p.i = value; }
        public int GetInteger(string name) => Par(StringToHash(name), name, AnimatorControllerParameterType.Int)?.i ?? 0;
        public int GetInteger(int id) => Par(id, null, AnimatorControllerParameterType.Int)?.i ?? 0;

        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value, name);
        public void SetBool(int id, bool value) => SetBool(id, value, null);
        void SetBool(int id, bool value, string name) { var p = Par(id, name, AnimatorControllerParameterType.Bool); if (p != null) p.b = value; }
        public bool GetBool(string name) => Par(StringToHash(name), name, AnimatorControllerParameterType.Bool)?.b ?? false;
        public bool GetBool(int id) => Par(id, null, AnimatorControllerParameterType.Bool)?.b ?? false;

        public void SetTrigger(string name) => SetBool(StringToHash(name), true, name);
        public void SetTrigger(int id) => SetBool(id, true, null);
        public void ResetTrigger(string name) => SetBool(StringToHash(name), false, name);
        public void ResetTrigger(int id) => SetBool(id, false, null);
    }
}
