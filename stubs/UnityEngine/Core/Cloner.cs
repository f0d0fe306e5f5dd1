// Stand-in for Unity (UnityEngine): Instantiate's deep copy and Unity's serialisation rules (by reflection).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class SerialRules
    {
        static readonly Assembly s_Stubs = typeof(Object).Assembly;
        static readonly HashSet<Type> s_Core = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject), typeof(GameObject), typeof(Transform) };
        static readonly Dictionary<Type, FieldInfo[]> s_CopyFields = new Dictionary<Type, FieldInfo[]>();
        static readonly Dictionary<Type, FieldInfo[]> s_JsonFields = new Dictionary<Type, FieldInfo[]>();

        internal static bool IsStub(Type t) => t.Assembly == s_Stubs;
        internal static bool IsSerializableClass(Type t) => (t.Attributes & TypeAttributes.Serializable) != 0;

        internal static bool IsSerializableType(Type t, bool inCollection = false)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return !inCollection && t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType(), true);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return !inCollection && IsSerializableType(t.GetGenericArguments()[0], true);
            // Interface and abstract field types are never serialised here, whereas Unity
            // serialises them when the field is marked [SerializeReference].
            if (t.IsInterface || t.IsAbstract || typeof(Delegate).IsAssignableFrom(t) || t.IsPointer) return false;
            if (IsStub(t)) return true;
            if (t.Assembly == typeof(object).Assembly) return false;
            return IsSerializableClass(t);
        }

        // A field Unity serialises: public or [SerializeField], not static/const/readonly/[NonSerialized], of a serialisable type.
        internal static bool IsUnityField(FieldInfo f) =>
            !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && !f.IsNotSerialized &&
            (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializableType(f.FieldType);

        // Stubs types: every instance field except [NonSerialized] ones; game types: Unity's rule.
        static bool IsStubField(FieldInfo f) => !f.IsStatic && !f.IsLiteral && !f.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(f.FieldType);

        internal static FieldInfo[] CopyFields(Type type) => Fields(type, s_CopyFields, true);
        internal static FieldInfo[] JsonFields(Type type) => Fields(type, s_JsonFields, false);

        static FieldInfo[] Fields(Type type, Dictionary<Type, FieldInfo[]> cache, bool forCopy)
        {
            lock (cache)
            {
                if (cache.TryGetValue(type, out var r)) return r;
                var list = new List<FieldInfo>();
                var names = new HashSet<string>();
                for (var x = type; x != null && x != typeof(object) && !s_Core.Contains(x); x = x.BaseType)
                    foreach (var f in x.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        bool ok = IsStub(x) ? IsStubField(f) : IsUnityField(f);
                        if (ok && (forCopy || names.Add(f.Name))) list.Add(f);
                    }
                return cache[type] = list.ToArray();
            }
        }
    }

    internal static class Cloner
    {
        static readonly MethodInfo s_MemberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
        static readonly Dictionary<Type, bool> s_NeedsDeep = new Dictionary<Type, bool>();

        internal static object CreateInstance(Type t)
        {
            if (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(t, true);
            return RuntimeHelpers.GetUninitializedObject(t);
        }

        internal static Object Clone(Object original, Transform parent, bool worldStays, bool hasPose, Vector3 pos, Quaternion rot)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject || original is Component)
            {
                var srcGo = original is Component c ? c.m_GameObject : (GameObject)original;
                var map = new Dictionary<Object, Object>();
                Engine.BeginDefer();
                try
                {
                    var root = CopyTree(srcGo, map);
                    root.m_Name = srcGo.m_Name + "(Clone)";
                    foreach (var pair in map)
                        if (pair.Key is Component sc && !(sc is Transform)) CopyFields(sc, pair.Value, map, 0);
                    Transform rt = root.m_Transform, st = srcGo.m_Transform;
                    if (parent != null)
                    {
                        rt.Attach(parent);
                        if (worldStays) { rt.position = st.position; rt.rotation = st.rotation; }
                    }
                    else if (st.m_Parent != null) { rt.position = st.position; rt.rotation = st.rotation; }
                    if (hasPose) { rt.position = pos; rt.rotation = rot; }
                }
                finally { Engine.EndDefer(); }
                return map[original];
            }
            var copy = (Object)CreateInstance(original.GetType());
            CopyFields(original, copy, new Dictionary<Object, Object> { { original, copy } }, 0);
            copy.m_Name = original.m_Name + "(Clone)";
            copy.hideFlags = original.hideFlags;
            if (copy is ScriptableObject so) Engine.AwakeScriptable(so);
            return copy;
        }

        static GameObject CopyTree(GameObject s, Dictionary<Object, Object> map)
        {
            var d = new GameObject(s.m_Name) { layer = s.layer, tag = s.tag, hideFlags = s.hideFlags };
            d.m_Active = s.m_Active;
            Transform st = s.m_Transform, dt = d.m_Transform;
            map[s] = d;
            map[st] = dt;
            dt.localPosition = st.localPosition;
            dt.localRotation = st.localRotation;
            dt.localScale = st.localScale;
            foreach (var c in s.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var n = (Component)CreateInstance(c.GetType());
                n.m_GameObject = d;
                n.hideFlags = c.hideFlags;
                if (c is Behaviour b) ((Behaviour)n).m_Enabled = b.m_Enabled;
                d.m_Components.Add(n);
                map[c] = n;
                Engine.RegisterComponent(n);
            }
            foreach (var child in st.m_Children)
                if (!child.m_GameObject.m_Destroyed) CopyTree(child.m_GameObject, map).m_Transform.Attach(dt);
            return d;
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            foreach (var f in SerialRules.CopyFields(src.GetType()))
                f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            // A null value stays null here, whereas Unity's serialiser gives a serialised field of
            // a [Serializable] class type a fresh default instance when it is copied.
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || depth > 10) return v;
            if (v is Array a)
            {
                var elem = t.GetElementType();
                if (a.Rank != 1 || elem.IsPrimitive || elem.IsEnum || elem == typeof(string)) return a.Clone();
                var na = Array.CreateInstance(elem, a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                return na;
            }
            if (t.IsGenericType)
            {
                var def = t.GetGenericTypeDefinition();
                if (def == typeof(List<>))
                {
                    var nl = (IList)Activator.CreateInstance(t);
                    foreach (var e in (IList)v) nl.Add(CopyValue(e, map, depth + 1));
                    return nl;
                }
                if (def == typeof(Dictionary<,>))
                {
                    var nd = (IDictionary)Activator.CreateInstance(t);
                    foreach (DictionaryEntry e in (IDictionary)v) nd[CopyValue(e.Key, map, depth + 1)] = CopyValue(e.Value, map, depth + 1);
                    return nd;
                }
            }
            if (t.IsValueType)
            {
                if (!NeedsDeep(t)) return v;
                var box = s_MemberwiseClone.Invoke(v, null);
                CopyFields(v, box, map, depth + 1);
                return box;
            }
            if (typeof(Delegate).IsAssignableFrom(t) || !(SerialRules.IsStub(t) || SerialRules.IsSerializableClass(t))) return v;
            var n = CreateInstance(t);
            CopyFields(v, n, map, depth + 1);
            return n;
        }

        static bool NeedsDeep(Type t)
        {
            lock (s_NeedsDeep)
            {
                if (s_NeedsDeep.TryGetValue(t, out var r)) return r;
                s_NeedsDeep[t] = false;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    var ft = f.FieldType;
                    if (ft.IsPrimitive || ft.IsEnum || ft == typeof(string)) continue;
                    if (!ft.IsValueType || NeedsDeep(ft)) { r = true; break; }
                }
                return s_NeedsDeep[t] = r;
            }
        }
    }
}
