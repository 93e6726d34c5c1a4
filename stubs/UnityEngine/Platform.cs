// Stand-in for Unity's Android bridge (AndroidJavaClass/AndroidJavaObject) and Social
// (UnityEngine.SocialPlatforms), answering as a device without those services: a Java call reaches nothing and
// returns the type's default (a Java object is a new empty handle, so chained calls go on), and every call is
// recorded (Calls: not a Unity API) for tests to check; the local user is never signed in and social reports
// fail.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public class AndroidJavaException : Exception
    {
        public AndroidJavaException(string message) : base(message) { }
    }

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

    public static class Social
    {
        static readonly LocalUser s_User = new LocalUser();

        public static ILocalUser localUser { get { return s_User; } }

        public static void ReportScore(long score, string board, Action<bool> callback) { if (callback != null) callback(false); }
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { if (callback != null) callback(false); }
        public static void ShowAchievementsUI() { }
        public static void ShowLeaderboardUI() { }

        class LocalUser : ILocalUser
        {
            public string userName { get { return ""; } }
            public string id { get { return "0"; } }
            public bool underage { get { return false; } }
            public bool authenticated { get { return false; } }
            public IUserProfile[] friends { get { return new IUserProfile[0]; } }

            /// <summary>No sign-in service: the callback hears of a failure.</summary>
            public void Authenticate(Action<bool> callback) { if (callback != null) callback(false); }
            public void Authenticate(Action<bool, string> callback) { if (callback != null) callback(false, "No social platform"); }
            public void LoadFriends(Action<bool> callback) { if (callback != null) callback(false); }
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
        bool underage { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        bool authenticated { get; }
        IUserProfile[] friends { get; }
        void Authenticate(Action<bool> callback);
        void Authenticate(Action<bool, string> callback);
        void LoadFriends(Action<bool> callback);
    }
}
