// Stand-in for Unity (UnityEngine): PlayerPrefs (JSON file in Engine.DataPath) and JsonUtility (Unity's field rules over Newtonsoft.Json).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_Data;
        static string FilePath => Path.Combine(Engine.DataPath, "playerprefs.json");

        static Dictionary<string, object> Data
        {
            get
            {
                if (s_Data != null) return s_Data;
                s_Data = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                {
                    var root = JObject.Parse(File.ReadAllText(FilePath));
                    foreach (var p in (JObject)root["ints"] ?? new JObject()) s_Data[p.Key] = (int)p.Value;
                    foreach (var p in (JObject)root["floats"] ?? new JObject()) s_Data[p.Key] = (float)p.Value;
                    foreach (var p in (JObject)root["strings"] ?? new JObject()) s_Data[p.Key] = (string)p.Value;
                }
                return s_Data;
            }
        }

        internal static void Forget() => s_Data = null;

        public static void SetInt(string key, int value) => Data[key] = value;
        public static void SetFloat(string key, float value) => Data[key] = value;
        public static void SetString(string key, string value) => Data[key] = value ?? "";
        public static int GetInt(string key, int defaultValue = 0) => Data.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Data.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Data.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static bool HasKey(string key) => Data.ContainsKey(key);
        public static void DeleteKey(string key) => Data.Remove(key);
        public static void DeleteAll() => Data.Clear();

        /// <summary>
        /// Nothing in this class writes the file except Save, and Forget drops unsaved values;
        /// Unity also writes PlayerPrefs itself when the application quits.
        /// </summary>
        public static void Save()
        {
            if (s_Data == null) return;
            var root = new JObject { ["ints"] = new JObject(), ["floats"] = new JObject(), ["strings"] = new JObject() };
            foreach (var kv in s_Data)
                root[kv.Value is int ? "ints" : kv.Value is float ? "floats" : "strings"][kv.Key] = JToken.FromObject(kv.Value);
            Directory.CreateDirectory(Engine.DataPath);
            File.WriteAllText(FilePath, root.ToString());
        }
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerSettings s_Settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityContractResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            MissingMemberHandling = MissingMemberHandling.Ignore,
        };

        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            // A top-level array or list is written here as a JSON array; Unity's JsonUtility does
            // not serialize top-level arrays and gives "{}".
            return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, s_Settings);
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        /// <summary>
        /// Unity throws ArgumentException when asked to create a MonoBehaviour or ScriptableObject
        /// from JSON; this stub has no such type check.
        /// </summary>
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return type.IsValueType ? Activator.CreateInstance(type) : null;
            try { return JsonConvert.DeserializeObject(json, type, s_Settings); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json)) return;
            try { JsonConvert.PopulateObject(json, objectToOverwrite, s_Settings); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
        }

        // Fields only (Unity's rules); engine Object references are written as {"instanceID":n} and never read back.
        sealed class UnityContractResolver : DefaultContractResolver
        {
            static readonly ObjectRefConverter s_Ref = new ObjectRefConverter();

            protected override List<MemberInfo> GetSerializableMembers(Type objectType) => new List<MemberInfo>(SerialRules.JsonFields(objectType));

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                var c = base.CreateObjectContract(objectType);
                c.DefaultCreator = () => Cloner.CreateInstance(objectType);
                c.DefaultCreatorNonPublic = false;
                return c;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                var t = ((FieldInfo)member).FieldType;
                var elem = t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
                if (typeof(Object).IsAssignableFrom(t)) p.Converter = s_Ref;
                else if (elem != null && typeof(Object).IsAssignableFrom(elem)) p.ItemConverter = s_Ref;
                if (t == typeof(string) || elem != null) p.ValueProvider = new EmptyForNull(p.ValueProvider, t);
                return p;
            }
        }

        // Unity writes null strings as "" and null arrays/lists as [].
        sealed class EmptyForNull : IValueProvider
        {
            readonly IValueProvider m_Inner;
            readonly Type m_Type;
            public EmptyForNull(IValueProvider inner, Type type) { m_Inner = inner; m_Type = type; }
            public void SetValue(object target, object value) => m_Inner.SetValue(target, value);
            public object GetValue(object target)
            {
                var v = m_Inner.GetValue(target);
                if (v != null) return v;
                if (m_Type == typeof(string)) return "";
                return m_Type.IsArray ? Array.CreateInstance(m_Type.GetElementType(), 0) : Activator.CreateInstance(m_Type);
            }
        }

        sealed class ObjectRefConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType) => typeof(Object).IsAssignableFrom(objectType);
            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                writer.WriteStartObject();
                writer.WritePropertyName("instanceID");
                writer.WriteValue(value is Object o && o != null ? o.GetInstanceID() : 0);
                writer.WriteEndObject();
            }
            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                JToken.Load(reader);
                return existingValue;
            }
        }
    }
}
