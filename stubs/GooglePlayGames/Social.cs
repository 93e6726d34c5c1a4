// Stand-in for Unity's Social API front (UnityEngine.Social, UnityEngine.SocialPlatforms), the sign-in entry
// that Google Play Games plugs into (PlayGamesPlatform.Activate makes it the active platform). With no
// platform activated, the local user cannot sign in either: Authenticate answers false on the next frame.
using System;
using Services;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        static ISocialPlatform s_Active;

        public static ISocialPlatform Active
        {
            get
            {
                if (s_Active == null) s_Active = new NoSocialPlatform();
                return s_Active;
            }
            set { s_Active = value; }
        }

        public static ILocalUser localUser { get { return Active.localUser; } }

        sealed class NoSocialPlatform : ISocialPlatform, ILocalUser
        {
            public ILocalUser localUser { get { return this; } }

            public void Authenticate(Action<bool> callback)
            {
                ServiceCallbacks.NextFrame(() => callback?.Invoke(false));
            }
        }
    }
}
