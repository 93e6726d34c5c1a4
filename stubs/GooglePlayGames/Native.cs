// Stand-in for the Google Play Games plugin's native layer (GooglePlayGames.Native.PInvoke and .Cwrapper),
// as far as the plugin fragments kept in src call it. There is no native Play Games library here: the
// video-capture query answers ERROR_NOT_AUTHORIZED (nobody is signed in) with no capabilities, and there is
// no native memory to free.
using System;
using System.Runtime.InteropServices;
using GooglePlayGames.Native.Cwrapper;

namespace GooglePlayGames
{
    /// <summary>A client for OAuth tokens (none are issued: the player is not signed in).</summary>
    public interface TokenClient
    {
    }
}

namespace GooglePlayGames.Native.PInvoke
{
    /// <summary>Owns a handle of the native library and frees it once, on Dispose.</summary>
    public abstract class BaseReferenceHolder : IDisposable
    {
        readonly HandleRef m_SelfPointer;
        bool m_Disposed;

        protected BaseReferenceHolder(IntPtr pointer)
        {
            m_SelfPointer = new HandleRef(this, pointer);
        }

        protected abstract void CallDispose(HandleRef selfPointer);

        protected HandleRef SelfPtr()
        {
            if (m_Disposed) throw new InvalidOperationException("Attempted to use object after it was cleaned up");
            return m_SelfPointer;
        }

        public void Dispose()
        {
            if (m_Disposed) return;
            CallDispose(m_SelfPointer);
            m_Disposed = true;
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>The platform settings the native client is built with.</summary>
    public class PlatformConfiguration
    {
    }

    public class NativeVideoCapabilities
    {
        readonly IntPtr m_Pointer;

        NativeVideoCapabilities(IntPtr pointer)
        {
            m_Pointer = pointer;
        }

        public static NativeVideoCapabilities FromPointer(IntPtr pointer)
        {
            if (pointer.Equals(IntPtr.Zero)) return null;
            return new NativeVideoCapabilities(pointer);
        }
    }
}

namespace GooglePlayGames.Native.Cwrapper
{
    public static class CommonErrorStatus
    {
        public enum ResponseStatus
        {
            VALID = 1,
            VALID_BUT_STALE = 2,
            ERROR_LICENSE_CHECK_FAILED = -1,
            ERROR_INTERNAL = -2,
            ERROR_NOT_AUTHORIZED = -3,
            ERROR_VERSION_UPDATE_REQUIRED = -4,
            ERROR_TIMEOUT = -5
        }
    }

    public static class VideoManager
    {
        public static void VideoManager_GetCaptureCapabilitiesResponse_Dispose(HandleRef self)
        {
            // the response was not allocated by any native library
        }

        public static CommonErrorStatus.ResponseStatus VideoManager_GetCaptureCapabilitiesResponse_GetStatus(HandleRef self)
        {
            return CommonErrorStatus.ResponseStatus.ERROR_NOT_AUTHORIZED;
        }

        public static IntPtr VideoManager_GetCaptureCapabilitiesResponse_GetVideocapabilities(HandleRef self)
        {
            return IntPtr.Zero;
        }
    }
}
