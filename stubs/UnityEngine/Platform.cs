// Stand-in for Unity's Android bridge (AndroidJavaClass/AndroidJavaObject), answering as a device without the
// Java services the game asks for: a Java call reaches nothing and returns the type's default (a Java object is
// a new empty handle, so chained calls go on), and every call is recorded (Calls: not a Unity API) for tests to
// check. (Social lives with the Play Games stand-in, stubs/GooglePlayGames/Social.cs.)
using System;
using System.Collections.Generic;

namespace UnityEngine
{

    public class AndroidJavaObject : IDisposable
    {
        /// <summary>Every Java call made, as "class.member" (not a Unity API).</summary>
        public static readonly List<string> Calls = new List<string>();

        readonly string m_ClassName;

        public AndroidJavaObject(string className, params object[] args) { m_ClassName = className; }

        public string ClassName { get { return m_ClassName; } }

        static T Answer<T>(string className, string member)
        {
            Calls.Add(className + "." + member);
            if (typeof(AndroidJavaObject).IsAssignableFrom(typeof(T))) return (T)(object)new AndroidJavaObject(className + "." + member);
            return default(T);
        }

        public void Call(string methodName, params object[] args) { Answer<object>(m_ClassName, methodName); }
        public T Call<T>(string methodName, params object[] args) { return Answer<T>(m_ClassName, methodName); }
        public void CallStatic(string methodName, params object[] args) { Answer<object>(m_ClassName, methodName); }
        public T CallStatic<T>(string methodName, params object[] args) { return Answer<T>(m_ClassName, methodName); }
        public T Get<T>(string fieldName) { return Answer<T>(m_ClassName, fieldName); }
        public T GetStatic<T>(string fieldName) { return Answer<T>(m_ClassName, fieldName); }
        public void Set<T>(string fieldName, T val) { Answer<object>(m_ClassName, fieldName); }
        public void SetStatic<T>(string fieldName, T val) { Answer<object>(m_ClassName, fieldName); }

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
