/*
 * Closes whichever popup is on top through a back navigation, and keeps the step playing until
 * that popup's exit animation has ended. PlayTutorial records the popup's id before calling Back,
 * so the animation handler can tell the right window apart.
 */
using ElmeNex.Core.Utils;

public class CloseCurrentPopUpTutorialItem : AbstractTutorialItem
{
    private WindowId currentWindowID;
    private bool tutorialFinished = false;

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Detaches the handler in case the item is destroyed before the exit animation arrives.
        // The validity check avoids touching a manager that is already torn down.
        if (Singleton<WindowManager>.IsInstanceValid) Singleton<WindowManager>.Instance.OnWindowAnimationEnd -= HandleWindowAnimationEnd;
    }

    public override void PlayTutorial()
    {
        // Captured before Back, so the id still names the popup being closed.
        currentWindowID = Singleton<WindowManager>.Instance.CurrentPopup.WindowId;
        Singleton<WindowManager>.Instance.OnWindowAnimationEnd += HandleWindowAnimationEnd;
        Singleton<WindowManager>.Instance.Back(false, NavigationActionPriority.ExecuteIfReady);
    }

    public override bool IsPlayingTutorial()
    {
        return !tutorialFinished;
    }

    private void HandleWindowAnimationEnd(Window window, GUIAnimationContext animation)
    {
        // Other windows and non-exit animations are ignored. Only this popup's exit ends the step.
        if (window.WindowId == currentWindowID && animation == GUIAnimationContext.Exit)
        {
            if (Singleton<WindowManager>.IsInstanceValid)
            {
                Singleton<WindowManager>.Instance.OnWindowAnimationEnd -= HandleWindowAnimationEnd;
            }

            tutorialFinished = true;
        }
    }
}
