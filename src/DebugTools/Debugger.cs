/*
 * Levelled, coloured logging: each public method passes its level and a default colour (yellow for
 * warnings, red for errors, white otherwise) to the private Log. That Log filters the message,
 * wraps it in a colour tag and sends it to Unity's matching call.
 */
namespace DebugTools
{
    /// <summary>
    /// Log compares these values with &lt;, so their order is the filter: at threshold Info (2),
    /// Warning (3) passes and Debug (1) is dropped.
    /// </summary>
    public enum LogLevel
    {
        Verbose = 0,
        Debug = 1,
        Info = 2,
        Warning = 3,
        Error = 4,
    }

    /// <summary>
    /// Colours a log line takes (rich-text colour names).
    /// </summary>
    public enum LogColor
    {
        white,
        aqua,
        navy,
        yellow,
        orange,
        green,
        red,
        cyan,
    }

    /// <summary>
    /// Levelled logging for the window framework: a message below LogLevel, or any while Enabled is false, is dropped.
    /// </summary>
    public static class Debugger
    {
        public static bool Enabled = true;
        public static LogLevel LogLevel = LogLevel.Verbose;

        public static void LogVerbose(object message, LogColor color = LogColor.white)
        {
            Log(LogLevel.Verbose, message, color);
        }

        public static void LogDebug(object message, LogColor color = LogColor.white)
        {
            Log(LogLevel.Debug, message, color);
        }

        public static void LogInfo(object message, LogColor color = LogColor.white)
        {
            Log(LogLevel.Info, message, color);
        }

        public static void LogWarning(object message, LogColor color = LogColor.yellow)
        {
            Log(LogLevel.Warning, message, color);
        }

        public static void LogError(object message, LogColor color = LogColor.red)
        {
            Log(LogLevel.Error, message, color);
        }

        static void Log(LogLevel level, object message, LogColor color)
        {
            if (!Enabled || level < LogLevel)
            {
                return;
            }
            // The enum name becomes the tag, e.g. aqua gives "<color=aqua>text</color>", so
            // LogColor names must stay valid rich-text colours.
            string text = string.Format("<color={0}>{1}</color>", color, message);
            // Verbose, Debug and Info all go to Debug.Log.
            if (level == LogLevel.Error)
            {
                UnityEngine.Debug.LogError(text);
            }
            else if (level == LogLevel.Warning)
            {
                UnityEngine.Debug.LogWarning(text);
            }
            else
            {
                UnityEngine.Debug.Log(text);
            }
        }
    }
}
