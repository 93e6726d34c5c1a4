using System;
using UnityEngine.UI;
/// <summary>
/// Pairs a window category with a delay; both are fixed after construction.
/// </summary>
public class MemoryManagement
{
    public MemoryManagement(WindowCategory category, float delay)
    {
        Category = category;
        Delay = delay;
    }
    public WindowCategory Category { get; private set; }
    public float Delay { get; private set; }

}
/// <summary>
/// Two instances are equal when they hold the very same Window instance and equal configurations.
/// </summary>
public class WindowAndConfiguration
{
    public WindowAndConfiguration(Window window, WindowViewConfiguration configuration)
    {
        Window = window;
        Configuration = configuration;
    }
    public Window Window { get; private set; }
    public WindowViewConfiguration Configuration { get; private set; }
    /**
     * Overrid
     */
    public override bool Equals(object obj)
    {
        if (obj == null)
            return false;
        WindowAndConfiguration p = obj as WindowAndConfiguration;
        if ((object)p == null)
            return false;
        // The casts to object force a reference comparison, so an overloaded == on Window is not
        // used here.
        return ((object)p.Window == (object)Window) && (p.Configuration == Configuration);
    }
    public bool Equals(WindowAndConfiguration windowAndConfiguration)
    {
        // If parameter is null return false:
        if ((object)windowAndConfiguration == null)
            return false;
        // Return true if the fields match:
        return ((object)windowAndConfiguration.Window == (object)Window) && (windowAndConfiguration.Configuration == Configuration);
    }
    /// <summary>
    /// object.Equals handles null on either side before calling Equals, so the operator does not
    /// recurse into itself.
    /// </summary>
    public static bool operator ==(WindowAndConfiguration left, WindowAndConfiguration right)
    {
        return object.Equals(left, right);
    }
    public static bool operator !=(WindowAndConfiguration left, WindowAndConfiguration right)
    {
        return !object.Equals(left, right);
    }
}

/// <summary>
/// Equality compares the action and then the window pair through its == operator, which in turn
/// compares by window reference and configuration.
/// </summary>
public class WindowAndNavigationAction
{
    public WindowAndNavigationAction(NavigationAction navigationAction, WindowAndConfiguration windowAndConfiguration)
    {
        NavigationAction = navigationAction;
        WindowAndConfiguration = windowAndConfiguration;
    }
    public NavigationAction NavigationAction { get; private set; }
    public WindowAndConfiguration WindowAndConfiguration { get; private set; }
    /**
     * Overrid
     */
    public override bool Equals(object obj)
    {
        if (obj == null)
            return false;
        WindowAndNavigationAction p = obj as WindowAndNavigationAction;
        if ((object)p == null)
            return false;
        return (p.NavigationAction == NavigationAction) && (p.WindowAndConfiguration == WindowAndConfiguration);
    }
    public override string ToString()
    {
        // Back is described without a window; Show and ClosePopup need a non-null pair, and any
        // other case prints the fallback text.
        if (NavigationAction == NavigationAction.Show && WindowAndConfiguration != null)
            return "NavigationAction : " + NavigationAction + " : " + WindowAndConfiguration.Window.WindowId;
        else if (NavigationAction == NavigationAction.Back)
            return "NavigationAction: Back";
        else if (NavigationAction == NavigationAction.ClosePopup && WindowAndConfiguration != null)
            return "NavigationAction : " + NavigationAction + " : " + WindowAndConfiguration.Window.WindowId;
        else
            return "Navigation Action ???";
    }
    public bool Equals(WindowAndNavigationAction windowAndNavigationAction)
    {
        // If parameter is null return false:
        if ((object)windowAndNavigationAction == null)
            return false;
        // Return true if the fields match:
        return (windowAndNavigationAction.NavigationAction == NavigationAction) && (windowAndNavigationAction.WindowAndConfiguration == WindowAndConfiguration);
    }
    public static bool operator ==(WindowAndNavigationAction left, WindowAndNavigationAction right)
    {
        return object.Equals(left, right);
    }
    public static bool operator !=(WindowAndNavigationAction left, WindowAndNavigationAction right)
    {
        return !object.Equals(left, right);
    }
}
/// <summary>
/// Public fields and Serializable let this pair be stored and edited as serialized data; it has no
/// equality overrides, so instances compare by reference.
/// </summary>
[Serializable]
public class WindowIdAndNavigationQueueAction
{
    public WindowId WindowId;
    public NavigationQueueAction QueueAction;
    public WindowIdAndNavigationQueueAction(WindowId windowId, NavigationQueueAction queueAction)
    {
        WindowId = windowId;
        QueueAction = queueAction;
    }
}
