/*
 * Serializable record describing one window for the window manager. It holds the window's type,
 * prefab path, id, connections, navigation level and history flags, along with its popup priority,
 * dismiss behavior, allowed and forbidden windows, queue action, effect and animations.
 * NavigationWindow copies level, cantGoBack, clearHistory and specificPreload from it.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// All the data that describes a single window handled by the window manager.
/// </summary>
[Serializable]
public class WindowData
{
    public WindowType windowType;
    public string prefabPath;
    public WindowId windowId;
    public List<WindowId> connections;
    /// <summary>
    /// NavigationWindow treats connected windows at this level or lower as back windows.
    /// </summary>
    public int level;
    public bool cantGoBack;
    public bool clearHistory;
    public bool resetAtHide;
    public int priority;
    public bool canBeDismissed;
    public NavigationQueueAction NavigationQueueAction;
    public string effect;
    public List<GUIAnimation> animations = new List<GUIAnimation>();
    public List<WindowId> specificPreload = new List<WindowId>();
    public List<WindowId> allowedWindows = new List<WindowId>();
    public List<WindowId> forbiddenWindows = new List<WindowId>();

    public WindowData(WindowType windowType, string prefabPath, WindowId windowId, List<GUIAnimation> animations,
        List<WindowId> connections, int level, bool cantGoBack, bool clearHistory, bool resetAtHide,
        List<WindowId> specificPreload, int priority, bool canBeDismissed, List<WindowId> allowedWindows,
        List<WindowId> forbiddenWindows, NavigationQueueAction NavigationQueueAction, string effect)
    {
        this.windowType = windowType;
        this.prefabPath = prefabPath;
        this.windowId = windowId;
        // List arguments are stored as given, which overwrites the field initializers, including
        // when the argument is null.
        this.animations = animations;
        this.connections = connections;
        this.level = level;
        this.cantGoBack = cantGoBack;
        this.clearHistory = clearHistory;
        this.resetAtHide = resetAtHide;
        this.specificPreload = specificPreload;
        this.priority = priority;
        this.canBeDismissed = canBeDismissed;
        this.allowedWindows = allowedWindows;
        this.forbiddenWindows = forbiddenWindows;
        this.NavigationQueueAction = NavigationQueueAction;
        this.effect = effect;
    }
}
