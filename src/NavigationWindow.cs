using System;
using System.Collections.Generic;
using System.Linq;
using DebugTools;
using ElmeNex.Core.Utils;
using UnityEngine;

[Serializable]
public class NavigationWindow : Window
{
    /// <summary>
    /// Excluded from serialization; connections are added at runtime through AddConnection.
    /// </summary>
    [NonSerialized] 
    private List<NavigationWindow> connectedWindows = new List<NavigationWindow>();

    internal NavigationWindow(WindowData windowData) : base(windowData)
    {
        Level = windowData.level;
        CantGoBack = windowData.cantGoBack;
        ClearHistory = windowData.clearHistory;
        // The list is shared with windowData, not copied.
        SpecificPreload = windowData.specificPreload;
    }

    public int Level { get; private set; }
    public bool CantGoBack { get; private set; }

    public bool ClearHistory { get; private set; }

    public List<WindowId> SpecificPreload { get; private set; }

    public List<NavigationWindow> ConnectedWindows
    {
        get { return connectedWindows; }
        private set { connectedWindows = value; }
    }

    /// <summary>
    /// Checks if this window can return to the previous window of the history.
    /// </summary>
    /// <returns> True if it can return false if it can;t </returns>
    public bool CanReturnToPreviousWindow
    {
        get
        {
            // CantGoBack overrides any connection. Reads entry 1 of WindowHistory, so the history
            // must hold at least two entries.
            return !CantGoBack && ConnectedWindows.Any(navigationWindow =>
                       navigationWindow.WindowId == WindowManager.Instance.WindowHistory[1]);
        }
    }

    internal void AddConnection(NavigationWindow connectedWindow)
    {
        ConnectedWindows.Add(connectedWindow);
    }

    internal void ReorderConnectedWindows()
    {
        // Produces a new list sorted by level, highest first. Lists obtained earlier from
        // ConnectedWindows keep their old order.
        ConnectedWindows = ConnectedWindows.OrderByDescending(w => w.Level).ToList();
    }

    internal bool IsConnectedTo(NavigationWindow getWindow)
    {
        return ConnectedWindows.Contains(getWindow);
    }

    /// <summary>
    /// Checks if this window is the only one with the bigger level
    /// from other connected window. To determinate if this mark
    /// a branch in the flow.
    /// </summary>
    /// <returns> True if it is a level branch, false it's not </returns>
    internal bool BranchesFlow()
    {
        // Counts connected windows at this level or above; the ordering does not affect the count.
        // Example: a level 2 window linked to levels 3, 3 and 1 counts 2 and branches.
        int count = ConnectedWindows
            .OrderByDescending(w => w.Level)
            .Count(window => window.Level >= Level);

        return count >= 2;
    }

    /// <summary>
    /// Gives the highest back level of this window.
    /// </summary>
    /// <returns> The windowIds of of the hight back level of this window can go back to. </returns>
    internal List<WindowId> GetInmediateBackWindows()
    {
        // Getting the window back list
        if(GetBackWindows().Count == 0)
        {
            // Returns null, not an empty list, when no connected window is at or below this level.
            return null;
        }
        // Obtain the first level after.
        int levelThreshold = GetBackWindows()[0].Level;

        // return all the windows of that level
        return GetBackWindows().Where(backWindow => backWindow.Level == levelThreshold)
            .Select(backWindow => backWindow.WindowId).ToList();
    }

    // Gives the all the back windows of the current window.
    private List<NavigationWindow> GetBackWindows()
    {
        // A connected window at the same level counts as a back window.
        List<NavigationWindow> backWindows = ConnectedWindows.Where(window => window.Level <= Level).ToList();
        if (backWindows.Count != 0)
        {
            //Ordering the backWindows windows.
            backWindows = backWindows.OrderByDescending(w => w.Level).ToList();
        }

        return backWindows;
    }

    // Get all Back windows windowsIds
    internal List<WindowId> GetBackWindowsId()
    {
        return GetBackWindows().Select(window => window.WindowId).ToList();
    }

    /// <summary>
    /// Checks if this window is a back window of current window
    /// </summary>
    /// <param name="windowToCheck"></param>
    /// <returns></returns>
    private bool IsBackWindow(WindowId windowToCheck)
    {
        return GetBackWindows().Any(window => window.WindowId == windowToCheck);
    }

    /// <summary>
    /// Returns the last window of the history that is connected to this window.
    /// </summary>
    /// <param name="history"> History of windows </param>
    /// <returns> The window to be returned </returns>
    internal WindowId GetBackWindowByHistory(List<NavigationWindow> history)
    {
        // Scans from the last occurrence of this window to the end of the history. It returns the
        // first entry that is one of its back windows.
        var firstOcurrence = history.FindLastIndex(window => window.WindowId == WindowId);

        for (var i = firstOcurrence; i < history.Count; i++)
        {
            WindowId backWindow = history[i].WindowId;

            if (GetBackWindows().Any(navigationWindow => navigationWindow.WindowId == backWindow))
            {
                return backWindow;
            }
        }

        Debugger.LogWarning(
            "No way to go back using history. Trying to go back using window level. Are you sure that your flow chart is properly configured?");

        // We iterate to history to find the fist windows that is a back of this window.
        List<NavigationWindow> backHistory =
            history.Where(windowHistory => IsBackWindow(windowHistory.WindowId)).ToList();

        // Fallback: among history entries that are back windows, the highest level wins. Example:
        // entries at levels 1 and 2 give the level 2 window.
        backHistory = backHistory.OrderByDescending(w => w.Level).ToList();

        Debugger.LogDebug("Top back candidate of " + WindowId + " :" + backHistory[0].WindowId);

        return backHistory[0].WindowId;
    }
}
