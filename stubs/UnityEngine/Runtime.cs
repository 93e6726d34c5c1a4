// Stand-in for Unity's Time, Application, Screen, PlayerPrefs, Debug, UnityException and the inspector
// attributes, headless. Application.persistentDataPath is a writable folder (GAME_PERSISTENT_DATA_PATH
// sets it); dataPath is the src folder, so dataPath + "/Resources/" is src/Resources/. PlayerPrefs are kept
// in a file under persistentDataPath; Debug writes to standard output.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public class UnityException : Exception
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
        public UnityException(string message, Exception inner) : base(message, inner) { }
    }

    public static class Time
    {
        static float s_Time, s_Unscaled, s_Delta, s_UnscaledDelta, s_LevelLoadTime;
        static int s_Frame;
        static readonly DateTime s_Start = DateTime.UtcNow;

        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        public static float maximumDeltaTime = 0.333f;

        public static float time { get { return s_Time; } }
        public static float deltaTime { get { return s_Delta; } }
        /// <summary>
        /// Returns the raw frame delta, unlike Unity, which smooths deltaTime over recent frames.
        /// </summary>
        public static float smoothDeltaTime { get { return s_Delta; } }
        public static float unscaledTime { get { return s_Unscaled; } }
        public static float unscaledDeltaTime { get { return s_UnscaledDelta; } }
        /// <summary>
        /// Equals time, unlike Unity, where fixedTime advances in fixedDeltaTime steps during the
        /// physics loop.
        /// </summary>
        public static float fixedTime { get { return s_Time; } }
        public static float fixedUnscaledTime { get { return s_Unscaled; } }
        public static float timeSinceLevelLoad { get { return s_Time - s_LevelLoadTime; } }
        public static int frameCount { get { return s_Frame; } }
        public static int renderedFrameCount { get { return s_Frame; } }
        /// <summary>
        /// Sums the unscaled frame deltas passed to BeginFrame rather than reading a real clock,
        /// unlike Unity, which reports wall time since startup.
        /// </summary>
        public static float realtimeSinceStartup { get { return s_Unscaled; } }

        /// <summary>
        /// Unity caps deltaTime at maximumDeltaTime. This stub does not, so a large dt passes
        /// through unchanged. For example, BeginFrame(1) with timeScale 0.5 adds 0.5 to time.
        /// </summary>
        internal static void BeginFrame(float dt)
        {
            s_Frame++;
            s_UnscaledDelta = dt;
            s_Unscaled += dt;
            s_Delta = dt * timeScale;
            s_Time += s_Delta;
        }

        internal static void LevelLoaded() { s_LevelLoadTime = s_Time; }

        internal static void ResetTime()
        {
            s_Time = s_Unscaled = s_Delta = s_UnscaledDelta = s_LevelLoadTime = 0f;
            s_Frame = 0;
            timeScale = 1f;
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
    }

    public enum SystemLanguage
    {
        Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7,
        Danish = 8, Dutch = 9, English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15,
        Greek = 16, Hebrew = 17, Icelandic = 19, Indonesian = 20, Italian = 21, Japanese = 22, Korean = 23,
        Latvian = 24, Lithuanian = 25, Norwegian = 26, Polish = 27, Portuguese = 28, Romanian = 29, Russian = 30,
        SerboCroatian = 31, Slovak = 32, Slovenian = 33, Spanish = 34, Swedish = 35, Thai = 36, Turkish = 37,
        Ukrainian = 38, Vietnamese = 39, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42, Hungarian = 18
    }

    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Application
    {
        internal static string s_DataPath;
        internal static string s_PersistentDataPath;
        static readonly List<string> s_OpenedUrls = new List<string>();

        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;
        public static event Action quitting;
        public static event Action<bool> focusChanged;

        /// <summary>True once the player has quit: Quit was called and that frame ended (the start ends then).</summary>
        public static bool HasQuit { get; private set; }
        static bool s_QuitRequested;

        /// <summary>The URLs that OpenURL was asked to open (nothing is opened headless).</summary>
        public static IList<string> OpenedUrls { get { return s_OpenedUrls; } }

        public static string dataPath
        {
            get
            {
                if (s_DataPath == null) s_DataPath = FindSrcFolder();
                return s_DataPath;
            }
        }

        public static string persistentDataPath
        {
            get
            {
                if (s_PersistentDataPath == null)
                {
                    var p = Environment.GetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH");
                    if (string.IsNullOrEmpty(p)) p = Path.Combine(Path.GetTempPath(), "game-persistent");
                    Directory.CreateDirectory(p);
                    s_PersistentDataPath = p.Replace('\\', '/').TrimEnd('/');
                }
                return s_PersistentDataPath;
            }
        }

        public static string streamingAssetsPath { get { return dataPath + "/StreamingAssets"; } }

        public static string temporaryCachePath
        {
            get
            {
                var p = persistentDataPath + "/Cache";
                Directory.CreateDirectory(p);
                return p;
            }
        }

        static string FindSrcFolder()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            for (; dir != null; dir = dir.Parent)
            {
                if (File.Exists(Path.Combine(dir.FullName, "src", "Game.csproj"))) return Path.Combine(dir.FullName, "src").Replace('\\', '/');
                if (File.Exists(Path.Combine(dir.FullName, "Game.csproj"))) return dir.FullName.Replace('\\', '/');
            }
            return Directory.GetCurrentDirectory().Replace('\\', '/');
        }

        /// <summary>
        /// A settable field fixed to Android here, unlike Unity, where platform is read-only and
        /// reports the actual running platform. isMobilePlatform follows whatever value is
        /// assigned.
        /// </summary>
        public static RuntimePlatform platform = RuntimePlatform.Android;
        public static string version = "1.0.0";
        public static string identifier = "com.game.match3";
        public static string bundleIdentifier { get { return identifier; } }
        public static string productName = "Match3";
        public static string companyName = "Game";
        public static string absoluteURL { get { return ""; } }
        /// <summary>
        /// Both values are constants here, unlike Unity, where they depend on whether the code runs
        /// in the editor and in play mode.
        /// </summary>
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static bool isWebPlayer { get { return false; } }
        public static bool isConsolePlatform { get { return false; } }
        public static string loadedLevelName { get { return SceneManagement.SceneManager.GetActiveScene().name; } }
        public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }
        /// <summary>
        /// A settable field fixed to English, unlike Unity, which reports the device language and
        /// cannot be assigned.
        /// </summary>
        public static SystemLanguage systemLanguage = SystemLanguage.English;
        /// <summary>Not reachable (there is no network here) unless a test says otherwise (SimulateInternetReachability).</summary>
        public static NetworkReachability internetReachability { get; private set; }
        public static int targetFrameRate { get; set; }
        public static bool runInBackground { get; set; }
        public static ThreadPriority backgroundLoadingPriority { get; set; }

        public static void OpenURL(string url)
        {
            s_OpenedUrls.Add(url);
            Console.WriteLine("[Application] OpenURL " + url);
        }

        /// <summary>Quits as Unity does, after the current frame (after the next one when called between frames).</summary>
        public static void Quit()
        {
            s_QuitRequested = true;
        }

        /// <summary>At a frame's end, when Quit was called: OnApplicationQuit goes to every behaviour and the player is marked as quit.</summary>
        internal static void QuitIfRequested()
        {
            if (!s_QuitRequested || HasQuit) return;
            HasQuit = true;
            var q = quitting;
            if (q != null) q();
            foreach (var mb in Host.s_Behaviours.ToArray())
            {
                if (!mb.m_Destroyed) Messages.Send(mb, "OnApplicationQuit", null);
            }
        }

        /// <summary>
        /// The exit code is ignored here, unlike Unity, which passes it to the process on platforms
        /// that support it.
        /// </summary>
        public static void Quit(int exitCode) { Quit(); }

        /// <summary>Not a Unity API: sends OnApplicationPause(paused) to every behaviour, as the OS does.</summary>
        public static void SimulatePause(bool paused)
        {
            var f = focusChanged;
            if (f != null) f(!paused);
            foreach (var mb in Host.s_Behaviours.ToArray())
            {
                if (!mb.m_Destroyed) Messages.Send(mb, "OnApplicationPause", paused);
            }
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            var l = logMessageReceived;
            if (l != null) l(condition, stackTrace, type);
        }

        public static void RegisterLogCallback(LogCallback handler) { logMessageReceived += handler; }

        /// <summary>Not a Unity API: what internetReachability reports, as a phone's settings would (for tests).</summary>
        public static void SimulateInternetReachability(NetworkReachability reachability)
        {
            internetReachability = reachability;
        }

        internal static void ResetState()
        {
            HasQuit = false;
            s_QuitRequested = false;
            internetReachability = NetworkReachability.NotReachable;
            s_OpenedUrls.Clear();
        }
    }

    public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }

    public enum ScreenOrientation
    {
        Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5,
        Landscape = 3
    }

    public struct Resolution
    {
        public int width;
        public int height;
        public int refreshRate;
        public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
    }

    public static class Screen
    {
        static int s_Width = 1080, s_Height = 1920;

        public static int width { get { return s_Width; } }
        public static int height { get { return s_Height; } }
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
        public static int sleepTimeout { get; set; }
        public static bool fullScreen { get; set; } = true;
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; }
        public static bool autorotateToLandscapeRight { get; set; }
        /// <summary>
        /// The safe area is the whole screen here, unlike Unity, which removes notches and system
        /// bars on devices that have them.
        /// </summary>
        public static Rect safeArea { get { return new Rect(0, 0, s_Width, s_Height); } }
        /// <summary>
        /// The refresh rate is always 60 here, unlike Unity, which reports the display's actual
        /// rate.
        /// </summary>
        public static Resolution currentResolution { get { return new Resolution { width = s_Width, height = s_Height, refreshRate = 60 }; } }
        public static Resolution[] resolutions { get { return new[] { currentResolution }; } }

        /// <summary>
        /// Width and height change immediately here, unlike Unity, which applies a resolution
        /// switch when the current frame ends.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            s_Width = width;
            s_Height = height;
            fullScreen = fullscreen;
        }

        /// <summary>
        /// preferredRefreshRate is ignored here.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate) { SetResolution(width, height, fullscreen); }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public sealed class PlayerPrefsException : Exception
    {
        public PlayerPrefsException(string error) : base(error) { }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_Values;
        static string s_Path;

        static string FilePath { get { return Application.persistentDataPath + "/PlayerPrefs.json"; } }

        internal static void Reload()
        {
            s_Values = null;
        }

        static Dictionary<string, object> Values
        {
            get
            {
                if (s_Values == null || s_Path != FilePath)
                {
                    s_Path = FilePath;
                    s_Values = new Dictionary<string, object>();
                    if (File.Exists(s_Path))
                    {
                        var obj = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(s_Path));
                        foreach (var p in obj.Properties())
                        {
                            var v = (Newtonsoft.Json.Linq.JObject)p.Value;
                            string type = (string)v["t"];
                            if (type == "i") s_Values[p.Name] = (int)v["v"];
                            else if (type == "f") s_Values[p.Name] = (float)v["v"];
                            else s_Values[p.Name] = (string)v["v"];
                        }
                    }
                }
                return s_Values;
            }
        }

        static void Write()
        {
            var obj = new Newtonsoft.Json.Linq.JObject();
            foreach (var kv in Values)
            {
                string t = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
                obj[kv.Key] = new Newtonsoft.Json.Linq.JObject { { "t", t }, { "v", Newtonsoft.Json.Linq.JToken.FromObject(kv.Value) } };
            }
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, obj.ToString());
        }

        /// <summary>
        /// Each setter rewrites the whole JSON file at once, unlike Unity, which keeps changes in
        /// memory until Save or quit. So here a value set just before a crash is still on disk.
        /// </summary>
        public static void SetInt(string key, int value) { Values[key] = value; Write(); }
        public static void SetFloat(string key, float value) { Values[key] = value; Write(); }
        public static void SetString(string key, string value) { Values[key] = value ?? ""; Write(); }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
        }

        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue;
        }

        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { if (Values.Remove(key)) Write(); }
        public static void DeleteAll() { Values.Clear(); Write(); }
        public static void Save() { Write(); }
    }

    public interface ILogger
    {
        bool logEnabled { get; set; }
        void Log(object message);
    }

    class ConsoleLogger : ILogger
    {
        public bool logEnabled { get; set; } = true;
        public void Log(object message) { Debug.Log(message); }
    }

    /// <summary>Unity's Debug, writing to standard output.</summary>
    public static class Debug
    {
        static readonly ILogger s_Logger = new ConsoleLogger();

        public static ILogger unityLogger { get { return s_Logger; } }
        public static ILogger logger { get { return s_Logger; } }
        public static bool isDebugBuild { get { return true; } }
        public static bool developerConsoleVisible { get; set; }

        static void Write(LogType type, object message)
        {
            if (!s_Logger.logEnabled && type != LogType.Exception) return;
            string text = message == null ? "Null" : message.ToString();
            string prefix = type == LogType.Log ? "" : type == LogType.Warning ? "Warning: " : type == LogType.Exception ? "Exception: " : "Error: ";
            Console.WriteLine(prefix + text);
            // The stack trace passed to logMessageReceived handlers is always empty here, unlike
            // Unity, which supplies the trace of the log call.
            Application.RaiseLog(text, "", type);
        }

        public static void Log(object message) { Write(LogType.Log, message); }
        /// <summary>
        /// The context object is ignored here, unlike Unity, where the editor uses it to highlight
        /// the object a message refers to.
        /// </summary>
        public static void Log(object message, Object context) { Write(LogType.Log, message); }
        public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(CultureInfo.InvariantCulture, format, args)); }
        public static void LogFormat(Object context, string format, params object[] args) { LogFormat(format, args); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
        public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(CultureInfo.InvariantCulture, format, args)); }
        public static void LogWarningFormat(Object context, string format, params object[] args) { LogWarningFormat(format, args); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogError(object message, Object context) { Write(LogType.Error, message); }
        public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(CultureInfo.InvariantCulture, format, args)); }
        public static void LogErrorFormat(Object context, string format, params object[] args) { LogErrorFormat(format, args); }
        public static void LogException(Exception exception) { Write(LogType.Exception, exception); }
        public static void LogException(Exception exception, Object context) { Write(LogType.Exception, exception); }
        public static void LogAssertion(object message) { Write(LogType.Assert, message); }

        /// <summary>
        /// These run in every build here, unlike Unity, where Debug.Assert calls are conditional on
        /// UNITY_ASSERTIONS and are stripped from builds without it.
        /// </summary>
        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message); }
        public static void Assert(bool condition, string message) { if (!condition) Write(LogType.Assert, message); }
        public static void Assert(bool condition, object message, Object context) { if (!condition) Write(LogType.Assert, message); }
        public static void AssertFormat(bool condition, string format, params object[] args) { if (!condition) Write(LogType.Assert, string.Format(format, args)); }

        /// <summary>
        /// These do nothing here, unlike Unity, where they draw lines in the editor's Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration, bool depthTest) { }
        /// <summary>
        /// Does nothing here, unlike Unity, where it pauses the editor.
        /// </summary>
        public static void Break() { }
        public static void ClearDeveloperConsole() { }
    }

    #region Inspector attributes
    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public abstract class PropertyAttribute : Attribute
    {
        public int order { get; set; }
    }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = true)]
    public class HeaderAttribute : PropertyAttribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Class | AttributeTargets.Struct, Inherited = true, AllowMultiple = true)]
    public class SpaceAttribute : PropertyAttribute
    {
        public readonly float height;
        public SpaceAttribute() { height = 8f; }
        public SpaceAttribute(float height) { this.height = height; }
    }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public class TooltipAttribute : PropertyAttribute
    {
        public readonly string tooltip;
        public TooltipAttribute(string tooltip) { this.tooltip = tooltip; }
    }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public sealed class RangeAttribute : PropertyAttribute
    {
        public readonly float min;
        public readonly float max;
        public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
    }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public sealed class MinAttribute : PropertyAttribute
    {
        public readonly float min;
        public MinAttribute(float min) { this.min = min; }
    }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public class TextAreaAttribute : PropertyAttribute
    {
        public readonly int minLines;
        public readonly int maxLines;
        public TextAreaAttribute() { minLines = 3; maxLines = 3; }
        public TextAreaAttribute(int minLines, int maxLines) { this.minLines = minLines; this.maxLines = maxLines; }
    }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public sealed class MultilineAttribute : PropertyAttribute
    {
        public readonly int lines;
        public MultilineAttribute() { lines = 3; }
        public MultilineAttribute(int lines) { this.lines = lines; }
    }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public sealed class ColorUsageAttribute : PropertyAttribute
    {
        public readonly bool showAlpha;
        public ColorUsageAttribute(bool showAlpha) { this.showAlpha = showAlpha; }
        /// <summary>
        /// The hdr flag is ignored here, unlike Unity, which keeps it for the color picker.
        /// </summary>
        public ColorUsageAttribute(bool showAlpha, bool hdr) { this.showAlpha = showAlpha; }
    }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public sealed class DelayedAttribute : PropertyAttribute { }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public Type m_Type1;
        public Type m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3)
        {
            m_Type0 = requiredComponent;
            m_Type1 = requiredComponent2;
            m_Type2 = requiredComponent3;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteAlways : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DisallowMultipleComponent : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class SelectionBaseAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { }
        public AddComponentMenu(string menuName, int order) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }
        public string fileName { get; set; }
        public int order { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class HelpURLAttribute : Attribute
    {
        public HelpURLAttribute(string url) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DefaultExecutionOrder : Attribute
    {
        public int order { get; private set; }
        public DefaultExecutionOrder(int order) { this.order = order; }
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class ContextMenu : Attribute
    {
        public ContextMenu(string itemName) { }
        public ContextMenu(string itemName, bool isValidateFunction) { }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class ContextMenuItemAttribute : PropertyAttribute
    {
        public ContextMenuItemAttribute(string name, string function) { }
    }

    public enum RuntimeInitializeLoadType { AfterSceneLoad = 0, BeforeSceneLoad = 1 }

    [AttributeUsage(AttributeTargets.Method)]
    public class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        public RuntimeInitializeOnLoadMethodAttribute() { }
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType) { }
    }
    #endregion
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName) { this.oldName = oldName; }
        public string oldName { get; private set; }
    }
}
