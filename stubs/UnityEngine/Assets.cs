// Stand-in for Unity's ScriptableObject, TextAsset and Resources. Resources.Load reads src/Resources/:
// text assets (.json, .txt, .csv, .bytes, .xml) as TextAsset; a ScriptableObject from "<path>.asset.json";
// a prefab from "<path>.prefab.json" (a plain JSON description of a GameObject tree: see Serialization.cs).
// Missing art (Sprite, Texture, AudioClip, Material, Font…) asked for by type is a blank placeholder; an
// AudioMixerGroup "<mixer path>/<group>" is that group of the (placeholder) mixer at <mixer path>.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        internal static readonly List<ScriptableObject> s_Live = new List<ScriptableObject>();

        public ScriptableObject()
        {
            s_Live.Add(this);
        }

        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(string className)
        {
            var t = TypeResolver.Find(className);
            return t == null ? null : CreateInstance(t);
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Serializer.InitDefaults(so);
            so.name = "";
            Messages.Call(so, "Awake");
            Messages.Call(so, "OnEnable");
            return so;
        }

        public void SetDirty() { }
    }

    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;

        public TextAsset() : this("") { }

        public TextAsset(string text)
        {
            m_Bytes = Encoding.UTF8.GetBytes(text ?? "");
        }

        internal TextAsset(byte[] bytes)
        {
            m_Bytes = bytes;
        }

        public string text
        {
            get
            {
                var s = Encoding.UTF8.GetString(m_Bytes);
                return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
            }
        }

        public byte[] bytes { get { return m_Bytes; } }

        public override string ToString() { return text; }
    }

    public class ResourceRequest : AsyncOperation
    {
        internal Object m_Asset;
        public Object asset { get { return m_Asset; } }
    }

    public static class Resources
    {
        static readonly string[] TextExtensions = { ".json", ".txt", ".csv", ".bytes", ".xml", ".html", ".htm", ".yaml" };
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

        static string Root { get { return Application.dataPath + "/Resources/"; } }

        internal static void ClearCache() { s_Cache.Clear(); }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (string.IsNullOrEmpty(path)) return null;
            path = path.Replace('\\', '/').TrimStart('/');
            var type = systemTypeInstance ?? typeof(Object);
            string key = path + "|" + type.FullName;
            Object cached;
            if (s_Cache.TryGetValue(key, out cached) && cached) return cached;
            var asset = LoadUncached(path, type);
            if (asset != null) s_Cache[key] = asset;
            return asset;
        }

        static Object LoadUncached(string path, Type type)
        {
            string file = Root + path;
            string shortName = Path.GetFileName(path);
            if (File.Exists(file + ".prefab.json") && (type.IsAssignableFrom(typeof(GameObject)) || typeof(Component).IsAssignableFrom(type)))
            {
                var prefab = Serializer.LoadPrefab(file + ".prefab.json", shortName);
                if (typeof(Component).IsAssignableFrom(type)) return prefab.GetComponent(type);
                return prefab;
            }
            if (File.Exists(file + ".asset.json") && (type == typeof(Object) || typeof(ScriptableObject).IsAssignableFrom(type)))
            {
                var so = Serializer.LoadAsset(file + ".asset.json", shortName);
                return type.IsInstanceOfType(so) ? so : null;
            }
            if (type == typeof(Object) || type == typeof(TextAsset))
            {
                foreach (var ext in TextExtensions)
                {
                    if (File.Exists(file + ext)) return new TextAsset(File.ReadAllBytes(file + ext)) { name = shortName };
                }
            }
            // A mixer group is a part of its mixer asset: "Audio/MainMixer/Music" is the group Music of "Audio/MainMixer".
            if (type == typeof(Audio.AudioMixerGroup) && path.Contains("/"))
            {
                var mixer = (Audio.AudioMixer)Load(path.Substring(0, path.LastIndexOf('/')), typeof(Audio.AudioMixer));
                return mixer.FindMatchingGroups(shortName)[0];
            }
            if (Serializer.IsArt(type))
            {
                // A missing art asset of one of these types is a blank object named after the
                // path, where Unity's Resources.Load returns null for a path with no asset.
                var art = (Object)Activator.CreateInstance(type, true);
                art.name = shortName;
                return art;
            }
            return null;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            return LoadAll(path, typeof(T)).Cast<T>().ToArray();
        }

        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }

        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            string dir = Root + path.Trim('/');
            var result = new List<Object>();
            if (!Directory.Exists(dir)) return result.ToArray();
            var names = new SortedSet<string>(StringComparer.Ordinal);
            foreach (var f in Directory.GetFiles(dir))
            {
                var n = Path.GetFileName(f);
                foreach (var ext in new[] { ".prefab.json", ".asset.json" }.Concat(TextExtensions))
                {
                    if (n.EndsWith(ext, StringComparison.Ordinal))
                    {
                        names.Add(n.Substring(0, n.Length - ext.Length));
                        break;
                    }
                }
            }
            foreach (var n in names)
            {
                var o = Load((path.Trim('/') + "/" + n).TrimStart('/'), systemTypeInstance);
                if (o != null) result.Add(o);
            }
            return result.ToArray();
        }

        public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }

        /// <summary>
        /// The request is filled by a synchronous Load and marked complete before it is returned,
        /// so its asset is ready at once, unlike Unity, where a ResourceRequest finishes over later
        /// frames.
        /// </summary>
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            var req = new ResourceRequest();
            req.m_Asset = Load(path, type);
            req.Complete();
            return req;
        }

        /// <summary>
        /// Only drops every cache entry that holds this object, so the next Load of that path
        /// builds a new one; the object itself is left as it is, while Unity unloads the asset's
        /// data from memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload)
        {
            foreach (var key in s_Cache.Where(kv => ReferenceEquals(kv.Value, assetToUnload)).Select(kv => kv.Key).ToList()) s_Cache.Remove(key);
        }

        /// <summary>
        /// Returns an operation that is already complete and frees nothing, unlike Unity, which
        /// unloads every asset no longer referenced.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }
    }
}
