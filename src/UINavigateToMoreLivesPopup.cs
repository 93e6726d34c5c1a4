/*
 * Tutorial step that opens the more lives popup from the droid bay window. It unlocks the map,
 * then waits for a ready window manager state with no popups, or only the missions popup, over the
 * droid bay main window. It then presses the more lives button and reports playing until that
 * popup is shown.
 */
using ElmeNex.Core.Utils;
using ObnoNex.Maps;
using ObnoNex.Maps.Bases.Abstract;
using ObnoNex.AppManager;
using ObnoNex.UI.Windows;

public class UINavigateToMoreLivesPopup : AbstractTutorialItem
{
    private bool isPlaying;

    private DroidBayWindowLogic logic;

    public override void PlayTutorial()
    {
        TutorialMapController.Instance.UnlockMap(true);

        logic = Singleton<WindowManager>.Instance.CurrentWindow.WindowLogic as DroidBayWindowLogic;
        // If the current window is not the droid bay window, isPlaying stays false and the step
        // reports itself finished without doing anything.
        if (logic != null)
        {
            isPlaying = true;

            Singleton<WindowManager>.Instance.OnStateChanged += WindowManagerStateChanged;
        }
    }

    private void WindowManagerStateChanged(bool ready)
    {
        if (ready)
        {
            if (Singleton<WindowManager>.Instance.PopupStack.Count == 0 ||
                (Singleton<WindowManager>.Instance.PopupStack.Count == 1 &&
                    Singleton<WindowManager>.Instance.CurrentPopup.WindowId == WindowId.MissionsPopup))
            {
                if (Singleton<WindowManager>.Instance.CurrentWindow.WindowId == WindowId.DroidBayMain)
                {
                    Singleton<WindowManager>.Instance.OnStateChanged -= WindowManagerStateChanged;

                    ExecuteAction();
                }
            }
        }
    }

    private void WindowShown(Window window)
    {
        if (window.WindowId == WindowId.MoreLivesPopup)
        {
            Singleton<WindowManager>.Instance.OnWindowShown -= WindowShown;
            // Clearing the flag lets IsPlayingTutorial report the step as done.
            isPlaying = false;
        }
    }

    private void ExecuteAction()
    {
        logic.MoreLivesButton();

        Singleton<WindowManager>.Instance.OnWindowShown += WindowShown;
    }

    public override bool IsPlayingTutorial()
    {
        return isPlaying;
    }
}
