using System;
using UnityEngine;

/// <summary>
/// The game's log: Unity's Debug with a colour and a priority. While enableDebug is false, plain logs are
/// dropped; warnings and errors always pass.
/// </summary>
public class Debug
{
    public enum Priority
    {
        Low,
        Medium,
        High,
        HIGH,
        Message,
        ERROR,
    }

    public static bool enableDebug = true;

    public static bool isDebugBuild
    {
        get { return UnityEngine.Debug.isDebugBuild; }
    }

    public static void Log(object message)
    {
        if (enableDebug)
        {
            UnityEngine.Debug.Log(message);
        }
    }

    public static void Log(object message, UnityEngine.Object context)
    {
        Log(message);
    }

    public static void Log(object message, Priority priority)
    {
        if (priority == Priority.ERROR)
        {
            LogError(message);
            return;
        }
        Log(message);
    }

    public static void Log(object message, Color color, Priority priority)
    {
        if (priority == Priority.ERROR)
        {
            LogError(message);
            return;
        }
        Log(string.Format("<color=#{0}>{1}</color>", ColorToHex(color), message));
    }

    public static void Log(object message, Color color)
    {
        Log(message, color, Priority.Low);
    }

    /// <summary>
    /// A coloured log that names the object it comes from.
    /// </summary>
    public static void Log(object message, Color color, string sender)
    {
        Log(string.Format("{0}: {1}", sender, message), color, Priority.Low);
    }

    public static void Log(object message, float value)
    {
        Log(message + " " + value);
    }

    public static void LogFormat(string format, params object[] args)
    {
        Log(string.Format(format, args));
    }

    public static void LogWarning(object message)
    {
        UnityEngine.Debug.LogWarning(message);
    }

    public static void LogWarning(object message, UnityEngine.Object context)
    {
        UnityEngine.Debug.LogWarning(message);
    }

    public static void LogError(object message)
    {
        UnityEngine.Debug.LogError(message);
    }

    public static void LogError(object message, UnityEngine.Object context)
    {
        UnityEngine.Debug.LogError(message);
    }

    public static void LogException(Exception exception)
    {
        UnityEngine.Debug.LogException(exception);
    }

    public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration)
    {
    }

    public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration)
    {
    }

    static string ColorToHex(Color color)
    {
        Color32 c = color;
        return string.Format("{0:X2}{1:X2}{2:X2}{3:X2}", c.r, c.g, c.b, c.a);
    }
}

namespace DebugG
{
    /// <summary>
    /// The game's log under the name some files import; the same as the global Debug.
    /// </summary>
    public class Debug : global::Debug
    {
    }
}
