/*
 * Closes a configured popup. When waitForClosedToContinue is set, the step keeps playing until
 * that popup's exit animation ends. Otherwise the step is finished as soon as it starts.
 */
using ElmeNex.Core.Utils;

public class ClosePopupTutorialItem : AbstractTutorialItem
{
    public WindowId windowId;
    private bool tutorialFinished = false;
    public bool waitForClosedToContinue =  true;
    
    public override void PlayTutorial()
    {
        // Subscribing before ClosePopup means an exit end raised while ClosePopup runs is still
        // seen.
        if (waitForClosedToContinue)
        {
            Singleton<WindowManager>.Instance.OnWindowAnimationEnd += HandleWindowAnimationEnd;    
        }
        else
        {
            tutorialFinished = true;
        }

        Singleton<WindowManager>.Instance.ClosePopup(windowId, NavigationActionPriority.ExecuteWhenReady);
    }
    
    public override bool IsPlayingTutorial()
    {
        return !tutorialFinished;
    }
    
    protected void HandleWindowAnimationEnd(Window window, GUIAnimationContext guiAnimationContext)
    {
        // Matches on windowId and the Exit context only, then detaches so later closes are not
        // counted.
        if (window.WindowId == windowId && guiAnimationContext == GUIAnimationContext.Exit)
        {
            Singleton<WindowManager>.Instance.OnWindowAnimationEnd -= HandleWindowAnimationEnd;
            tutorialFinished = true;
        }
    }
}
