/*
 * Runs a Unity UI flow of navigation windows and popups built from a database asset, keeping a
 * history of navigation window ids, a stack of open popups and a queue of deferred navigation
 * actions. Init must run first: it loads the database, instantiates the canvas, builds Window
 * objects and their connections, shows the start window and starts preloading. NavigateTo, Back
 * and ClosePopup act at once when no animation or popup setup is in progress; otherwise they drop
 * the request or queue it, and window shown and hidden callbacks later drain that queue one action
 * at a time. A MemoryManagement strategy decides which window prefabs are instantiated ahead of
 * use and which are destroyed after a window is shown, either immediately or one per delay tick
 * through coroutines. Popups with an effect path get a rendered screenshot texture before they are
 * shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DebugTools;
using ElmeNex.Core.Utils;
using UnityEngine;

public class WindowManager : PersistentSingleton<WindowManager>
{
    /// <summary>
    /// Signature of OnBack: the result, the id that was left and the id now current; lastWindowId
    /// is WindowId.None when the back request changed nothing.
    /// </summary>
    public delegate void WindowManagerBackHandler(BackResult result, WindowId lastWindowId, WindowId currentWindowId);

    /// <summary>
    /// Outcome of a back request as reported through OnBack; NavigationBack and PopupBack mean a
    /// transition started, the other two mean the current window or popup stayed in place.
    /// </summary>
    public enum BackResult
    {
        NavigationCantGoBack,
        NavigationBack,
        PopupCantBeDissmissed,
        PopupBack,
    }

    /// <summary>
    /// Signature of OnStateChanged; the argument is the value of IsReady at the time of the change.
    /// </summary>
    public delegate void WindowManagerStateHandler(bool state);

    public delegate void DaemonFinishedHandler();

    /// <summary>
    /// Destroys and re-instantiates the window's prefab, then calls PostReload on it; does nothing
    /// while the preload category is None. If the window is still active, UnLoadWindow keeps it and
    /// LoadWindow then finds it loaded, so nothing is recreated.
    /// </summary>
    internal void ReloadWindow(Window window)
    {
        if (preLoadManagement.Category != WindowCategory.None)
        {
            UnLoadWindow(window);
            LoadWindow(window);
            window.PostReload();
            Debugger.LogVerbose("Window: " + window.WindowId + " reloaded.", LogColor.aqua);
        }
    }

    /// <summary>
    /// How SetWindow edits WindowHistory, whose index 0 is the newest entry: Add pushes to the
    /// front unless it repeats the front, NoAdd leaves it alone, ClearAndAdd and
    /// ClearByConfiguration reset it to the single target id, and Trim drops every entry newer than
    /// the target's last occurrence.
    /// </summary>
    private enum HistoryAction
    {
        Add,
        NoAdd,
        ClearAndAdd,
        Trim,
        ClearByConfiguration
    }


    /// <summary>
    /// Instance of database.canvas parented to this manager; it is passed to Window.Load as the
    /// parent for loaded window prefabs and created only once per manager.
    /// </summary>
    private GameObject canvasGO;

    public bool Initialized { get; private set; }
    public WindowManagerDatabase database;
    public Canvas Canvas { get; private set; }
    public NavigationWindow CurrentWindow { get; private set; }
    /// <summary>
    /// Ids of visited navigation windows, newest first; after a forward navigation index 0 is the
    /// current window and index 1 the previous one, which BackNavigation relies on.
    /// </summary>
    public List<WindowId> WindowHistory { get; private set; }
    public PopupWindow CurrentPopup { get; private set; }
    /// <summary>
    /// Open popups, newest first; CurrentPopup is kept equal to PopupStack[0], or null when the
    /// stack is empty.
    /// </summary>
    public List<PopupWindow> PopupStack { get; private set; }
    /// <summary>
    /// First-in first-out list of actions that arrived while the manager was busy;
    /// CheckNavigationQueue takes one entry from the front per call.
    /// </summary>
    public List<WindowAndNavigationAction> NavigationQueue { get; private set; }

    private Texture2D screenTexture;
    private bool isAnimating;
    private bool isProcessingPopup;
    /// <summary>
    /// Preload and unload strategies; Init assigns the same object to both when a strategy is
    /// passed, and a Delay of -1 means work is done synchronously instead of by a coroutine.
    /// </summary>
    private MemoryManagement preLoadManagement;
    private MemoryManagement unLoadManagement;

    /// <summary>
    /// Force flags for queued Back actions, in the same order as the Back entries in
    /// NavigationQueue; a flag is added only when the enqueue really grew the queue and is consumed
    /// from the front when the action is replayed.
    /// </summary>
    private readonly List<bool> queuedBackForces = new List<bool>();
    /// <summary>
    /// Guards so that at most one preload and one unload coroutine loop run at a time; each loop
    /// clears its flag when its queue is empty.
    /// </summary>
    private bool preLoadDaemonRunning = false;
    private bool postUoadDaemonRunning = false;

    public event Window.LogicHandler OnWindowPreShow;
    public event Window.LogicHandler OnWindowPreHide;
    public event Window.AnimationHandler OnWindowAnimationStart;
    public event Window.AnimationHandler OnWindowAnimationEnd;
    public event Window.ViewHandler OnWindowShown;
    public event Window.ViewHandler OnWindowHidden;
    public event Window.VisibilityHandler OnVisibilityChanged;
    public event WindowManagerStateHandler OnStateChanged;
    public event WindowManagerBackHandler OnBack;
    public event DaemonFinishedHandler OnPreloadDaemonCicleFinish;
    public event DaemonFinishedHandler OnPostUnloadDaemonCicleFinish;

    /// <summary>
    /// Setting this raises OnStateChanged, so every change of the animating state is reported to
    /// listeners.
    /// </summary>
    private bool IsAnimating
    {
        get { return isAnimating; }
        set
        {
            isAnimating = value;
            StateChangeNotifier();
        }
    }

    /// <summary>
    /// Setting through the property raises OnStateChanged; SetPopup and ShowPopup write the backing
    /// field directly, so those changes do not notify.
    /// </summary>
    public bool IsProcessingPopup
    {
        get { return isProcessingPopup; }
        set
        {
            isProcessingPopup = value;
            StateChangeNotifier();
        }
    }

    /// <summary>
    /// True only when no non-looping animation runs, no popup is being prepared and nothing waits
    /// in NavigationQueue; the load and unload coroutines act only in this state.
    /// </summary>
    public bool IsReady
    {
        get { return !IsAnimating && !IsProcessingPopup && NavigationQueue.Count == 0; }
    }


    /// <summary>
    /// One Window object per database entry, created in GenerateWindowsFromDatabase; GetWindow
    /// searches this list.
    /// </summary>
    private readonly List<Window> windows = new List<Window>();
    private int effectDownsampleFactor = 1;
    /// <summary>
    /// Windows whose animation has started and not yet ended, used by CheckAnimationState to derive
    /// IsAnimating.
    /// </summary>
    private readonly List<Window> windowsInAnimation = new List<Window>();
    /// <summary>
    /// RegisterWindowAsLoaded and RegisterWindowAsUnloaded move a window between these two lists.
    /// </summary>
    private readonly List<Window> windowsLoaded = new List<Window>();
    private readonly List<Window> windowsUnloaded = new List<Window>();
    /// <summary>
    /// Pending work for the load and unload passes; entries are removed as each window is loaded or
    /// unloaded.
    /// </summary>
    private readonly List<Window> windowsToLoad = new List<Window>();
    private readonly List<Window> windowsToUnload = new List<Window>();

    /// <summary>
    /// Creates the collections before Init so that IsReady and the public lists can be read without
    /// a null reference.
    /// </summary>
    private void Awake()
    {
        WindowHistory = new List<WindowId>();
        PopupStack = new List<PopupWindow>();
        NavigationQueue = new List<WindowAndNavigationAction>();
    }

    /// <summary>
    /// A second call only logs a warning. A missing canvas makes it return before Initialized is
    /// set, so later navigation calls are refused. The start window is shown before Initialized
    /// becomes true, which SetWindow does not check.
    /// </summary>
    public void Init(WindowId windowToStart, Vector3 position, MemoryManagement loadStrategy = null, int effectDownSampleFactor = 1)
    {
        if (Initialized)
        {
            Debugger.LogWarning("Window manager already initialized. Skipping.");
            return;
        }

        WindowManagerSettingsManager.LoadSettings();

        // The asset is found by the type's full name inside a Resources folder.
        database = Resources.Load(typeof(WindowManagerDatabase).ToString(), typeof(WindowManagerDatabase)) as WindowManagerDatabase;
        if (database == null)
        {
            Debugger.LogError("Database not found please check the path: 'Assets/ElmeNex/GUI/Resources' or use Update database in WindowManager menu.");
        }

        // The canvas is created only on the first successful Init; canvasGO stays set afterwards.
        if (canvasGO == null)
        {
            if (database.canvas == null)
            {
                Debugger.LogError("Canvas not found please check the path: '" + WindowManagerSettingsManager.Settings.canvasPath + "' or use Update database in WindowManager menu.");
                return;
            }

            canvasGO = Instantiate(database.canvas);
            canvasGO.transform.SetParent(transform);
            Canvas = canvasGO.GetComponent<Canvas>();
        }

        GenerateWindowsFromDatabase();

        WindowHistory.Clear();

        transform.position = position;
        // With no strategy both passes use category None and Delay -1: nothing is preloaded, and
        // after each window is shown every inactive loaded window is destroyed at once.
        preLoadManagement = loadStrategy == null ? new MemoryManagement(WindowCategory.None, -1) : loadStrategy;
        unLoadManagement = loadStrategy == null ? new MemoryManagement(WindowCategory.None, -1) : loadStrategy;
        effectDownsampleFactor = effectDownSampleFactor;

        // The history is empty here, so Add stores the start id as its only entry; ShowWindow
        // loads the start window on demand.
        SetWindow(windowToStart, HistoryAction.Add);

        Initialized = true;
        // Marks every window unloaded and then runs the first preload pass for the current window.
        windowsUnloaded.AddRange(windows);
        CheckWindowsToLoad();
    }

    /// <summary>
    /// Two passes are needed: every Window must exist before the second pass links navigation
    /// windows to their connected targets by id. An unknown window type throws.
    /// </summary>
    private void GenerateWindowsFromDatabase()
    {
        foreach (var windowData in database.WindowsData)
        {
            switch (windowData.windowType)
            {
                case WindowType.Navigation:
                    windows.Add(new NavigationWindow(windowData));
                    break;
                case WindowType.Popup:
                    windows.Add(new PopupWindow(windowData));
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        foreach (var windowData in database.WindowsData)
        {
            var window = GetWindow(windowData.windowId);
            if (window is NavigationWindow)
            {
                var navigationWindow = window as NavigationWindow;
                foreach (var connection in windowData.connections)
                {
                    // An id missing from the database makes GetWindow log an error and return
                    // null, and that null is what AddConnection receives.
                    navigationWindow.AddConnection(GetWindow(connection) as NavigationWindow);
                }

                navigationWindow.ReorderConnectedWindows();
            }
        }
    }

    /// <summary>
    /// Instantiates the prefab found at PrefabPath, hands it to the window together with the canvas
    /// and records it as loaded; an already loaded window is skipped. A load also removes the
    /// window from the pending load queue, which lets ExecutePreload and PreLoadDaemon advance.
    /// </summary>
    private void LoadWindow(Window window)
    {
        if (!windowsLoaded.Contains(window))
        {
            var go = Instantiate(Resources.Load(window.PrefabPath)) as GameObject;

            if (go != null)
            {
                window.Load(go, canvasGO);
                RegisterWindowAsLoaded(window);
                Debugger.LogVerbose("Window: " + window.WindowId + " loaded.", LogColor.navy);
                if (windowsToLoad.Contains(window))
                {
                    windowsToLoad.Remove(window);
                    Debugger.LogVerbose("Window: " + window.WindowId + " removed from windows to load queue.", LogColor.yellow);
                }
            }
            else
            {
                // The loaded asset is not a GameObject, so the window stays unloaded and stays in
                // windowsToLoad.
                Debugger.LogError("The resource you have load is not a prefab. Check if in the folder the prefab is stored there are files with the same name.");
            }
        }
        else
        {
            Debugger.LogVerbose("Window: " + window.WindowId + " already loaded. Skipping");
        }
    }

    /// <summary>
    /// Only inactive windows are destroyed, but the window leaves the unload queue either way, so
    /// an active window at the front does not stall PostUnLoadDaemon.
    /// </summary>
    private void UnLoadWindow(Window window)
    {
        if (windowsLoaded.Contains(window))
        {
            if (!window.IsActive)
            {
                ObjectDestroyer(window.GetObjectsToDestroy());
                window.UnLoad();
                RegisterWindowAsUnloaded(window);
            }

            if (windowsToUnload.Contains(window))
            {
                windowsToUnload.Remove(window);
                Debugger.LogVerbose("Window: " + window.WindowId + " removed from windows to unload queue.", LogColor.yellow);
            }
        }
        else
        {
            Debugger.LogWarning("Window: " + window.WindowId + " wasn't loaded. Skipping");
        }
    }

    /// <summary>
    /// Null entries are skipped; objects already destroyed by Unity also compare equal to null and
    /// are skipped.
    /// </summary>
    private void ObjectDestroyer(List<UnityEngine.Object> ObjectsToDestroy)
    {
        foreach (UnityEngine.Object obj in ObjectsToDestroy)
        {
            if (obj != null)
            {
                Destroy(obj);
            }
        }
    }

    private void RegisterWindowAsLoaded(Window window)
    {
        windowsLoaded.Add(window);
        windowsUnloaded.Remove(window);
    }

    private void RegisterWindowAsUnloaded(Window window)
    {
        windowsUnloaded.Add(window);
        windowsLoaded.Remove(window);
    }

    /// <summary>
    /// Fills windowsToLoad according to the preload category, then runs ExecutePreload even for
    /// None, where only entries still waiting from an earlier pass are left.
    /// </summary>
    private void CheckWindowsToLoad()
    {
        switch (preLoadManagement.Category)
        {
            case WindowCategory.None:
                break;
            case WindowCategory.Specific:
                LoadSpecificWindows();
                break;
            case WindowCategory.Connected:
                LoadAllConnectedWindows();
                break;
            case WindowCategory.All:
                LoadAllWindows();
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        ExecutePreload();
    }

    private void LoadAllWindows()
    {
        foreach (var window in windows)
        {
            AddWindowToLoadQueue(window);
        }
    }

    /// <summary>
    /// Queues every window connected to the current navigation window.
    /// </summary>
    private void LoadAllConnectedWindows()
    {
        foreach (Window window in CurrentWindow.ConnectedWindows)
        {
            AddWindowToLoadQueue(window);
        }
    }

    /// <summary>
    /// Queues the ids listed by the current window, ignoring WindowId.None entries.
    /// </summary>
    private void LoadSpecificWindows()
    {
        foreach (var specificPreloadWindowId in CurrentWindow.SpecificPreload)
        {
            if (specificPreloadWindowId != WindowId.None)
            {
                AddWindowToLoadQueue(GetWindow(specificPreloadWindowId));
            }
        }
    }

    /// <summary>
    /// The unload category names what stays in memory: None queues every inactive loaded window,
    /// Specific keeps the current window's SpecificPreload windows, Connected keeps its connected
    /// navigation windows and All unloads nothing.
    /// </summary>
    private void CheckWindowsToKeepInMemory()
    {
        switch (unLoadManagement.Category)
        {
            case WindowCategory.None:
                UnloadAllWindows();
                break;
            case WindowCategory.Specific:
                UnLoadSpecificWindows();
                break;
            case WindowCategory.Connected:
                UnloadNotConnectedWindows();
                break;
            case WindowCategory.All:
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        ExecutePostUnoad();
    }

    private void UnloadAllWindows()
    {
        // The loop only adds to windowsToUnload, so windowsLoaded is not modified while it is
        // being enumerated.
        foreach (Window window in windowsLoaded)
        {
            if (!window.IsActive)
            {
                AddWindowToUnloadQueue(window);
            }
        }
    }

    private void UnLoadSpecificWindows()
    {
        // Despite its name this list collects the current window's SpecificPreload windows; loaded
        // inactive windows outside that set are queued for unload.
        List<Window> windowsThatAreNotInPreloadList = new List<Window>();

        foreach (var specificPreloadWindowId in CurrentWindow.SpecificPreload)
        {
            if (specificPreloadWindowId != WindowId.None)
            {
                windowsThatAreNotInPreloadList.Add(GetWindow(specificPreloadWindowId));
            }
        }

        foreach (Window window in windowsLoaded)
        {
            if (!window.IsActive && !windowsThatAreNotInPreloadList.Contains(window))
            {
                AddWindowToUnloadQueue(window);
            }
        }
    }

    /// <summary>
    /// An inactive navigation window is queued unless it is connected to the current window; every
    /// inactive popup is queued regardless of connections.
    /// </summary>
    private void UnloadNotConnectedWindows()
    {
        foreach (Window window in windowsLoaded)
        {
            if (window is NavigationWindow)
            {
                var navigationWindow = window as NavigationWindow;
                if (!window.IsActive && !CurrentWindow.ConnectedWindows.Contains(navigationWindow))
                {
                    AddWindowToUnloadQueue(window);
                }
            }

            if (window is PopupWindow)
            {
                var popupWindow = window as PopupWindow;
                if (!window.IsActive)
                {
                    AddWindowToUnloadQueue(popupWindow);
                }
            }
        }
    }

    /// <summary>
    /// Skips windows that are already queued or already loaded, so repeated passes add no
    /// duplicates.
    /// </summary>
    private void AddWindowToLoadQueue(Window window)
    {
        if (!windowsToLoad.Contains(window) && !windowsLoaded.Contains(window))
        {
            windowsToLoad.Add(window);
        }
        else
        {
            Debugger.LogVerbose("Window: " + window.WindowId + " was already on the load queue or loaded.");
        }
    }

    /// <summary>
    /// Queues only windows that are loaded and not already queued.
    /// </summary>
    private void AddWindowToUnloadQueue(Window window)
    {
        if (!windowsToUnload.Contains(window) && windowsLoaded.Contains(window))
        {
            windowsToUnload.Add(window);
        }
        else
        {
            Debugger.LogVerbose("Window: " + window.WindowId + " was already on the unload queue.");
        }
    }

    /// <summary>
    /// With Delay -1 every queued window is loaded now; the loop walks backwards because LoadWindow
    /// removes entries from windowsToLoad. Any other delay hands the queue to PreLoadDaemon.
    /// </summary>
    private void ExecutePreload()
    {
        if (preLoadManagement.Delay == -1)
        {
            for (int i = windowsToLoad.Count - 1; i >= 0; i--)
            {
                LoadWindow(windowsToLoad[i]);
            }
        }
        else
        {
            StartCoroutine(PreLoadDaemon());
        }
    }

    /// <summary>
    /// Every Delay seconds loads the front entry, but only while IsReady, so loads never interrupt
    /// an animation or a pending navigation. A second start while one runs ends at once. The loop
    /// ends when the queue is empty and then raises OnPreloadDaemonCicleFinish.
    /// </summary>
    private IEnumerator PreLoadDaemon()
    {
        if (preLoadDaemonRunning)
        {
            yield break;
        }

        preLoadDaemonRunning = true;
        while (preLoadDaemonRunning)
        {
            yield return new WaitForSeconds(preLoadManagement.Delay);

            if (windowsToLoad.Count > 0 && windowsToLoad[0] != null && IsReady)
            {
                LoadWindow(windowsToLoad[0]);
            }

            if (windowsToLoad.Count == 0)
            {
                preLoadDaemonRunning = false;
            }
        }


        if (OnPreloadDaemonCicleFinish != null)
            OnPreloadDaemonCicleFinish();
    }

    /// <summary>
    /// Reads the Delay of preLoadManagement to choose between an immediate backward pass and
    /// PostUnLoadDaemon, while the daemon itself waits unLoadManagement.Delay; Init gives both
    /// fields the same object when a strategy is passed. The backward loop copes with UnLoadWindow
    /// removing entries.
    /// </summary>
    private void ExecutePostUnoad()
    {
        if (preLoadManagement.Delay == -1)
        {
            for (int i = windowsToUnload.Count - 1; i >= 0; i--)
            {
                UnLoadWindow(windowsToUnload[i]);
            }
        }
        else
        {
            StartCoroutine(PostUnLoadDaemon());
        }
    }

    /// <summary>
    /// Same loop shape as PreLoadDaemon for unloading; OnPostUnloadDaemonCicleFinish is raised only
    /// if at least one unload ran during this run of the loop.
    /// </summary>
    private IEnumerator PostUnLoadDaemon()
    {
        if (postUoadDaemonRunning)
        {
            yield break;
        }

        postUoadDaemonRunning = true;
        bool hasUnloaded = false;
        while (postUoadDaemonRunning)
        {
            yield return new WaitForSeconds(unLoadManagement.Delay);

            if (windowsToUnload.Count > 0 && windowsToUnload[0] != null && IsReady)
            {
                UnLoadWindow(windowsToUnload[0]);
                hasUnloaded = true;
            }

            if (windowsToUnload.Count == 0)
            {
                postUoadDaemonRunning = false;
            }
        }

        if (OnPostUnloadDaemonCicleFinish != null && hasUnloaded)
            OnPostUnloadDaemonCicleFinish();
    }

    /// <summary>
    /// The target is resolved once and handled either as a popup or as a navigation window; an
    /// unknown id makes both casts null and the call does nothing else. While busy, ExecuteIfReady
    /// drops the request and ExecuteWhenReady queues it for CheckNavigationQueue.
    /// </summary>
    public void NavigateTo(WindowId windowId, WindowViewConfiguration configuration = null, NavigationActionPriority navigationActionPriority = NavigationActionPriority.ExecuteIfReady)
    {
        if (!Initialized)
        {
            Debugger.LogError("Window manager not in initialized. Please use Init() before navigating.");
            return;
        }

        Debugger.LogDebug("Navigate to: " + windowId + " with priority: " + navigationActionPriority);

        Window window = GetWindow(windowId);

        var popupWindow = window as PopupWindow;
        if (popupWindow != null)
        {
            if (CurrentPopup != null && CurrentPopup == popupWindow)
            {
                Debugger.LogWarning("Window manager is already in popup: " + popupWindow.WindowId + ". Skipping.");
                return;
            }

            if (IsAnimating || IsProcessingPopup)
            {
                switch (navigationActionPriority)
                {
                    case NavigationActionPriority.ExecuteIfReady:
                        Debugger.LogWarning("Window manager not in stable condition. Aborting popup.");
                        return;
                    case NavigationActionPriority.ExecuteWhenReady:
                        EnqueueNavigationAction(new WindowAndNavigationAction(NavigationAction.NavigateTo, new WindowAndConfiguration(GetWindow(windowId), configuration)));
                        return;
                }
            }

            // After SetPopup the navigation-window cast below is null for a popup, so the method
            // ends there.
            SetPopup(popupWindow, configuration);
        }

        var navigationWindow = window as NavigationWindow;
        if (navigationWindow != null)
        {
            if (CurrentWindow == navigationWindow)
            {
                Debugger.LogWarning("Window manager is already in window: " + window.WindowId + ". Skipping.");
                return;
            }

            if (IsAnimating || IsProcessingPopup)
            {
                switch (navigationActionPriority)
                {
                    case NavigationActionPriority.ExecuteIfReady:
                        Debugger.LogWarning("Window manager not in stable condition. Aborting navigation.");
                        return;
                    case NavigationActionPriority.ExecuteWhenReady:
                        EnqueueNavigationAction(new WindowAndNavigationAction(NavigationAction.NavigateTo, new WindowAndConfiguration(GetWindow(windowId), configuration)));
                        return;
                }
            }

            // Navigation is allowed only along the current window's connections; a target whose
            // ClearHistory flag is set restarts the history with itself.
            if (CurrentWindow.IsConnectedTo(navigationWindow))
            {
                if (navigationWindow.ClearHistory)
                {
                    SetWindow(windowId, HistoryAction.ClearByConfiguration);
                }
                else
                {
                    SetWindow(windowId, HistoryAction.Add);
                }
            }
            else
            {
                Debugger.LogError(windowId + " is not connected to " + CurrentWindow.WindowId + ". Is your flow chart correct?");
            }
        }
    }

    /// <summary>
    /// Applies a new view configuration to the top popup if any popup is open, otherwise to the
    /// current window; an id that does not match that window only logs a warning.
    /// </summary>
    public void Reconfigure(WindowId windowId, WindowViewConfiguration configuration)
    {
        if (!Initialized)
        {
            Debugger.LogError("Window manager not in initialized. Please use Init() before navigating.");
            return;
        }
        
        if (CurrentPopup != null)
        {
            if (CurrentPopup.WindowId == windowId)
            {
                CurrentPopup.ReconfigureView(configuration);
                Debugger.LogInfo("Reconfiguring popup: " + windowId);
            }
            else
            {
                Debugger.LogWarning("The current popup is: " + CurrentPopup.WindowId + " and not " + windowId + " Skipping.");
            }
        }
        else
        {
            if (CurrentWindow.WindowId == windowId)
            {
                CurrentWindow.ReconfigureView(configuration);
                Debugger.LogInfo("Reconfiguring window: " + windowId);
            }
            else
            {
                Debugger.LogWarning("The current window is: " + CurrentWindow.WindowId + " and not " + windowId + " Skipping.");
            }
        }
    }

    /// <summary>
    /// Open popups are closed before the navigation history is used. When busy with
    /// ExecuteWhenReady, the queue length is compared before and after the enqueue because
    /// EnqueueNavigationAction can reject a Back that repeats the last queued entry, and then no
    /// force flag may be stored.
    /// </summary>
    public void Back(bool force = false, NavigationActionPriority navigationActionPriority = NavigationActionPriority.ExecuteIfReady)
    {
        if (!Initialized)
        {
            Debugger.LogError("Window manager not in initialized. Please use Init() before navigating.");
            return;
        }

        if (IsAnimating || IsProcessingPopup)
        {
            switch (navigationActionPriority)
            {
                case NavigationActionPriority.ExecuteIfReady:
                    Debugger.LogWarning("Window manager not in stable condition. Aborting back.");
                    return;
                case NavigationActionPriority.ExecuteWhenReady:
                    int queuedCount = NavigationQueue.Count;
                    EnqueueNavigationAction(new WindowAndNavigationAction(NavigationAction.Back, null));
                    if (NavigationQueue.Count > queuedCount) queuedBackForces.Add(force);
                    return;
            }
        }

        Debugger.LogDebug("Back");
        if (PopupStack.Count != 0)
        {
            PopupBack(force);
        }
        else
        {
            BackNavigation();
        }
    }

    /// <summary>
    /// Closes the top popup; force skips the CanBeDismissed check, otherwise an undismissable popup
    /// stays open and PopupCantBeDissmissed is reported.
    /// </summary>
    private void PopupBack(bool force = false)
    {
        if (PopupStack.Count != 0)
        {
            if (force)
            {
                Debugger.LogInfo("Force closing popup: " + CurrentPopup.WindowId);
                ClosePopupInternal(CurrentPopup);
            }
            else
            {
                if (CurrentPopup.CanBeDismissed)
                {
                    ClosePopupInternal(CurrentPopup);
                }
                else
                {
                    Debugger.LogInfo("Current popup can't be dismissed");
                    BackEvent(BackResult.PopupCantBeDissmissed, WindowId.None, CurrentPopup.WindowId);
                }
            }
        }
        else
        {
            Debugger.LogWarning("There are no popup in stack, nothing to close. Skipping.");
        }
    }

    /// <summary>
    /// Closes a popup anywhere in the stack, not only the top one. A popup that is not open logs a
    /// warning and drains the navigation queue so a queued action is not left waiting.
    /// </summary>
    public void ClosePopup(WindowId windowId, NavigationActionPriority navigationActionPriority = NavigationActionPriority.ExecuteIfReady)
    {
        if (!Initialized)
        {
            Debugger.LogError("Window manager not in initialized. Please use Init() before navigating.");
            return;
        }

        var currentWindow = GetWindow(windowId);
        var currentPopup = currentWindow as PopupWindow;
        if (currentPopup == null)
        {
            Debugger.LogWarning(windowId + " isn't a popup. Skipping close.");
            return;
        }

        Debugger.LogDebug("Close popup: " + windowId + " with priority: " + navigationActionPriority);

        if (currentPopup != null)
        {
            if (IsAnimating || IsProcessingPopup)
            {
                switch (navigationActionPriority)
                {
                    case NavigationActionPriority.ExecuteIfReady:
                        Debugger.LogWarning("Window manager not in stable condition. Aborting closing popup.");
                        return;
                    case NavigationActionPriority.ExecuteWhenReady:
                        EnqueueNavigationAction(new WindowAndNavigationAction(NavigationAction.ClosePopup, new WindowAndConfiguration(GetWindow(windowId), null)));
                        return;
                }
            }

            if (!PopupStack.Contains(currentPopup))
            {
                Debugger.LogWarning("Popup: " + currentPopup.WindowId + " isn't in popup stack. Skipping close.");
                CheckNavigationQueue();
                return;
            }

            ClosePopupInternal(currentPopup);
        }
        else
        {
            Debugger.LogError(windowId + " is not a popup. Can't close a navigation window.");
        }
    }

    /// <summary>
    /// Records the top popup's id before removal, hides the popup with a backward context, then
    /// reports the new top popup or, with an empty stack, the current navigation window as the
    /// destination.
    /// </summary>
    private void ClosePopupInternal(PopupWindow popupWindow)
    {
        WindowId lastPopupWindowId = CurrentPopup.WindowId;
        if (RemoveFromPopupStack(popupWindow))
        {
            popupWindow.Hide(false, null);
        }
        else
        {
            CheckNavigationQueue();
            return;
        }

        WindowId popupWindowId = CurrentPopup != null ? CurrentPopup.WindowId : CurrentWindow.WindowId;

        BackEvent(BackResult.PopupBack, lastPopupWindowId, popupWindowId);
    }

    /// <summary>
    /// CantGoBack is checked first. Back ids are intersected with WindowHistory, which keeps
    /// history order. Example: history [C, B, A] with C's back windows {B, A} gives [B, A]; B
    /// equals history[1], so C is removed and B is shown without changing history further. With
    /// back windows {A} only, the match is not history[1], so GetBackWindowByHistory picks the
    /// target and Trim cuts the history to it. With no match at all, the first back window is shown
    /// and the history restarts from it.
    /// </summary>
    private void BackNavigation()
    {
        List<WindowId> windowIds = CurrentWindow.GetInmediateBackWindows();

        if (CurrentWindow.CantGoBack)
        {
            Debugger.LogInfo("Current has blocked back action, can't go back.");
            BackEvent(BackResult.NavigationCantGoBack, WindowId.None, CurrentWindow.WindowId);
            return;
        }

        if (windowIds == null || windowIds.Count == 0)
        {
            Debugger.LogInfo("No Window to go back");
            // Raises OnBack directly rather than through BackEvent, so no verbose log line is
            // written for this case.
            if (OnBack != null) OnBack(BackResult.NavigationCantGoBack, WindowId.None, CurrentWindow.WindowId);
        }
        else
        {
            List<WindowId> backWindowIdsInHistory = WindowHistory.Intersect(CurrentWindow.GetBackWindowsId()).ToList();

            if (backWindowIdsInHistory.Count == 0)
            {
                Debugger.LogDebug("Going back using flow chart to a windowId not in HistoryAction");
                WindowId backWindow = CurrentWindow.GetBackWindowsId()[0];
                BackEvent(BackResult.NavigationBack, CurrentWindow.WindowId, backWindow);
                SetWindow(backWindow, HistoryAction.ClearAndAdd);
            }
            else if (backWindowIdsInHistory[0] == WindowHistory[1])
            {
                Debugger.LogDebug("Going back to last windowId in HistoryAction");
                WindowHistory.RemoveAt(0);
                BackEvent(BackResult.NavigationBack, CurrentWindow.WindowId, WindowHistory[0]);
                SetWindow(WindowHistory[0], HistoryAction.NoAdd);
            }
            else
            {
                Debugger.LogDebug("Going back using last match in history, jumping in HistoryAction");
                WindowId backWindow = CurrentWindow.GetBackWindowByHistory(GetWindowHistory());
                BackEvent(BackResult.NavigationBack, CurrentWindow.WindowId, backWindow);
                SetWindow(backWindow, HistoryAction.Trim);
            }
        }
    }

    /// <summary>
    /// Does nothing while busy. The front entry is copied and removed before it runs, so calls made
    /// while processing it see a shorter queue. One entry is handled per call; the rest wait for
    /// the next call from a shown or hidden callback or a popup path. OnStateChanged is raised
    /// afterwards because the queue length is part of IsReady.
    /// </summary>
    private void CheckNavigationQueue()
    {
        if (IsAnimating || IsProcessingPopup)
        {
            Debugger.LogDebug("Skipping check navigation queue, not in stable condition.");
            return;
        }

        Debugger.LogDebug("Checking navigation queue.");
        if (NavigationQueue.Count != 0)
        {
            var windowAndNavigationAction = new WindowAndNavigationAction(NavigationQueue[0].NavigationAction, NavigationQueue[0].WindowAndConfiguration);
            NavigationQueue.RemoveAt(0);
            ProcessNavigationAction(windowAndNavigationAction);
        }
        else
        {
            Debugger.LogDebug("Navigation queue empty.");
        }

        StateChangeNotifier();
    }

    /// <summary>
    /// Replayed actions use ExecuteIfReady; they run only when the manager is not busy, so they
    /// execute instead of being queued again.
    /// </summary>
    private void ProcessNavigationAction(WindowAndNavigationAction windowAndNavigationAction)
    {
        switch (windowAndNavigationAction.NavigationAction)
        {
            case NavigationAction.NavigateTo:
                Debugger.LogDebug("Processing navigation queue: " + windowAndNavigationAction);
                NavigateTo(windowAndNavigationAction.WindowAndConfiguration.Window.WindowId, windowAndNavigationAction.WindowAndConfiguration.Configuration, NavigationActionPriority.ExecuteIfReady);
                break;
            case NavigationAction.Back:
                Debugger.LogDebug("Processing navigation queue: Back");
                // Queued back actions run with the force flag given when they were queued.
                bool queuedForce = queuedBackForces.Count > 0 && queuedBackForces[0];
                if (queuedBackForces.Count > 0) queuedBackForces.RemoveAt(0);
                Back(queuedForce);
                break;
            case NavigationAction.ClosePopup:
                Debugger.LogDebug("Processing navigation queue: " + windowAndNavigationAction);
                ClosePopup(windowAndNavigationAction.WindowAndConfiguration.Window.WindowId);
                break;
        }
    }

    /// <summary>
    /// A non-navigation id logs an error and returns before the history is touched. forward is true
    /// only for Add and ClearByConfiguration and is passed to Hide and Show as the forward context.
    /// Trim example: history [D, C, B, A] with target B gives FindLastIndex 2, RemoveRange(0, 2)
    /// leaves [B, A]. The old window is hidden before CurrentWindow changes, and it is passed to
    /// Show as the reference window.
    /// </summary>
    private void SetWindow(WindowId windowId, HistoryAction historyAction)
    {
        var newWindow = GetWindow(windowId) as NavigationWindow;
        if (newWindow == null)
        {
            Debugger.LogError("Window " + windowId + " is not a navigation window. Please check the flow chart.");
            return;
        }

        bool forward = false;

        switch (historyAction)
        {
            case HistoryAction.Add:
                AddToHistory(windowId);
                forward = true;
                break;
            case HistoryAction.ClearAndAdd:
                WindowHistory.Clear();
                WindowHistory.Add(windowId);
                break;
            case HistoryAction.Trim:
                var indexToTrim = WindowHistory.FindLastIndex(wid => wid == windowId);
                WindowHistory.RemoveRange(0, indexToTrim);
                break;
            case HistoryAction.ClearByConfiguration:
                Debugger.LogInfo("Cleaning history by " + windowId + " window configuration");
                WindowHistory.Clear();
                WindowHistory.Add(windowId);
                forward = true;
                break;
            case HistoryAction.NoAdd:
                break;
        }

        Window previousWindow = null;
        if (CurrentWindow != null)
        {
            CurrentWindow.Hide(forward, newWindow);
            previousWindow = CurrentWindow;
        }

        CurrentWindow = newWindow;

        ShowWindow(newWindow, forward, previousWindow);
    }

    /// <summary>
    /// A popup that may not appear over the current window is discarded through PopupAction.
    /// Otherwise the current top popup or the window is hidden first, because SetWindowVisibility
    /// acts on CurrentPopup before it is replaced; then the popup is pushed and marked as
    /// processing until ShowPopup finishes.
    /// </summary>
    private void SetPopup(PopupWindow popup, WindowViewConfiguration configuration = null)
    {
        if (popup.CanBeShownInWindow(CurrentWindow.WindowId))
        {
            if (popup != CurrentPopup)
            {
                SetWindowVisibility(true);
                AddToPopupStack(popup);
                CurrentPopup = popup;
                isProcessingPopup = true;
                StartCoroutine(ShowPopup(popup, configuration));
            }
            else
            {
                Debugger.LogInfo("The popup: " + popup.WindowId + " is already shown.");
            }
        }
        else
        {
            PopupAction(popup, configuration);
        }
    }

    /// <summary>
    /// Logs that the popup was discarded and drains the navigation queue so that queued actions
    /// continue.
    /// </summary>
    private void PopupAction(PopupWindow popup, WindowViewConfiguration configuration)
    {
        Debugger.LogInfo("Popup: " + popup.WindowId + " can't be shown in " + CurrentWindow.WindowId + " discarding.");
        CheckNavigationQueue();
    }

    /// <summary>
    /// Only Back actions are checked for a repeat, by comparing them with == against the last
    /// queued entry; every other action is always appended.
    /// </summary>
    private void EnqueueNavigationAction(WindowAndNavigationAction windowAndNavigationAction)
    {
        if (NavigationQueue.Count != 0)
        {
            if (windowAndNavigationAction.NavigationAction == NavigationAction.Back && NavigationQueue.Last() == windowAndNavigationAction)
            {
                Debugger.LogWarning("Already in navigation queue in last position: " + windowAndNavigationAction + " Skipping.");
                return;
            }
        }
        
        NavigationQueue.Add(windowAndNavigationAction);
        Debugger.LogInfo("Added to NavigationQueue: " + windowAndNavigationAction);
    }

    /// <summary>
    /// Avoids a repeated id at the front: with history [B, A], adding B leaves it unchanged, while
    /// adding C gives [C, B, A].
    /// </summary>
    private void AddToHistory(WindowId windowId)
    {
        if (WindowHistory.Count == 0)
        {
            WindowHistory.Add(windowId);
        }
        else
        {
            if (WindowHistory[0] != windowId)
            {
                WindowHistory.Insert(0, windowId);
            }
        }
    }

    private void AddToPopupStack(PopupWindow popup)
    {
        PopupStack.Insert(0, popup);
    }

    /// <summary>
    /// CurrentPopup is updated before SetWindowVisibility(false), so the popup or window exposed by
    /// the removal is the one made visible again. A popup not in the stack logs an error and
    /// returns false.
    /// </summary>
    private bool RemoveFromPopupStack(PopupWindow popup)
    {
        if (PopupStack.Contains(popup))
        {
            PopupStack.Remove(popup);
            CurrentPopup = PopupStack.Count != 0 ? PopupStack[0] : null;
            SetWindowVisibility(false);
            return true;
        }

        Debugger.LogError("Popup: " + popup + " not found in popup stack.");
        return false;
    }

    /// <summary>
    /// Loads the window on demand if preloading has not done so, and takes it out of the unload
    /// queue so a pending unload cannot destroy a window being shown. Handlers are subscribed on
    /// every show; WindowShown and WindowHidden remove themselves, and WindowHiddenExternal removes
    /// all of them.
    /// </summary>
    private void ShowWindow(Window window, bool forwardContext, Window referenceWindow, WindowViewConfiguration configuration = null)
    {
        if(!windowsLoaded.Contains(window))
        {
            Debugger.LogInfo("Window: " + window.WindowId + "It's not currently loaded, it will be loaded by demand.");
            LoadWindow(window);
        }

        if (windowsToUnload.Contains(window))
        {
            Debugger.LogDebug("Window: " + window.WindowId + " will be used, removing from windows to unload.");
            windowsToUnload.Remove(window);
        }

        SubscribeToWindowEvents(window);
        window.Show(forwardContext, referenceWindow, configuration);
    }

    /// <summary>
    /// When the popup has an effect path, waits for the screenshot coroutine to finish, which takes
    /// at least one frame, before clearing the processing flag and showing the popup. A null path
    /// skips the capture, while an empty path enters TakeScreenToTexture, which then does nothing.
    /// </summary>
    private IEnumerator ShowPopup(PopupWindow popup, WindowViewConfiguration configuration = null)
    {
        if (popup.EffectPath != null)
        {
            Debugger.LogDebug(popup.WindowId + " has background effect.");
            yield return StartCoroutine(TakeScreenToTexture(popup));
        }

        isProcessingPopup = false;
        ShowWindow(popup, true, null, configuration);
    }

    /// <summary>
    /// The WindowManager events drive this manager's own bookkeeping; the External events only
    /// forward to this manager's public events.
    /// </summary>
    private void SubscribeToWindowEvents(Window window)
    {
        Debugger.LogVerbose("Subscribing  to: " + window.WindowId);
        window.OnPreShowWindowManager += OnPreShow;
        window.OnPreHideWindowManager += OnPreHide;
        window.OnAnimationStartWindowManager += WindowAnimationStart;
        window.OnAnimationEndWindowManager += WindowAnimationEnd;
        window.OnShowWindowManager += WindowShown;
        window.OnHideWindowManager += WindowHidden;
        window.OnVisibilityChangedWindowManager += WindowVisibilityChanged;

        window.OnPreShowExternal += OnPreShowExternal;
        window.OnPreHideExternal += OnPreHideExternal;
        window.OnAnimationStartExternal += WindowAnimationStartExternal;
        window.OnAnimationEndExternal += WindowAnimationEndExternal;
        window.OnShowExternal += WindowShownExternal;
        window.OnHideExternal += WindowHiddenExternal;
        window.OnVisibilityChangedExternal += WindowVisibilityChangedExternal;
    }

    private void UnsubscribeToWindowsEvents(Window window)
    {
        Debugger.LogVerbose("Unsubscribing  to: " + window.WindowId);
        window.OnPreShowWindowManager -= OnPreShow;
        window.OnPreHideWindowManager -= OnPreHide;
        window.OnAnimationStartWindowManager -= WindowAnimationStart;
        window.OnAnimationEndWindowManager -= WindowAnimationEnd;
        window.OnShowWindowManager -= WindowShown;
        window.OnHideWindowManager -= WindowHidden;
        window.OnVisibilityChangedWindowManager -= WindowVisibilityChanged;

        window.OnPreShowExternal -= OnPreShowExternal;
        window.OnPreHideExternal -= OnPreHideExternal;
        window.OnAnimationStartExternal -= WindowAnimationStartExternal;
        window.OnAnimationEndExternal -= WindowAnimationEndExternal;
        window.OnShowExternal -= WindowShownExternal;
        window.OnHideExternal -= WindowHiddenExternal;
        window.OnVisibilityChangedExternal -= WindowVisibilityChangedExternal;
    }

    private void OnPreShow(Window window, bool forward)
    {
        Debugger.LogDebug("Window: " + window.WindowId + " OnEnter, forward context: " + forward);
    }

    private void OnPreHide(Window window, bool forward)
    {
        Debugger.LogDebug("Window: " + window.WindowId + " OnExit, forward context: " + forward);
    }

    /// <summary>
    /// Animation start and end keep windowsInAnimation current, which in turn drives IsAnimating.
    /// </summary>
    private void WindowAnimationStart(Window window, GUIAnimationContext animation)
    {
        Debugger.LogDebug(window.WindowId + " started animation " + animation);

        AddWindowInAnimation(window);
    }

    private void WindowAnimationEnd(Window window, GUIAnimationContext animation)
    {
        Debugger.LogDebug(window.WindowId + " finished animation " + animation);

        RemoveWindowInAnimation(window);
    }

    /// <summary>
    /// Runs once per show because it removes itself first. The unload pass runs before the preload
    /// pass, then the navigation queue is checked.
    /// </summary>
    private void WindowShown(Window window)
    {
        window.OnShowWindowManager -= WindowShown;
        Debugger.LogDebug("Window showed: " + window.WindowId);
        CheckWindowsToKeepInMemory();
        CheckWindowsToLoad();

        CheckNavigationQueue();
    }

    /// <summary>
    /// Runs once per hide. Only windows whose exact type is PopupWindow are unloaded here; other
    /// windows with ResetAtHide are recreated through ReloadWindow, and PostReload is called again
    /// afterwards.
    /// </summary>
    private void WindowHidden(Window window)
    {
        window.OnHideWindowManager -= WindowHidden;
        Debugger.LogDebug("Window hided: " + window.WindowId);

        if (window.GetType() == typeof(PopupWindow))
        {
            UnLoadWindow(window);
        }
        else
        {
            if (window.ResetAtHide)
            {
                ReloadWindow(window);
                window.PostReload();
            }
        }

        CheckNavigationQueue();
    }

    private void WindowVisibilityChanged(Window window, Window.WindowVisibility visibility)
    {
        Debugger.LogDebug("Window visibility changed: " + window.WindowId + " " + visibility);
    }

    /// <summary>
    /// Logs the outcome and forwards it to OnBack listeners.
    /// </summary>
    private void BackEvent(BackResult result, WindowId lastWindow, WindowId currentWindow)
    {
        Debugger.LogVerbose("Back result: " + result + " Last window: " + lastWindow + " Current Window: " + currentWindow, LogColor.orange);
        if (OnBack != null) OnBack(result, lastWindow, currentWindow);
    }

    private void StateChangeNotifier()
    {
        if (OnStateChanged != null) OnStateChanged(IsReady);
    }

    private void OnPreShowExternal(Window window, bool forward)
    {
        if (OnWindowPreShow != null) OnWindowPreShow(window, forward);
    }

    private void OnPreHideExternal(Window window, bool forward)
    {
        if (OnWindowPreHide != null) OnWindowPreHide(window, forward);
    }

    private void WindowAnimationStartExternal(Window window, GUIAnimationContext guiAnimationContext)
    {
        if (OnWindowAnimationStart != null) OnWindowAnimationStart(window, guiAnimationContext);
    }

    private void WindowAnimationEndExternal(Window window, GUIAnimationContext guiAnimationContext)
    {
        if (OnWindowAnimationEnd != null) OnWindowAnimationEnd(window, guiAnimationContext);
    }

    private void WindowShownExternal(Window window)
    {
        if (OnWindowShown != null) OnWindowShown(window);
    }

    /// <summary>
    /// Forwards the hide event and then detaches every handler added by SubscribeToWindowEvents, so
    /// a hidden window sends no more callbacks until it is shown again.
    /// </summary>
    private void WindowHiddenExternal(Window window)
    {
        if (OnWindowHidden != null) OnWindowHidden(window);
        UnsubscribeToWindowsEvents(window);
    }

    private void WindowVisibilityChangedExternal(Window window, Window.WindowVisibility visibility)
    {
        if (OnVisibilityChanged != null) OnVisibilityChanged(window, visibility);
    }

    /// <summary>
    /// Acts on the top popup if any, else on the current window; true hides it beneath a popup
    /// being added, false makes it visible after a popup is removed.
    /// </summary>
    private void SetWindowVisibility(bool addingPopup)
    {
        Window.WindowVisibility windowVisibility = addingPopup ? Window.WindowVisibility.hidden : Window.WindowVisibility.visible;
        if (CurrentPopup != null)
        {
            CurrentPopup.SetVisibility(windowVisibility);
        }
        else
        {
            CurrentWindow.SetVisibility(windowVisibility);
        }
    }

    private void AddWindowInAnimation(Window window)
    {
        if (!windowsInAnimation.Contains(window))
        {
            Debugger.LogDebug("Adding window in animation: " + window);
            windowsInAnimation.Add(window);
        }
        else
        {
            Debugger.LogDebug("Window " + window + " was already in the animation window list");
        }

        CheckAnimationState();
    }

    private void RemoveWindowInAnimation(Window window)
    {
        if (windowsInAnimation.Contains(window))
        {
            Debugger.LogDebug("Removing window in animation: " + window.WindowId);
            windowsInAnimation.Remove(window);
        }
        else
        {
            Debugger.LogDebug("Window " + window.WindowId + " wasn't in animation window list");
        }

        CheckAnimationState();
    }


    /// <summary>
    /// Windows playing a Loop animation are ignored, so a looping animation does not block
    /// navigation; an empty list yields false.
    /// </summary>
    private void CheckAnimationState()
    {
        foreach (Window window in windowsInAnimation)
        {
            if (window.CurrentAnimation != GUIAnimationContext.Loop)
            {
                IsAnimating = true;
                return;
            }
        }

        IsAnimating = false;
    }

    /// <summary>
    /// Finds the id among the current navigation window and every open popup; anything else returns
    /// null with a warning.
    /// </summary>
    public Window GetActiveWindow(WindowId windowId)
    {
        if (CurrentWindow.WindowId == windowId)
        {
            return CurrentWindow;
        }

        foreach (var popup in PopupStack)
        {
            if (popup.WindowId == windowId)
            {
                return popup;
            }
        }

        Debugger.LogWarning("There is no active window: " + windowId + ". Returning null.");
        return null;
    }

    /// <summary>
    /// Maps WindowHistory ids to their NavigationWindow objects, keeping the newest-first order.
    /// </summary>
    private List<NavigationWindow> GetWindowHistory()
    {
        return WindowHistory.Select(windowId => GetWindow(windowId) as NavigationWindow).ToList();
    }

    /// <summary>
    /// Linear search over all windows; an unknown id logs an error and returns null.
    /// </summary>
    private Window GetWindow(WindowId windowToFind)
    {
        Window windowFound = windows.Find(x => x.WindowId == windowToFind);
        if (windowFound != null)
        {
            return windowFound;
        }

        Debugger.LogError("Window not found in windowId list. Did you added it to the flow chart?");
        return null;
    }


    /// <summary>
    /// Instantiates the effect prefab, uses its Camera to render the canvas, waits for the end of
    /// the frame, stores the captured texture on the popup, points the canvas back at the main
    /// camera and destroys the effect instance.
    /// </summary>
    private IEnumerator TakeScreenToTexture(PopupWindow popup)
    {
        if (!string.IsNullOrEmpty(popup.EffectPath))
        {
            Debugger.LogInfo("Taking screenshot");
            GameObject effectInstance = Instantiate(Resources.Load(popup.EffectPath)) as GameObject;
            Camera effectCamera = effectInstance.GetComponent<Camera>();
            effectCamera.orthographic = true;

            ConfigureCanvasScreenShoot(effectCamera);
            yield return new WaitForEndOfFrame();
            popup.SetRenderedEffect(ScreenToTexture(effectCamera));
            ConfigureCanvasDefault();

            Destroy(effectInstance);
        }
    }

    /// <summary>
    /// Restores the canvas to render through the main camera at a plane distance of 1.
    /// </summary>
    private void ConfigureCanvasDefault()
    {
        Canvas.renderMode = RenderMode.ScreenSpaceCamera;
        Canvas.worldCamera = Camera.main;
        Canvas.planeDistance = 1;
    }

    /// <summary>
    /// Copies the main camera's orthographic size and position so the captured image lines up with
    /// what the main camera shows.
    /// </summary>
    private void ConfigureCanvasScreenShoot(Camera effectCamera)
    {
        effectCamera.orthographicSize = Camera.main.orthographicSize;
        effectCamera.transform.position = Camera.main.transform.position;
        Canvas.renderMode = RenderMode.ScreenSpaceCamera;
        Canvas.worldCamera = effectCamera;
    }

    /// <summary>
    /// Size is the screen divided by the downsample factor with integer division: a 1920 by 1080
    /// screen with factor 2 gives 960 by 540. The camera renders into a temporary RenderTexture
    /// with a 16-bit depth buffer; ReadPixels copies from the active RenderTexture into an RGB24
    /// texture without mipmaps, and Apply uploads it. The camera target and active RenderTexture
    /// are cleared before the RenderTexture is destroyed, and the returned texture goes to the
    /// caller.
    /// </summary>
    private Texture2D ScreenToTexture(Camera camera)
    {
        int resWidth = Screen.width / effectDownsampleFactor;
        int resHeight = Screen.height / effectDownsampleFactor;

        Texture2D texture2D = new Texture2D(resWidth, resHeight, TextureFormat.RGB24, false);
        RenderTexture renderTexture = new RenderTexture(resWidth, resHeight, 16);
        camera.targetTexture = renderTexture;
        camera.Render();
        RenderTexture.active = renderTexture;
        texture2D.ReadPixels(new Rect(0, 0, resWidth, resHeight), 0, 0);
        texture2D.Apply();
        camera.targetTexture = null;
        RenderTexture.active = null; 
        DestroyImmediate(renderTexture);
        return texture2D;
    }
}
