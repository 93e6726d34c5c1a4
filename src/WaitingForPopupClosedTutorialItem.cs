/*
 * Waits for the configured window to close, either on its exit event or when its exit animation
 * ends, as closeEvent selects. Subscribing in Awake lets a close that happens before PlayTutorial
 * still count. In that case the handler has already set eventThrowed, and the coroutine started by
 * PlayTutorial sees the flag on its first check and ends the step without yielding.
 */
using ElmeNex.Core.Utils;
using JsonFx.Json;
using System.Collections;
using ObnoNex.UI.Windows;

public class WaitingForPopupClosedTutorialItem : AbstractTutorialItem
{
    public WindowId windowId;
    public CloseEvent closeEvent;

    private bool eventThrowed;
    private bool tutorialFinished;

    protected override void Awake()
    {
        base.Awake();

        // closeEvent is read only here, so changing it after Awake does not change which event is
        // awaited.
        if (closeEvent == CloseEvent.ANIMATION_ENDED)
        {
            RenneZoWindowLogic.OnExitAnimationEnded += HandleOnExitAnimationEnded;
        }
        else
        {
            RenneZoWindowLogic.OnExit += HandleOnExit;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Only one of these handlers was added, and removing the other is a no-op.
        RenneZoWindowLogic.OnExitAnimationEnded -= HandleOnExitAnimationEnded;
        RenneZoWindowLogic.OnExit -= HandleOnExit;
    }

    public override void PlayTutorial()
    {
        StartCoroutine(LogicChain());
    }

    public override bool IsPlayingTutorial()
    {
        return !tutorialFinished;
    }

    private void HandleOnExitAnimationEnded(WindowId windowId)
    {
        if (windowId == this.windowId)
        {
            RenneZoWindowLogic.OnExitAnimationEnded -= HandleOnExitAnimationEnded;
            eventThrowed = true;
        }
    }

    private void HandleOnExit(WindowId windowId)
    {
        if (windowId == this.windowId)
        {
            RenneZoWindowLogic.OnExit -= HandleOnExit;
            eventThrowed = true;
        }
    }

    private IEnumerator LogicChain()
    {
        while (!eventThrowed)
        {
            yield return null;
        }

        tutorialFinished = true;
    }
}
