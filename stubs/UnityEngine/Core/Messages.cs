// Stand-in for Unity (UnityEngine): script messages (Awake, Update, SendMessage ...) found by reflection and cached.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal sealed class Messages
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, Messages> s_Cache = new Dictionary<Type, Messages>();
        static readonly Dictionary<(Type, string), MethodInfo[]> s_Named = new Dictionary<(Type, string), MethodInfo[]>();

        internal MethodInfo Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnDisable, OnDestroy,
            OnApplicationPause, OnApplicationFocus, OnApplicationQuit;

        internal static Messages Of(Type t)
        {
            if (s_Cache.TryGetValue(t, out var m)) return m;
            m = new Messages
            {
                Awake = Find(t, "Awake", 0), OnEnable = Find(t, "OnEnable", 0), Start = Find(t, "Start", 0),
                Update = Find(t, "Update", 0), LateUpdate = Find(t, "LateUpdate", 0), FixedUpdate = Find(t, "FixedUpdate", 0),
                OnDisable = Find(t, "OnDisable", 0), OnDestroy = Find(t, "OnDestroy", 0),
                OnApplicationPause = Find(t, "OnApplicationPause", 1), OnApplicationFocus = Find(t, "OnApplicationFocus", 1),
                OnApplicationQuit = Find(t, "OnApplicationQuit", 0),
            };
            return s_Cache[t] = m;
        }

        // Most-derived method with that name and parameter count, any access modifier.
        internal static MethodInfo Find(Type t, string name, int argc)
        {
            for (var x = t; x != null && x != typeof(Object); x = x.BaseType)
                foreach (var mi in x.GetMethods(Declared))
                    if (mi.Name == name && !mi.IsGenericMethodDefinition && mi.GetParameters().Length == argc) return mi;
            return null;
        }

        internal static MethodInfo FindCoroutine(Type t, string name)
        {
            for (var x = t; x != null && x != typeof(Object); x = x.BaseType)
                foreach (var mi in x.GetMethods(Declared))
                    if (mi.Name == name && mi.ReturnType == typeof(IEnumerator) && mi.GetParameters().Length <= 1) return mi;
            return null;
        }

        static MethodInfo[] Named(Type t, string name)
        {
            if (s_Named.TryGetValue((t, name), out var r)) return r;
            var list = new List<MethodInfo>();
            for (var x = t; x != null && x != typeof(Object); x = x.BaseType)
                foreach (var mi in x.GetMethods(Declared))
                    if (mi.Name == name && !mi.IsGenericMethodDefinition && mi.GetParameters().Length <= 1 &&
                        !list.Exists(o => o.GetParameters().Length == mi.GetParameters().Length)) list.Add(mi);
            return s_Named[(t, name)] = list.ToArray();
        }

        // SendMessage: call the method with the value if it takes one, without it if it takes none.
        internal static bool Send(Component c, string name, object value)
        {
            MethodInfo none = null, one = null;
            foreach (var mi in Named(c.GetType(), name))
            {
                if (mi.GetParameters().Length == 0) none = mi;
                else
                {
                    var pt = mi.GetParameters()[0].ParameterType;
                    if (value == null ? !pt.IsValueType : pt.IsInstanceOfType(value)) one = mi;
                    else if (value == null) one ??= mi;
                }
            }
            if (one != null && (value != null || none == null))
            {
                var arg = value ?? (one.GetParameters()[0].ParameterType.IsValueType ? Activator.CreateInstance(one.GetParameters()[0].ParameterType) : null);
                return Call(c, one, new[] { arg });
            }
            return Call(c, none);
        }

        internal static bool Call(Object target, MethodInfo m, object[] args = null)
        {
            if (m == null) return false;
            try
            {
                var r = m.Invoke(target, args);
                if (r is IEnumerator e && target is MonoBehaviour mb && m.Name == "Start") mb.StartCoroutine(e);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, target); }
            catch (Exception e) { Debug.LogException(e, target); }
            return true;
        }
    }
}
