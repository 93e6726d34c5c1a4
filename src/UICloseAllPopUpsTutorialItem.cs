/*
 * Tutorial step that calls Continue on the current popup's tutorial panel logic and then finishes
 * at once.
 */
using ElmeNex.Core.Utils;
using ObnoNex.UI.Windows;

public class UICloseAllPopUpsTutorialItem : AbstractTutorialItem
{
    public override void PlayTutorial()
    {
        (Singleton<WindowManager>.Instance.CurrentPopup.WindowLogic as TutorialPanelWindowLogic).Continue();
    }

    public override bool IsPlayingTutorial()
    {
        return false;
    }
}
