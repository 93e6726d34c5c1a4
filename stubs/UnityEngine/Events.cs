// Stand-in for Unity's UnityEngine.Events: UnityEvent keeps its persistent calls (set in a prefab, copied by
// Instantiate) and its runtime listeners (AddListener), and Invoke calls both.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    public enum UnityEventCallState { Off = 0, EditorAndRuntime = 1, RuntimeOnly = 2 }

    [Serializable]
    internal class PersistentCall
    {
        public Object target;
        public string method;
        public object argument;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] internal List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        [NonSerialized] internal List<Delegate> m_Runtime = new List<Delegate>();

        internal void AddPersistent(Object target, string method, object argument)
        {
            m_PersistentCalls.Add(new PersistentCall { target = target, method = method, argument = argument });
        }

        public int GetPersistentEventCount() { return m_PersistentCalls.Count; }
        public string GetPersistentMethodName(int index) { return m_PersistentCalls[index].method; }
        public Object GetPersistentTarget(int index) { return m_PersistentCalls[index].target; }
        /// <summary>
        /// The state is ignored in this stub, so a persistent call set to Off is still run by
        /// Invoke, unlike Unity, which skips a persistent call whose state is Off.
        /// </summary>
        public void SetPersistentListenerState(int index, UnityEventCallState state) { }

        public void RemoveAllListeners() { m_Runtime.Clear(); }

        protected void AddDelegate(Delegate d) { if (d != null) m_Runtime.Add(d); }
        protected void RemoveDelegate(Delegate d) { m_Runtime.Remove(d); }

        protected void InvokeAll(object[] args)
        {
            foreach (var call in m_PersistentCalls.ToArray())
            {
                if (call.target == null || string.IsNullOrEmpty(call.method)) continue;
                object target = call.target;
                var go = target as GameObject;
                MethodInfo m = null;
                object[] callArgs = call.argument != null ? new[] { call.argument } : args;
                // A GameObject target is searched component by component for a method of that name
                // before GameObject's own methods are tried, unlike Unity, where each persistent
                // call is bound to the one object it names and to that object's type.
                if (go != null)
                {
                    foreach (var c in go.GetComponents<Component>())
                    {
                        m = FindMethod(c.GetType(), call.method, callArgs);
                        if (m != null) { target = c; break; }
                    }
                    if (m == null) m = FindMethod(typeof(GameObject), call.method, callArgs);
                }
                else m = FindMethod(target.GetType(), call.method, callArgs);
                if (m == null)
                {
                    Debug.LogError("UnityEvent: no method " + call.method + " on " + call.target.name);
                    continue;
                }
                var ps = m.GetParameters();
                object[] actual = new object[ps.Length];
                for (int i = 0; i < ps.Length; i++)
                {
                    object a = callArgs != null && i < callArgs.Length ? callArgs[i] : null;
                    if (a != null && !ps[i].ParameterType.IsInstanceOfType(a)) a = Convert.ChangeType(a, ps[i].ParameterType);
                    actual[i] = a;
                }
                try
                {
                    m.Invoke(target, actual);
                }
                catch (TargetInvocationException e)
                {
                    Host.Report(e);
                }
            }
            foreach (var d in m_Runtime.ToArray())
            {
                try
                {
                    d.DynamicInvoke(args);
                }
                catch (TargetInvocationException e)
                {
                    Host.Report(e);
                }
            }
        }

        static MethodInfo FindMethod(Type type, string name, object[] args)
        {
            int n = args == null ? 0 : args.Length;
            MethodInfo fallback = null;
            foreach (var m in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                // Here a method is picked by name and parameter count alone, while Unity resolves
                // a persistent call by its method name together with the argument type stored with
                // it.
                if (m.Name != name) continue;
                int pc = m.GetParameters().Length;
                if (pc == n) return m;
                if (pc == 0 || pc == 1) fallback = m;
            }
            var prop = type.GetProperty(name, BindingFlags.Instance | BindingFlags.Public);
            if (prop != null && prop.CanWrite) return prop.GetSetMethod();
            return fallback;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddDelegate(call); }
        public void RemoveListener(UnityAction call) { RemoveDelegate(call); }
        public void Invoke() { InvokeAll(new object[0]); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddDelegate(call); }
        public void RemoveListener(UnityAction<T0> call) { RemoveDelegate(call); }
        public void Invoke(T0 arg0) { InvokeAll(new object[] { arg0 }); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { AddDelegate(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { RemoveDelegate(call); }
        public void Invoke(T0 arg0, T1 arg1) { InvokeAll(new object[] { arg0, arg1 }); }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) { AddDelegate(call); }
        public void RemoveListener(UnityAction<T0, T1, T2> call) { RemoveDelegate(call); }
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) { InvokeAll(new object[] { arg0, arg1, arg2 }); }
    }
}
