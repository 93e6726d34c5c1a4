using DebugTools;
using UnityEngine;

public static class WindowManagerSettingsManager
{
    /// <summary>
    /// The path where the settings resources.
    /// </summary>
    public const string resources = "Assets/ElmeNex/GUI/Resources";

    /// <summary>
    /// Reading this field directly skips the lazy load and can return null; use Settings.
    /// </summary>
    public static WindowManagerSettings settings;

    /// <summary>
    /// Gets the settings for the Window Manager loaded from its scriptable object. 
    /// </summary>
    public static WindowManagerSettings Settings
    {
        get
        {
            // Loads on first read. If the asset is missing, every read retries the load and logs
            // an error.
            if (settings == null)
            {
                LoadSettings();
            }

            return settings;
        }
        private set
        {
            settings = value;
        }
    }

    public static void LoadSettings()
    {
        Debugger.LogInfo("Loading settings from scriptable object.");
        // The path is relative to a Resources folder and has no file extension.
        settings = Resources.Load("WindowManagerSettings", typeof(WindowManagerSettings)) as WindowManagerSettings;
        if (settings == null)
        {
            Debugger.LogError("There are no settings to load.");
        }
    }
}
