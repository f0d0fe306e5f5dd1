// Stand-in for Unity (UnityEngine): AnimationClip, animator controllers (with a host-facing controller builder) and overrides.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        /// <summary>
        /// length and isLooping are plain settable values here. In Unity both are read-only and
        /// come from the clip's curves and loop settings.
        /// </summary>
        public float length { get; set; }
        public float frameRate { get; set; } = 60f;
        public bool isLooping { get; set; }
        public WrapMode wrapMode { get; set; }
        public bool legacy { get; set; }
        public AnimationEvent[] events { get; set; } = new AnimationEvent[0];

        public void AddEvent(AnimationEvent evt) => events = events.Append(evt).OrderBy(e => e.time).ToArray();

        /// <summary>
        /// This is empty in the stub: nothing is sampled and the GameObject is left unchanged.
        /// Unity writes the clip's animated values for the given time onto the object.
        /// </summary>
        public void SampleAnimation(GameObject go, float time) { }
    }

    // An event of a clip: the Animator calls functionName on the scripts of its GameObject when the clip's time passes it.
    public sealed class AnimationEvent
    {
        public string functionName;
        public float time;
        public int intParameter;
        public float floatParameter;
        public string stringParameter;
        public Object objectReferenceParameter;
    }

    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

    public class AnimatorControllerParameter
    {
        public string name;
        public AnimatorControllerParameterType type;
        public float defaultFloat;
        public int defaultInt;
        public bool defaultBool;
        public int nameHash => Animator.StringToHash(name);
    }

    public class RuntimeAnimatorController : Object
    {
        public virtual AnimationClip[] animationClips => Definition == null ? new AnimationClip[0]
            : Definition.layers.SelectMany(l => l.states).Select(s => Resolve(s.clip)).Where(c => c != null).Distinct().ToArray();

        /// <summary>
        /// The base class here has no Definition. A controller that is neither an
        /// AnimatorControllerStandIn nor an override of one therefore reports no clips and gives
        /// the Animator no layers, states or parameters. In Unity, a controller asset carries its
        /// own state machine.
        /// </summary>
        internal virtual AnimatorControllerStandIn Definition => null;
        internal virtual AnimationClip Resolve(AnimationClip clip) => clip;
    }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        readonly Dictionary<string, AnimationClip> overrides = new Dictionary<string, AnimationClip>();

        public AnimatorOverrideController() { }
        public AnimatorOverrideController(RuntimeAnimatorController controller) { runtimeAnimatorController = controller; }

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public AnimationClip this[string name]
        {
            get => overrides.TryGetValue(name, out var c) ? c : null;
            set => overrides[name] = value;
        }

        public AnimationClip this[AnimationClip clip]
        {
            get => this[clip.name];
            set => this[clip.name] = value;
        }

        public int overridesCount => runtimeAnimatorController?.animationClips.Length ?? 0;

        internal override AnimatorControllerStandIn Definition => runtimeAnimatorController?.Definition;

        internal override AnimationClip Resolve(AnimationClip clip)
        {
            if (clip == null) return null;
            var r = runtimeAnimatorController != null ? runtimeAnimatorController.Resolve(clip) : clip;
            return overrides.TryGetValue(clip.name, out var o) && o != null ? o : r;
        }
    }

    public class AnimatorControllerStandIn : RuntimeAnimatorController
    {
        public readonly List<Layer> layers = new List<Layer>();
        public readonly List<AnimatorControllerParameter> parameters = new List<AnimatorControllerParameter>();

        public AnimatorControllerStandIn() { }
        public AnimatorControllerStandIn(string name) { this.name = name; }

        internal override AnimatorControllerStandIn Definition => this;

        public Layer AddLayer(string name, float defaultWeight = 1f)
        {
            var l = new Layer(name, defaultWeight);
            layers.Add(l);
            return l;
        }

        public Layer BaseLayer => layers.Count > 0 ? layers[0] : AddLayer("Base Layer");

        public State AddState(string name, float length = 1f, bool loop = false, float speed = 1f, string tag = null)
            => BaseLayer.AddState(name, length, loop, speed, tag);

        public State AddState(string name, AnimationClip clip, float speed = 1f, string tag = null)
            => BaseLayer.AddState(name, clip, speed, tag);

        public AnimatorControllerStandIn AddParameter(string name, AnimatorControllerParameterType type, float defaultValue = 0f)
        {
            parameters.Add(new AnimatorControllerParameter
            {
                name = name, type = type, defaultFloat = defaultValue, defaultInt = (int)defaultValue,
                defaultBool = type != AnimatorControllerParameterType.Trigger && defaultValue != 0f
            });
            return this;
        }

        public AnimatorControllerStandIn AddFloat(string name, float defaultValue = 0f) => AddParameter(name, AnimatorControllerParameterType.Float, defaultValue);
        public AnimatorControllerStandIn AddInt(string name, int defaultValue = 0) => AddParameter(name, AnimatorControllerParameterType.Int, defaultValue);
        public AnimatorControllerStandIn AddBool(string name, bool defaultValue = false) => AddParameter(name, AnimatorControllerParameterType.Bool, defaultValue ? 1f : 0f);
        public AnimatorControllerStandIn AddTrigger(string name) => AddParameter(name, AnimatorControllerParameterType.Trigger);

        public sealed class Layer
        {
            public string name { get; }
            public float defaultWeight;
            public State defaultState;
            public readonly List<State> states = new List<State>();
            public readonly List<Transition> anyState = new List<Transition>();

            public Layer AddAnyStateTransition(State to, string condition, float duration = 0.1f)
            {
                anyState.Add(new Transition { to = to, condition = condition, duration = duration });
                return this;
            }

            internal Layer(string name, float defaultWeight) { this.name = name; this.defaultWeight = defaultWeight; }

            public State AddState(string name, float length = 1f, bool loop = false, float speed = 1f, string tag = null)
                => AddState(name, new AnimationClip { name = name, length = length, isLooping = loop }, speed, tag);

            public State AddState(string name, AnimationClip clip, float speed = 1f, string tag = null)
            {
                var s = new State(this, name, clip, speed, tag);
                states.Add(s);
                if (defaultState == null) defaultState = s;
                return s;
            }

            internal State Find(int hash) => states.Find(s => s.shortNameHash == hash || s.fullPathHash == hash);
        }

        public sealed class Transition
        {
            public State to;
            public string condition;
            public float exitTime = -1f, duration;
        }

        public sealed class State
        {
            public string name { get; }
            public AnimationClip clip;
            public float speed;
            public string speedParameter;
            public string tag;
            public int shortNameHash { get; }
            public int fullPathHash { get; }
            internal readonly List<Func<StateMachineBehaviour>> behaviours = new List<Func<StateMachineBehaviour>>();
            public readonly List<Transition> transitions = new List<Transition>();

            // A transition taken when its bool/trigger parameter is set (a trigger is consumed) and, with an exit
            // time, once the state's normalised time reaches it; "!name" is taken while the bool is not set (IfNot).
            public State AddTransition(State to, string condition = null, float exitTime = -1f, float duration = 0.1f)
            {
                transitions.Add(new Transition { to = to, condition = condition, exitTime = exitTime, duration = duration });
                return this;
            }

            internal State(Layer layer, string name, AnimationClip clip, float speed, string tag)
            {
                this.name = name; this.clip = clip; this.speed = speed; this.tag = tag;
                shortNameHash = Animator.StringToHash(name);
                fullPathHash = Animator.StringToHash(layer.name + "." + name);
            }

            public State AddBehaviour<T>(Action<T> configure = null) where T : StateMachineBehaviour, new()
            {
                behaviours.Add(() => { var b = new T(); configure?.Invoke(b); return b; });
                return this;
            }
        }
    }
}
