// Part of the headless Unity stand-in: calls Unity's messages (Awake, Start, Update, OnEnable…) by name, as
// Unity does, private ones and those declared on base classes too. A message that returns IEnumerator is
// started as a coroutine, as Unity does with "IEnumerator Start()".
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> s_Cache = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();

        static MethodInfo[] Find(Type type, string name)
        {
            Dictionary<string, MethodInfo[]> byName;
            if (!s_Cache.TryGetValue(type, out byName)) s_Cache[type] = byName = new Dictionary<string, MethodInfo[]>();
            MethodInfo[] found;
            if (byName.TryGetValue(name, out found)) return found;
            var list = new List<MethodInfo>();
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
            {
                foreach (var m in t.GetMethods(Flags))
                {
                    if (m.Name == name && !m.IsGenericMethodDefinition && !list.Exists(x => SameSignature(x, m))) list.Add(m);
                }
                if (list.Count > 0) break;
            }
            byName[name] = found = list.ToArray();
            return found;
        }

        static bool SameSignature(MethodInfo a, MethodInfo b)
        {
            var pa = a.GetParameters();
            var pb = b.GetParameters();
            if (pa.Length != pb.Length) return false;
            for (int i = 0; i < pa.Length; i++) if (pa[i].ParameterType != pb[i].ParameterType) return false;
            return true;
        }

        internal static bool Has(object target, string name)
        {
            return Find(target.GetType(), name).Length > 0;
        }

        /// <summary>Calls a parameterless message; a coroutine message is started as a coroutine.</summary>
        internal static void Call(object target, string name)
        {
            Send(target, name, null);
        }

        /// <summary>Calls a message with no argument or with the one given; true if the target has it.</summary>
        internal static bool Send(object target, string name, object arg)
        {
            MethodInfo m = Pick(target, name, arg);
            if (m == null) return false;
            object result;
            try
            {
                var ps = m.GetParameters();
                result = m.Invoke(target, ps.Length == 0 ? null : new[] { arg ?? Default(ps[0].ParameterType) });
            }
            catch (Exception e)
            {
                Host.Report(e);
                return true;
            }
            var routine = result as IEnumerator;
            var mb = target as MonoBehaviour;
            if (routine != null && mb != null && mb.gameObject != null && mb.gameObject.activeInHierarchy) Host.StartCoroutine(mb, routine, name);
            return true;
        }

        /// <summary>Calls a method by name and returns its result (StartCoroutine(string)).</summary>
        internal static object Invoke(object target, string name, object arg)
        {
            MethodInfo m = Pick(target, name, arg);
            if (m == null) return null;
            var ps = m.GetParameters();
            return m.Invoke(target, ps.Length == 0 ? null : new[] { arg ?? Default(ps[0].ParameterType) });
        }

        static MethodInfo Pick(object target, string name, object arg)
        {
            var candidates = Find(target.GetType(), name);
            MethodInfo best = null;
            foreach (var m in candidates)
            {
                var ps = m.GetParameters();
                if (arg == null && ps.Length == 0) return m;
                if (ps.Length == 1 && (arg == null || ps[0].ParameterType.IsInstanceOfType(arg))) best = best ?? m;
                if (ps.Length == 0 && best == null) best = m;
            }
            return best;
        }

        static object Default(Type t)
        {
            return t.IsValueType ? Activator.CreateInstance(t) : null;
        }
    }
}
