// Stand-in for Unity (UnityEngine): Resources (host-registered assets, text files from Engine.ResourcesPath) and TextAsset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        byte[] m_Bytes;
        public TextAsset() : this("") { }
        public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text ?? ""); m_Name = ""; }
        internal TextAsset(byte[] bytes, string name) { m_Bytes = bytes; m_Name = name; }
        public string text
        {
            get
            {
                var s = Encoding.UTF8.GetString(m_Bytes);
                return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
            }
        }
        public byte[] bytes => m_Bytes;
        public long dataSize => m_Bytes.Length;
        public override string ToString() => text;
    }

    public static class Resources
    {
        static readonly List<KeyValuePair<string, Object>> s_Assets = new List<KeyValuePair<string, Object>>();
        static readonly Dictionary<string, TextAsset> s_TextCache = new Dictionary<string, TextAsset>();
        static readonly string[] s_TextExtensions = { ".txt", ".json", ".bytes", ".xml", ".csv", ".html", ".htm", ".yaml", ".fnt" };

        static string Normalize(string path) => (path ?? "").Replace('\\', '/').Trim('/');

        internal static void Register(string path, Object asset)
        {
            path = Normalize(path);
            s_Assets.RemoveAll(kv => kv.Key == path && kv.Value.GetType() == asset.GetType());
            s_Assets.Add(new KeyValuePair<string, Object>(path, asset));
            if (string.IsNullOrEmpty(asset.m_Name)) asset.m_Name = Path.GetFileName(path);
        }

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path, Type systemTypeInstance)
        {
            path = Normalize(path);
            foreach (var kv in s_Assets)
                if (kv.Key == path && systemTypeInstance.IsInstanceOfType(kv.Value) && kv.Value) return kv.Value;
            if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) return null;
            foreach (var ext in s_TextExtensions)
            {
                var file = Path.Combine(Engine.ResourcesPath, path + ext);
                if (File.Exists(file)) return LoadText(file);
            }
            return null;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var list = new List<T>();
            foreach (var o in LoadAll(path, typeof(T))) list.Add((T)o);
            return list.ToArray();
        }
        public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            path = Normalize(path);
            var list = new List<Object>();
            foreach (var kv in s_Assets)
                if ((path.Length == 0 || kv.Key == path || kv.Key.StartsWith(path + "/")) && systemTypeInstance.IsInstanceOfType(kv.Value) && kv.Value)
                    list.Add(kv.Value);
            var dir = Path.Combine(Engine.ResourcesPath, path);
            if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)) && Directory.Exists(dir))
            {
                var files = Directory.GetFiles(dir, "*", SearchOption.AllDirectories);
                Array.Sort(files, StringComparer.Ordinal);
                foreach (var f in files)
                    if (Array.IndexOf(s_TextExtensions, Path.GetExtension(f).ToLowerInvariant()) >= 0) list.Add(LoadText(f));
            }
            return list.ToArray();
        }

        /// <summary>
        /// Unloads nothing here and returns an operation that is already complete; in Unity this
        /// frees assets that are no longer referenced and finishes asynchronously.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }

        static TextAsset LoadText(string file)
        {
            file = Path.GetFullPath(file);
            if (!s_TextCache.TryGetValue(file, out var t))
                s_TextCache[file] = t = new TextAsset(File.ReadAllBytes(file), Path.GetFileNameWithoutExtension(file));
            return t;
        }
    }
}
