/*
 * Finishes a tutorial step once any listed window is shown or hidden, depending on which flags are
 * set. A match seen before PlayTutorial is kept in windowEventReceived, which PlayTutorial copies
 * into tutorialFinished. Each handler unsubscribes on its first match. OnDestroy removes both
 * handlers while the window manager still exists.
 */
using System.Collections.Generic;
using ElmeNex.Core.Utils;

public class WaitForWindowManagerEvent : AbstractTutorialItem
{
    public bool windowShown;

    /// <summary>
    /// Must be non-null when windowShown is set, since OnWindowShown calls Contains on it for every
    /// shown window.
    /// </summary>
    public List<WindowId> windowIdWaitToShown;

    public bool windowHidden;

    /// <summary>
    /// Must be non-null when windowHidden is set, since OnWindowHidden calls Contains on it for
    /// every hidden window.
    /// </summary>
    public List<WindowId> windowIdWaitToHidden;

    private bool tutorialFinished;

    /// <summary>
    /// Stays true once set. It is the only state PlayTutorial reads.
    /// </summary>
    private bool windowEventReceived;

    /// <summary>
    /// Subscribes in Awake, so events are heard from creation on. PlayTutorial then keeps the
    /// flag set if an awaited event already arrived.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        if (windowShown)
        {
            Singleton<WindowManager>.Instance.OnWindowShown += OnWindowShown;
        }

        if (windowHidden)
        {
            Singleton<WindowManager>.Instance.OnWindowHidden += OnWindowHidden;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (Singleton<WindowManager>.IsInstanceValid)
        {
            Singleton<WindowManager>.Instance.OnWindowShown -= OnWindowShown;
            Singleton<WindowManager>.Instance.OnWindowHidden -= OnWindowHidden;
        }
    }

    public override void PlayTutorial()
    {
        // If no matching event has arrived yet, the step stays playing until a handler sets
        // tutorialFinished.
        tutorialFinished = windowEventReceived;
    }

    public override bool IsPlayingTutorial()
    {
        return !tutorialFinished;
    }

    private void OnWindowShown(Window window)
    {
        if (windowIdWaitToShown.Contains(window.WindowId))
        {
            if (Singleton<WindowManager>.IsInstanceValid)
            {
                Singleton<WindowManager>.Instance.OnWindowShown -= OnWindowShown;
            }

            windowEventReceived = true;
            tutorialFinished = true;
        }
    }

    /// <summary>
    /// With both flags set, whichever matching event comes first finishes the step. The other
    /// handler stays subscribed until its own match or OnDestroy.
    /// </summary>
    private void OnWindowHidden(Window window)
    {
        if (windowIdWaitToHidden.Contains(window.WindowId))
        {
            if (Singleton<WindowManager>.IsInstanceValid)
            {
                Singleton<WindowManager>.Instance.OnWindowHidden -= OnWindowHidden;
            }

            windowEventReceived = true;
            tutorialFinished = true;
        }
    }
}
