/*
 * Drives the window manager headlessly against the fixture Resources in Data/Windows and checks
 * the order of its lifecycle events, its history and popup stack, and how views are configured.
 * Each test gets a fresh host through TestHost.Fresh, points the data path at the fixtures and
 * clears the static log of RecordingWindowLogic, which outlives single tests. Start subscribes to
 * the manager's own events, writing them into the external list, so the two records can be
 * compared entry for entry. Navigation hides the current window before it shows the next. Popups
 * open over the current window and put it in the background. Queued navigation waits for a popup's
 * Entry animation to end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The window system as the program joins it: WindowManager.Init loads WindowManagerSettings and
    /// WindowManagerDatabase from Resources (here the test's own, in Data/Windows/Resources), instantiates each
    /// window's prefab and shows and hides it.
    /// </summary>
    public class WindowTests : IDisposable
    {
        /// <summary>
        /// Resolved once, when the class is first used; if the fixtures cannot be found, the
        /// exception fails every test here through a type initialization error.
        /// </summary>
        static readonly string DataPath = FindDataPath();
        readonly string srcPath;
        /// <summary>
        /// Per instance: xUnit builds a new class instance for each test, so each test gets its own
        /// record of the manager's events.
        /// </summary>
        readonly List<string> external = new List<string>();

        public WindowTests()
        {
            TestHost.Fresh();
            srcPath = Application.dataPath;
            HeadlessHost.SetPaths(DataPath, null);
            // Events is static, so entries left by an earlier test would otherwise reach this
            // test's assertions.
            RecordingWindowLogic.Events.Clear();
        }

        public void Dispose()
        {
            // Restores the data path that was read right after Fresh.
            HeadlessHost.SetPaths(srcPath, null);
        }

        static string FindDataPath()
        {
            // Walks up from the output folder until some ancestor contains
            // tests/Game.Tests/Data/Windows, ending at the filesystem root.
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            {
                string data = Path.Combine(dir.FullName, "tests", "Game.Tests", "Data", "Windows");
                if (Directory.Exists(data)) return data;
            }
            throw new DirectoryNotFoundException("tests/Game.Tests/Data/Windows");
        }

        /// <summary>Starts the manager on the home window, recording what it tells its listeners.</summary>
        WindowManager Start()
        {
            WindowManager manager = WindowManager.Instance;
            manager.OnWindowPreShow += (w, forward) => external.Add(w.WindowId + " PreShow " + forward);
            manager.OnWindowPreHide += (w, forward) => external.Add(w.WindowId + " PreHide " + forward);
            manager.OnWindowAnimationStart += (w, a) => external.Add(w.WindowId + " AnimationStart " + a);
            manager.OnWindowAnimationEnd += (w, a) => external.Add(w.WindowId + " AnimationEnd " + a);
            manager.OnWindowShown += w => external.Add(w.WindowId + " Shown");
            manager.OnWindowHidden += w => external.Add(w.WindowId + " Hidden");
            manager.Init(WindowId.HomeMain, new Vector3(0, 10000, 0), null, 1);
            // Init itself shows the home window and raises events; clearing both records
            // afterwards leaves each test with only the events of its own calls.
            external.Clear();
            RecordingWindowLogic.Events.Clear();
            return manager;
        }

        static WindowViewConfiguration Android()
        {
            // The options popup uses this context to activate its "Android" child and hide
            // "Default".
            return new WindowViewConfiguration(WindowContext.UI_Android, new List<object>());
        }

        [Fact]
        public void NavigatingHidesTheWindowAndShowsTheNextInOrderAndConfiguresItsView()
        {
            WindowManager manager = Start();
            Window home = manager.CurrentWindow;
            GameObject homeObject = home.GameObject;

            manager.NavigateTo(WindowId.DroidBayMain);

            string[] expected =
            {
                "HomeMain PreHide True", "HomeMain AnimationStart Exit", "HomeMain AnimationEnd Exit", "HomeMain Hidden",
                "DroidBayMain PreShow True", "DroidBayMain AnimationStart Entry", "DroidBayMain AnimationEnd Entry", "DroidBayMain Shown",
            };
            // The old window finishes its whole exit (PreHide, Exit animation, Hidden) before the
            // new window's PreShow, and forward is True when navigating.
            Assert.Equal(expected, external);
            // The window logic hears exactly the same sequence as the manager's listeners.
            Assert.Equal(expected, RecordingWindowLogic.Events);
            Window droidBay = manager.CurrentWindow;
            Assert.Equal(WindowId.DroidBayMain, droidBay.WindowId);
            Assert.True(droidBay.IsActive && droidBay.GameObject.activeSelf);
            Assert.False(home.IsActive || homeObject.activeSelf);
            Assert.True(manager.IsReady);

            var view = droidBay.GetWindowComponent<RecordingViewConfigurator>();
            Assert.Same(droidBay, view.Window);
            // StaticConfigure ran once, and DynamicConfigure ran once with null, because
            // NavigateTo was given no configuration.
            Assert.Equal(1, view.StaticConfigured);
            Assert.Equal(new WindowViewConfiguration[] { null }, view.Configured);
            WindowViewConfiguration configuration = Android();
            // Reconfigure on the live window appends to Configured and replaces the view's current
            // Configuration.
            manager.Reconfigure(WindowId.DroidBayMain, configuration);
            Assert.Same(configuration, view.Configured.Last());
            Assert.Same(configuration, view.Configuration);
        }

        [Fact]
        public void BackReturnsToThePreviousWindowWithItsConfiguration()
        {
            WindowManager manager = Start();
            WindowViewConfiguration homeConfiguration = Android();
            manager.Reconfigure(WindowId.HomeMain, homeConfiguration);
            manager.NavigateTo(WindowId.DroidBayMain);
            // Clears the navigation events so that only the events of Back are compared.
            external.Clear();

            manager.Back();

            Assert.Equal(WindowId.HomeMain, manager.CurrentWindow.WindowId);
            // After Back, the history holds only HomeMain, and forward is False for both windows.
            Assert.Equal(new[] { WindowId.HomeMain }, manager.WindowHistory);
            Assert.Equal(new[]
            {
                "DroidBayMain PreHide False", "DroidBayMain AnimationStart Exit", "DroidBayMain AnimationEnd Exit", "DroidBayMain Hidden",
                "HomeMain PreShow False", "HomeMain AnimationStart Entry", "HomeMain AnimationEnd Entry", "HomeMain Shown",
            }, external);
            var view = manager.CurrentWindow.GetWindowComponent<RecordingViewConfigurator>();
            // Back reapplies the configuration the home window had when it was left.
            Assert.Same(homeConfiguration, view.Configured.Last());
        }

        [Fact]
        public void APopupOpensOverTheWindowAndBackClosesIt()
        {
            WindowManager manager = Start();
            Window home = manager.CurrentWindow;

            manager.NavigateTo(WindowId.OptionsPopup, Android());

            PopupWindow options = manager.CurrentPopup;
            Assert.Equal(WindowId.OptionsPopup, options.WindowId);
            // A popup becomes CurrentPopup while the window under it stays current and active,
            // with the popup as its sibling.
            Assert.Same(home, manager.CurrentWindow);
            Assert.True(home.GameObject.activeSelf);
            GameObject optionsObject = options.GameObject;
            Assert.True(optionsObject.activeSelf);
            Assert.Equal(optionsObject.transform.parent, home.GameObject.transform.parent);
            Assert.True(optionsObject.transform.Find("Android").gameObject.activeSelf);
            Assert.False(optionsObject.transform.Find("Default").gameObject.activeSelf);
            // The home window moves to the background before the popup's PreShow and is never
            // hidden.
            Assert.Equal(new[] { "HomeMain Background", "OptionsPopup PreShow True", "OptionsPopup AnimationStart Entry", "OptionsPopup AnimationEnd Entry", "OptionsPopup Shown" },
                RecordingWindowLogic.Events);

            RecordingWindowLogic.Events.Clear();
            manager.Back();
            // Unity destroys objects at the end of a frame, so a step is needed before the popup's
            // object is gone.
            HeadlessHost.Step();

            Assert.Null(manager.CurrentPopup);
            Assert.Empty(manager.PopupStack);
            Assert.Equal(new[] { "HomeMain Foreground", "OptionsPopup PreHide False", "OptionsPopup AnimationStart Exit", "OptionsPopup AnimationEnd Exit", "OptionsPopup Hidden" },
                RecordingWindowLogic.Events);
            // Unity's overloaded == reports a destroyed object as null, so Assert.True is used
            // here where Assert.Null would see a live reference.
            Assert.True(optionsObject == null);
            Assert.Null(options.GameObject);
        }

        [Fact]
        public void AnAnimatedWindowIsShownWhenItsAnimationEndsAndNavigationWaitsForIt()
        {
            WindowManager manager = Start();

            manager.NavigateTo(WindowId.DialogOkPopup);
            // ExecuteWhenReady queues the options popup; three frames alone do not run it while
            // the dialog's Entry animation has not ended.
            manager.NavigateTo(WindowId.OptionsPopup, Android(), NavigationActionPriority.ExecuteWhenReady);
            HeadlessHost.Step(3);

            PopupWindow dialog = manager.CurrentPopup;
            Assert.Equal(WindowId.DialogOkPopup, dialog.WindowId);
            Assert.Equal(new[] { "DialogOkPopup PreShow True", "DialogOkPopup AnimationStart Entry" }, external);
            Assert.False(manager.IsReady);

            // The clip's animation event at its end.
            dialog.GetWindowComponent<WindowAnimator>().TweenEnded();
            // One frame lets the queued navigation run.
            HeadlessHost.Step();

            Assert.Equal(new[] { "DialogOkPopup AnimationEnd Entry", "DialogOkPopup Shown", "OptionsPopup PreShow True" },
                external.Skip(2).Take(3));
            Assert.Equal(WindowId.OptionsPopup, manager.CurrentPopup.WindowId);
            // PopupStack lists the newest popup first: options sits on top of the dialog.
            Assert.Equal(new[] { WindowId.OptionsPopup, WindowId.DialogOkPopup }, manager.PopupStack.Select(p => p.WindowId));
            Assert.Empty(HeadlessHost.Exceptions);
        }

        [Fact]
        public void APopupIsNotDismissedUnlessForcedNorShownOverAForbiddenWindow()
        {
            WindowManager manager = Start();
            var backs = new List<WindowManager.BackResult>();
            manager.OnBack += (result, last, current) => backs.Add(result);
            manager.NavigateTo(WindowId.DialogOkPopup);
            // Ends the dialog's Entry animation so that it is fully shown before Back is tried.
            manager.CurrentPopup.GetWindowComponent<WindowAnimator>().TweenEnded();
            HeadlessHost.Step();

            // Back without force leaves this dialog in place; Back(true) closes it, and the two
            // results are checked below.
            manager.Back();
            Assert.Equal(WindowId.DialogOkPopup, manager.CurrentPopup.WindowId);
            manager.Back(true);
            Assert.Null(manager.CurrentPopup);
            Assert.Equal(new[] { WindowManager.BackResult.PopupCantBeDissmissed, WindowManager.BackResult.PopupBack }, backs);

            manager.NavigateTo(WindowId.DroidBayMain);
            // Opened over DroidBayMain, the dialog is not shown at all.
            manager.NavigateTo(WindowId.DialogOkPopup);
            Assert.Null(manager.CurrentPopup);
        }
    }

    /// <summary>A window logic that records the window events it hears, in the order it hears them.</summary>
    public class RecordingWindowLogic : WindowLogic
    {
        /// <summary>
        /// Static, so the logic of every window writes to one shared log; tests must clear it
        /// themselves.
        /// </summary>
        public static readonly List<string> Events = new List<string>();

        protected override void WindowPreShow(Window window, bool forward) { Events.Add(window.WindowId + " PreShow " + forward); }
        protected override void WindowPreHide(Window window, bool forward) { Events.Add(window.WindowId + " PreHide " + forward); }
        protected override void WindowAnimationStarted(Window window, GUIAnimationContext context) { Events.Add(window.WindowId + " AnimationStart " + context); }
        protected override void WindowAnimationEnded(Window window, GUIAnimationContext context) { Events.Add(window.WindowId + " AnimationEnd " + context); }
        protected override void WindowShown(Window window) { Events.Add(window.WindowId + " Shown"); }
        protected override void WindowHidden(Window window) { Events.Add(window.WindowId + " Hidden"); }
        protected override void WindowOnForeground(Window window) { Events.Add(window.WindowId + " Foreground"); }
        protected override void WindowOnBackground(Window window) { Events.Add(window.WindowId + " Background"); }
    }

    /// <summary>A view configurator that records how it was configured.</summary>
    public class RecordingViewConfigurator : WindowViewConfigurator
    {
        /// <summary>
        /// Counts StaticConfigure calls, so a view configured more than once for one instantiation
        /// shows up.
        /// </summary>
        public int StaticConfigured;
        public readonly List<WindowViewConfiguration> Configured = new List<WindowViewConfiguration>();

        protected override void DynamicConfigure(WindowViewConfiguration configuration) { Configured.Add(configuration); }
        protected override void StaticConfigure() { StaticConfigured++; }
    }
}
