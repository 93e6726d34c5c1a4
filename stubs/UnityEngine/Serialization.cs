// Part of the headless Unity stand-in: what Unity's serializer does for Instantiate and for the assets in
// src/Resources.
//
// Instantiate copies a GameObject tree: each component gets the values of its serialized fields (public or
// [SerializeField], of a serializable type), [Serializable] classes are copied by value, references to objects
// inside the tree point at their copies, references outside it (assets) stay.
//
// A prefab ("<path>.prefab.json") is a plain JSON description of a GameObject tree:
//   { "name": "Root", "active": true, "tag": "Player", "layer": 5, "rect": false,
//     "position": [0,0,0], "rotation": [0,0,0], "scale": [1,1,1],
//     "components": [ "TypeName", { "type": "TypeName", "enabled": true, "fields": { "field": value } } ],
//     "children": [ { ...the same... } ] }
// Field values: numbers, strings, booleans, enums by name; vectors and colours as arrays ([x,y,z], [r,g,b,a])
// or objects; arrays and lists as JSON arrays; [Serializable] classes as JSON objects. A field that holds a
// Unity object takes a string: a path inside the prefab ("" is the root, "Child/Grandchild" below it), whose
// GameObject, Transform or component of the field's type is taken ("Child:TypeName" takes the component of that
// type among several of the field's type on the object); or "res:Path" for Resources.Load(Path).
// A UnityEvent takes a list of persistent calls: [ { "target": "Child", "method": "OnClick", "arg": 1 } ].
// An engine asset with no file of its own (an animator controller with its clips and their animation events,
// a material…) may be written inline as a JSON object of its fields, e.g. "runtimeAnimatorController":
// { "animationClips": [ { "name": "Intro", "length": 0.5, "events": [ { "time": 0.5, "functionName": "Ended" } ] } ] }.
// A ScriptableObject ("<path>.asset.json") is { "type": "TypeName", "fields": { ... } }.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class TypeResolver
    {
        static readonly Dictionary<string, Type> s_Cache = new Dictionary<string, Type>();
        static bool s_TriedGame;

        internal static Type Find(string name)
        {
            Type t;
            if (s_Cache.TryGetValue(name, out t)) return t;
            t = Search(name);
            if (t == null && !s_TriedGame)
            {
                s_TriedGame = true;
                try { Assembly.Load("Game"); } catch { }
                t = Search(name);
            }
            if (t != null) s_Cache[name] = t;
            return t;
        }

        static Type Search(string name)
        {
            var assemblies = AppDomain.CurrentDomain.GetAssemblies();
            foreach (var a in assemblies)
            {
                var t = a.GetType(name, false);
                if (t != null) return t;
            }
            foreach (var a in assemblies.OrderBy(a => a.GetName().Name == "Game" ? 0 : a.GetName().Name == "Stubs" ? 1 : 2))
            {
                Type[] types;
                try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(x => x != null).ToArray(); }
                foreach (var t in types)
                {
                    if (t.Name == name && !t.IsGenericTypeDefinition) return t;
                }
            }
            return null;
        }
    }

    internal static class Serializer
    {
        const BindingFlags AllInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly s_Stubs = typeof(Object).Assembly;
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

        static readonly Type[] s_ArtTypes =
        {
            typeof(Object), typeof(GameObject), typeof(Component), typeof(ScriptableObject), typeof(TextAsset)
        };

        /// <summary>Art and other engine assets that are missing here: a blank placeholder stands for them.</summary>
        internal static bool IsArt(Type type)
        {
            return typeof(Object).IsAssignableFrom(type) && !s_ArtTypes.Contains(type) && !typeof(Component).IsAssignableFrom(type)
                && !typeof(ScriptableObject).IsAssignableFrom(type) && type != typeof(TextAsset) && !type.IsAbstract
                && type.Assembly == s_Stubs;
        }

        #region Which fields Unity serializes
        static bool IsBase(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
                || t == typeof(ScriptableObject) || t == typeof(object) || t == typeof(ValueType);
        }

        /// <summary>The fields copied for a type: Unity's serialized fields for the project's types, the state of the stand-ins' own.</summary>
        internal static FieldInfo[] SerializedFields(Type type)
        {
            FieldInfo[] result;
            if (s_Fields.TryGetValue(type, out result)) return result;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && !IsBase(t); t = t.BaseType)
            {
                bool stub = t.Assembly == s_Stubs;
                foreach (var f in t.GetFields(AllInstance))
                {
                    if (f.IsNotSerialized || f.IsLiteral) continue;
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    // Compiler-made backing fields of auto-properties in the project's types are
                    // always skipped, even under [field: SerializeField], which makes Unity
                    // serialize them.
                    if (f.Name.Contains("<") && !stub) continue;
                    if (!stub)
                    {
                        bool marked = f.IsPublic || f.IsDefined(typeof(SerializeField), true);
                        if (!marked || f.IsInitOnly || !IsSerializableType(f.FieldType, 0)) continue;
                    }
                    list.Add(f);
                }
            }
            s_Fields[type] = result = list.ToArray();
            return result;
        }

        static bool IsSerializableType(Type t, int depth)
        {
            if (depth > 3) return false;
            // decimal counts as serializable here, though Unity's serializer does not store
            // decimal fields.
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            // Arrays and lists whose elements are themselves arrays or lists pass this check up to
            // the depth limit, so a jagged array or a List<List<T>> gets copied; Unity serializes
            // no nested containers.
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType(), depth + 1);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0], depth + 1);
            if (t.IsInterface || t.IsAbstract || typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.IsGenericType && t.GetGenericTypeDefinition() != typeof(UnityEvent<>) && t.Assembly != s_Stubs && !t.IsDefined(typeof(SerializableAttribute), false)) return false;
            if (t.Assembly == s_Stubs && t.IsValueType) return true;
            return t.IsDefined(typeof(SerializableAttribute), false) || typeof(UnityEventBase).IsAssignableFrom(t);
        }
        #endregion

        /// <summary>
        /// As Unity's serializer does, fills the serialized fields left null: arrays and lists empty,
        /// [Serializable] classes with a new instance.
        /// </summary>
        internal static void InitDefaults(object target, int depth = 0)
        {
            if (depth > 7 || target.GetType().Assembly == s_Stubs) return;
            foreach (var f in SerializedFields(target.GetType()))
            {
                if (f.FieldType.IsValueType || typeof(Object).IsAssignableFrom(f.FieldType) || f.FieldType == typeof(string)) continue;
                if (f.GetValue(target) != null) continue;
                var t = f.FieldType;
                if (t.IsArray) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(target, Activator.CreateInstance(t));
                else if (!t.IsAbstract && !t.IsInterface && IsSerializableType(t, 0))
                {
                    var value = New(t);
                    InitDefaults(value, depth + 1);
                    f.SetValue(target, value);
                }
            }
        }

        #region Instantiate
        internal static object CopyValue(object value, Type declared, Dictionary<Object, Object> remap, int depth)
        {
            if (value == null) return null;
            var uo = value as Object;
            if (uo != null)
            {
                Object mapped;
                return remap != null && remap.TryGetValue(uo, out mapped) ? mapped : value;
            }
            var t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string || value is decimal) return value;
            if (depth > 10) return null;
            var arr = value as Array;
            if (arr != null)
            {
                var copy = Array.CreateInstance(t.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), t.GetElementType(), remap, depth + 1), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var src = (IList)value;
                var copy = (IList)Activator.CreateInstance(t);
                var et = t.GetGenericArguments()[0];
                foreach (var e in src) copy.Add(CopyValue(e, et, remap, depth + 1));
                return copy;
            }
            if (!IsSerializableType(t, 0) && !(t.IsValueType && t.Assembly == s_Stubs)) return value;
            // The copy takes the value's runtime type, so a subclass instance held in a field of
            // its base [Serializable] type stays a subclass; Unity's by-value serializer stores it
            // as the field's declared type.
            object target = New(t);
            CopyFields(value, target, remap, depth + 1);
            return target;
        }

        internal static object New(Type t)
        {
            if (t.IsValueType) return Activator.CreateInstance(t);
            var ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
        }

        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> remap, int depth)
        {
            foreach (var f in SerializedFields(src.GetType()))
            {
                f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, remap, depth));
            }
        }
        #endregion

        #region Prefab and asset files
        class Pending
        {
            public Component component;
            public JObject fields;
        }

        internal static GameObject LoadPrefab(string file, string defaultName)
        {
            var json = JObject.Parse(File.ReadAllText(file));
            var pending = new List<Pending>();
            var root = BuildObject(json, null, defaultName, pending);
            foreach (var p in pending) Fill(p.component, p.fields, root);
            return root;
        }

        static GameObject BuildObject(JObject json, Transform parent, string defaultName, List<Pending> pending)
        {
            string name = (string)json["name"] ?? defaultName;
            var comps = json["components"] as JArray ?? new JArray();
            bool rect = (bool?)json["rect"] == true || comps.Any(c => TypeNameOf(c) == "RectTransform");
            var go = new GameObject(name, true, rect ? new[] { typeof(RectTransform) } : null);
            if (json["active"] != null) go.m_ActiveSelf = (bool)json["active"];
            if (json["tag"] != null) go.tag = (string)json["tag"];
            if (json["layer"] != null) go.layer = (int)json["layer"];
            if (parent != null)
            {
                go.m_Transform.m_Parent = parent;
                parent.m_Children.Add(go.m_Transform);
            }
            if (json["position"] != null) go.m_Transform.m_LocalPosition = (Vector3)ReadValue(json["position"], typeof(Vector3), null);
            if (json["rotation"] != null) go.m_Transform.m_LocalRotation = (Quaternion)ReadValue(json["rotation"], typeof(Quaternion), null);
            if (json["scale"] != null) go.m_Transform.m_LocalScale = (Vector3)ReadValue(json["scale"], typeof(Vector3), null);
            foreach (var c in comps)
            {
                string typeName = TypeNameOf(c);
                Component comp;
                if (typeName == "Transform" || typeName == "RectTransform") comp = go.m_Transform;
                else
                {
                    var type = TypeResolver.Find(typeName);
                    if (type == null) throw new UnityException("Prefab " + name + ": no component type " + typeName);
                    comp = (Component)Activator.CreateInstance(type, true);
                    InitDefaults(comp);
                    go.AttachComponent(comp);
                }
                var obj = c as JObject;
                if (obj != null)
                {
                    if (obj["enabled"] != null && comp is Behaviour) ((Behaviour)comp).m_Enabled = (bool)obj["enabled"];
                    var fields = obj["fields"] as JObject;
                    if (fields != null) pending.Add(new Pending { component = comp, fields = fields });
                }
            }
            var children = json["children"] as JArray;
            if (children != null)
            {
                foreach (JObject child in children) BuildObject(child, go.m_Transform, "GameObject", pending);
            }
            return go;
        }

        static string TypeNameOf(JToken c)
        {
            return c.Type == JTokenType.String ? (string)c : (string)c["type"];
        }

        internal static ScriptableObject LoadAsset(string file, string defaultName)
        {
            var json = JObject.Parse(File.ReadAllText(file));
            var type = TypeResolver.Find((string)json["type"]);
            if (type == null) throw new UnityException("Asset " + file + ": no type " + (string)json["type"]);
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            InitDefaults(so);
            so.name = defaultName;
            var fields = json["fields"] as JObject;
            if (fields != null) Fill(so, fields, null);
            Messages.Call(so, "Awake");
            Messages.Call(so, "OnEnable");
            return so;
        }

        static FieldInfo FindField(Type type, string name)
        {
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                var f = t.GetField(name, AllInstance);
                if (f != null) return f;
            }
            return null;
        }

        static void Fill(object target, JObject fields, GameObject root)
        {
            foreach (var p in fields.Properties())
            {
                var f = FindField(target.GetType(), p.Name);
                if (f == null)
                {
                    var prop = target.GetType().GetProperty(p.Name, BindingFlags.Instance | BindingFlags.Public);
                    if (prop != null && prop.CanWrite)
                    {
                        prop.SetValue(target, ReadValue(p.Value, prop.PropertyType, root));
                        continue;
                    }
                    throw new UnityException(target.GetType().Name + " has no field " + p.Name);
                }
                if (typeof(UnityEventBase).IsAssignableFrom(f.FieldType))
                {
                    var ev = (UnityEventBase)(f.GetValue(target) ?? New(f.FieldType));
                    foreach (JObject call in (JArray)p.Value)
                    {
                        var go = ResolvePath(root, (string)call["target"] ?? "");
                        ev.AddPersistent(go, (string)call["method"], call["arg"] == null ? null : call["arg"].ToObject<object>());
                    }
                    f.SetValue(target, ev);
                    continue;
                }
                f.SetValue(target, ReadValue(p.Value, f.FieldType, root));
            }
        }

        static GameObject ResolvePath(GameObject root, string path)
        {
            if (root == null) throw new UnityException("A path reference (" + path + ") needs a prefab");
            if (path == "" || path == ".") return root;
            var t = root.m_Transform.Find(path);
            if (t == null) throw new UnityException("Prefab " + root.name + ": no child " + path);
            return t.gameObject;
        }

        static object ReadValue(JToken token, Type type, GameObject root)
        {
            if (token.Type == JTokenType.Null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (typeof(Object).IsAssignableFrom(type) && token.Type == JTokenType.Object && IsArt(type))
            {
                var inline = (Object)Activator.CreateInstance(type, true);
                Fill(inline, (JObject)token, root);
                return inline;
            }
            if (typeof(Object).IsAssignableFrom(type)) return ReadReference((string)token, type, root);
            if (type.IsEnum)
            {
                if (token.Type == JTokenType.String) return Enum.Parse(type, (string)token, true);
                return Enum.ToObject(type, (long)token);
            }
            if (type.IsPrimitive || type == typeof(string) || type == typeof(decimal)) return token.ToObject(type);
            if (type == typeof(Color) && token.Type == JTokenType.String)
            {
                var hex = ((string)token).TrimStart('#');
                Func<int, float> ch = i => Convert.ToInt32(hex.Substring(i, 2), 16) / 255f;
                return new Color(ch(0), ch(2), ch(4), hex.Length >= 8 ? ch(6) : 1f);
            }
            if (token.Type == JTokenType.Array && (type == typeof(Vector2) || type == typeof(Vector3) || type == typeof(Vector4) || type == typeof(Color) || type == typeof(Quaternion) || type == typeof(Rect)))
            {
                var a = token.Select(x => (float)x).ToArray();
                if (type == typeof(Vector2)) return new Vector2(a[0], a[1]);
                if (type == typeof(Vector3)) return new Vector3(a[0], a[1], a.Length > 2 ? a[2] : 0f);
                if (type == typeof(Vector4)) return new Vector4(a[0], a[1], a[2], a[3]);
                if (type == typeof(Color)) return new Color(a[0], a[1], a[2], a.Length > 3 ? a[3] : 1f);
                if (type == typeof(Rect)) return new Rect(a[0], a[1], a[2], a[3]);
                return a.Length == 3 ? Quaternion.Euler(a[0], a[1], a[2]) : new Quaternion(a[0], a[1], a[2], a[3]);
            }
            if (type.IsArray)
            {
                var et = type.GetElementType();
                var items = ((JArray)token).Select(x => ReadValue(x, et, root)).ToArray();
                var arr = Array.CreateInstance(et, items.Length);
                for (int i = 0; i < items.Length; i++) arr.SetValue(items[i], i);
                return arr;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var et = type.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(type);
                foreach (var x in (JArray)token) list.Add(ReadValue(x, et, root));
                return list;
            }
            if (token.Type == JTokenType.Object)
            {
                var obj = New(type);
                var jo = (JObject)token;
                if (type == typeof(Rect))
                {
                    return new Rect((float?)jo["x"] ?? 0f, (float?)jo["y"] ?? 0f, (float?)jo["width"] ?? 0f, (float?)jo["height"] ?? 0f);
                }
                Fill(obj, jo, root);
                return obj;
            }
            return token.ToObject(type);
        }

        static Object ReadReference(string value, Type type, GameObject root)
        {
            if (value == null) return null;
            if (value.StartsWith("res:", StringComparison.Ordinal))
            {
                var asset = Resources.Load(value.Substring(4), type);
                if (asset == null) throw new UnityException("No resource " + value.Substring(4) + " of type " + type.Name);
                return asset;
            }
            if (IsArt(type))
            {
                var art = (Object)Activator.CreateInstance(type, true);
                art.name = value;
                return art;
            }
            int colon = value.IndexOf(':');
            var go = ResolvePath(root, colon < 0 ? value : value.Substring(0, colon));
            if (type == typeof(GameObject) || type == typeof(Object)) return go;
            var c = colon < 0 ? go.GetComponent(type) : go.GetComponents(type).FirstOrDefault(x => x.GetType().Name == value.Substring(colon + 1));
            if (c == null) throw new UnityException("Prefab " + root.name + ": " + value + " has no " + type.Name);
            return c;
        }
        #endregion
    }

    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (ReferenceEquals(original, null) || original.m_Destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            var go = original as GameObject;
            var comp = original as Component;
            if (go == null && comp != null) go = comp.m_GameObject;
            if (go == null)
            {
                var so = original as ScriptableObject;
                if (so != null)
                {
                    var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                    Serializer.CopyFields(so, copy, null, 0);
                    copy.name = so.name + "(Clone)";
                    Messages.Call(copy, "Awake");
                    Messages.Call(copy, "OnEnable");
                    return copy;
                }
                var other = (Object)Serializer.New(original.GetType());
                Serializer.CopyFields(original, other, null, 0);
                other.name = original.name + "(Clone)";
                return other;
            }

            var remap = new Dictionary<Object, Object>();
            var clone = CloneTree(go, null, remap);
            clone.name = go.name + "(Clone)";
            foreach (var pair in remap.ToList())
            {
                var src = pair.Key as Component;
                if (src == null || src is Transform) continue;
                Serializer.CopyFields(src, pair.Value, remap, 0);
            }
            var t = clone.m_Transform;
            if (position.HasValue)
            {
                if (parent != null) t.SetParentRaw(parent);
                t.position = position.Value;
                t.rotation = rotation ?? Quaternion.identity;
            }
            else if (parent != null)
            {
                if (worldSpace)
                {
                    var wp = go.m_Transform.position;
                    var wr = go.m_Transform.rotation;
                    t.SetParentRaw(parent);
                    t.position = wp;
                    t.rotation = wr;
                }
                else t.SetParentRaw(parent);
            }
            var tree = new List<GameObject>();
            clone.CollectTree(tree);
            int scene = parent != null && !parent.gameObject.m_IsAsset ? parent.gameObject.m_Scene : SceneManagement.SceneManager.s_ActiveHandle;
            foreach (var g in tree)
            {
                g.m_IsAsset = false;
                g.m_Scene = scene;
                GameObject.s_All.Add(g);
                foreach (var c in g.m_Components)
                {
                    var mb = c as MonoBehaviour;
                    if (mb != null) Host.RegisterBehaviour(mb);
                }
            }
            foreach (var g in tree)
            {
                if (!g.m_Destroyed && g.activeInHierarchy) g.RunActivation();
            }
            Object result = clone;
            if (comp != null) result = remap[comp];
            return result;
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> remap)
        {
            var go = new GameObject(src.name, true, src.m_Transform is RectTransform ? new[] { typeof(RectTransform) } : null);
            go.m_ActiveSelf = src.m_ActiveSelf;
            go.tag = src.tag;
            go.layer = src.layer;
            go.isStatic = src.isStatic;
            remap[src] = go;
            var st = src.m_Transform;
            var t = go.m_Transform;
            remap[st] = t;
            Serializer.CopyFields(st, t, null, 0);
            if (parent != null)
            {
                t.m_Parent = parent;
                parent.m_Children.Add(t);
            }
            foreach (var c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.AttachComponent(copy);
                var b = c as Behaviour;
                if (b != null) ((Behaviour)copy).m_Enabled = b.m_Enabled;
                remap[c] = copy;
            }
            foreach (var child in st.m_Children) CloneTree(child.gameObject, t, remap);
            return go;
        }
    }

}
