/*
 * Waits for the configured window to enter, either on its enter event or at the end of its entry
 * animation, as openEvent selects. Because subscription happens in Awake, an early event is
 * remembered in eventThrowed. PlayTutorial then skips locking the map, and the coroutine finishes
 * the step immediately. Otherwise the map stays locked until the matching handler unlocks it and
 * sets the flag, which the coroutine picks up on a later frame.
 */
using ElmeNex.Core.Utils;
using JsonFx.Json;
using System.Collections;
using ObnoNex.UI.Windows;

public class WaitingForPopupShown : AbstractTutorialItem
{
    public WindowId windowId;
    public OpenEvent openEvent;

    private bool eventThrowed;
    private bool tutorialFinished;

    protected override void Awake()
    {
        base.Awake();

        if (openEvent == OpenEvent.ANIMATION_ENDED)
        {
            // openEvent is read once here, so changing it later does not switch the awaited event.
            Singleton<WindowManager>.Instance.OnWindowAnimationEnd += HandleWindowAnimationEnd;
        }
        else
        {
            RenneZoWindowLogic.OnEnter += HandleOnEnter;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (Singleton<WindowManager>.IsInstanceValid)
        {
            Singleton<WindowManager>.Instance.OnWindowAnimationEnd -= HandleWindowAnimationEnd;
        }

        RenneZoWindowLogic.OnEnter -= HandleOnEnter;
    }

    public override void PlayTutorial()
    {
        // Locking only while no event has arrived avoids locking a map whose unlock already ran.
        if (!eventThrowed)
        {
            Singleton<TutorialMapController>.Instance.LockMap();
        }
        StartCoroutine(LogicChain());
    }

    public override bool IsPlayingTutorial()
    {
        return !tutorialFinished;
    }

    /// <summary>
    /// Only the Entry animation of the matching window counts. The map is unlocked here, before
    /// LogicChain notices the flag.
    /// </summary>
    private void HandleWindowAnimationEnd(Window window, GUIAnimationContext animation)
    {
        if (window.WindowId == windowId && animation == GUIAnimationContext.Entry)
        {
            if (Singleton<WindowManager>.IsInstanceValid)
            {
                Singleton<WindowManager>.Instance.OnWindowAnimationEnd -= HandleWindowAnimationEnd;
            }

            Singleton<TutorialMapController>.Instance.UnlockMap(true);
            eventThrowed = true;
        }
    }

    private void HandleOnEnter(WindowId windowId)
    {
        if (windowId == this.windowId)
        {
            RenneZoWindowLogic.OnEnter -= HandleOnEnter;
            Singleton<TutorialMapController>.Instance.UnlockMap(true);
            eventThrowed = true;
        }
    }

    /// <summary>
    /// Polls once per frame, so tutorialFinished lags eventThrowed by up to a frame unless the
    /// event came before PlayTutorial.
    /// </summary>
    private IEnumerator LogicChain()
    {
        while (!eventThrowed)
        {
            yield return null;
        }

        tutorialFinished = true;
    }
}
