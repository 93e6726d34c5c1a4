using DebugTools;
using ElmeNex.Core.Utils;
using UnityEngine;

/// <summary>
/// The class in charge of the Window logic.
/// By using it we keep all the logic of our Window in a different class that inherit from window.
/// This class is accessed by our Window.
/// </summary>
public abstract class WindowLogic : MonoBehaviour
{
    /// <summary>
    /// Null until Init is called.
    /// </summary>
    public Window Window { get; private set; }

    /// <summary>
    /// All the logic is captured or called from Window Manager events.
    /// </summary>
    public void Init(Window window)
    {
        this.Window = window;
        // Calling Init again without Terminate subscribes every handler a second time, so each
        // would run twice per event.
        SubscribeToWindowEvents(window);
    }

    /// <summary>
    /// Unregister all the events to free up resources.
    /// </summary>
    /// <param name="window"> The window to be terminated </param>
    public void Terminate(Window window)
    {
        if (WindowManagerSettingsManager.Settings.stopAllCoroutines)
        {
            Debugger.LogInfo("Stopping all coroutines.");
            // This stops every coroutine on this component, not only those tied to the window.
            StopAllCoroutines();
        }

        if (WindowManagerSettingsManager.Settings.cancelAllInvokes)
        {
            Debugger.LogInfo("Cancelling all invokes.");
            CancelInvoke();
        }

        // Must receive the same window given to Init; otherwise the handlers stay attached to the
        // first window.
        UnsubscribeToWindowsEvents(window);
    }

    // Registers the logic callbacks to the window events.
    private void SubscribeToWindowEvents(Window window)
    {
        // Keep this list matching UnsubscribeToWindowsEvents. A handler added here but not removed
        // there keeps running after Terminate.
        window.OnPreShowLogic += WindowPreShow;
        window.OnPreHideLogic += WindowPreHide;
        window.OnAnimationStartLogic += WindowAnimationStarted;
        window.OnAnimationEndLogic += WindowAnimationEnded;
        window.OnShowLogic += WindowShown;
        window.OnHideLogic += WindowHidden;
        window.OnVisibilityChangedLogic += VisibilityChanged;
    }

    // Removes the logic callbacks from the window events.
    private void UnsubscribeToWindowsEvents(Window window)
    {
        window.OnPreShowLogic -= WindowPreShow;
        window.OnPreHideLogic -= WindowPreHide;
        window.OnAnimationStartLogic -= WindowAnimationStarted;
        window.OnAnimationEndLogic -= WindowAnimationEnded;
        window.OnShowLogic -= WindowShown;
        window.OnHideLogic -= WindowHidden;
        window.OnVisibilityChangedLogic -= VisibilityChanged;
    }

    /// <summary>
    /// Registers when a window is past foreground or background.
    /// </summary>
    /// <param name="window"> Current window. </param>
    /// <param name="visibility"> The window visibility state. </param>
    private void VisibilityChanged(Window window, Window.WindowVisibility visibility)
    {
        //Panel visibility changed
        switch (visibility)
        {
            // Only Foreground and Background are forwarded; any other visibility value is ignored.
            case Window.WindowVisibility.Foreground:
                WindowOnForeground(window);
                break;
            case Window.WindowVisibility.Background:
                WindowOnBackground(window);
                break;
        }
    }

    //Called after initialised.
    protected virtual void WindowPreShow(Window window, bool forward)
    {

    }

    //When this method is called the animator should be ready to animate
    protected virtual void WindowPreHide(Window window, bool forward)
    {

    }

    //Called after WindowPreShow
    protected virtual void WindowAnimationStarted(Window window, GUIAnimationContext guiAnimationContext)
    {

    }

    //Called after start animation, and only after animation finish.
    protected virtual void WindowAnimationEnded(Window window, GUIAnimationContext guiAnimationContext)
    {

    }

    //Called after the panel has finish all show animations
    protected virtual void WindowShown(Window window)
    {

    }

    //Called after the panel has finish all hide animations
    protected virtual void WindowHidden(Window window)
    {

    }

    // This method is called when a window that was in the background becomes the focus window.
    protected virtual void WindowOnForeground(Window window)
    {

    }

    /// <summary>
    /// This method is called when a focus window is not focus any more.
    /// When in Navigation: When you are in a window and call to another window, the last one will trigger OnBackground.
    /// When in Popup: When you are in a popup and trying to call a popup and is locked, OnBackground be triggered by itself.
    /// Note that the previous will only be triggered if there is no popup opened.
    /// Popups don't trigger onBackground to the window where they are.
    /// </summary>
    /// <param name="window"></param>
    protected virtual void WindowOnBackground(Window window)
    {

    }
}
