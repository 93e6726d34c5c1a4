/*
 * Navigates to the configured window as a tutorial step. When waitForShownToContinue is set, the
 * step stays playing until that window finishes its entry animation or raises its enter event, as
 * openEvent selects. Handlers are subscribed before NavigateTo so an immediate event is not
 * missed. Each handler unsubscribes itself and unlocks the map on a matching window id. Without
 * waiting, the step finishes at once.
 */
using ElmeNex.Core.Utils;
using JsonFx.Json;
using ObnoNex.UI.Windows;
using UnityEngine;

public class OpenPopupTutorialItem : AbstractTutorialItem
{
    public WindowId windowId;

    public OpenEvent openEvent;

    private bool tutorialFinished;

    public bool waitForShownToContinue = true;

    public override void PlayTutorial()
    {
        if (waitForShownToContinue)
        {
            if (openEvent == OpenEvent.ANIMATION_ENDED)
            {
                Singleton<WindowManager>.Instance.OnWindowAnimationEnd += HandleWindowAnimationEnd;
            }
            else
            {
                RenneZoWindowLogic.OnEnter += HandleOnEnter;
            }
        }
        else
        {
            tutorialFinished = true;
        }

        Singleton<WindowManager>.Instance.NavigateTo(windowId, GenerateCustomConfigurator(), NavigationActionPriority.ExecuteWhenReady);
    }

    public override bool IsPlayingTutorial()
    {
        return !tutorialFinished;
    }

    /// <summary>
    /// Subclasses can override this to supply a view configuration for NavigateTo. The base returns
    /// null.
    /// </summary>
    protected virtual WindowViewConfiguration GenerateCustomConfigurator()
    {
        return null;
    }

    /// <summary>
    /// Only the Entry animation of the target window counts. Other animation contexts and other
    /// windows leave the step playing.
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
            tutorialFinished = true;
        }
    }

    private void HandleOnEnter(WindowId windowId)
    {
        if (windowId == this.windowId)
        {
            RenneZoWindowLogic.OnEnter -= HandleOnEnter;
            Singleton<TutorialMapController>.Instance.UnlockMap(true);
            tutorialFinished = true;
        }
    }
}
