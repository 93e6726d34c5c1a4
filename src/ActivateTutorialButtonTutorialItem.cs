/*
 * Activates the tutorial button on the popup currently shown, but only when that popup is a
 * UITutorialViewConfigurator. Either way, the step finishes at once.
 */
using ElmeNex.Core.Utils;
using ObnoNex.UI.PopUps;
using UnityEngine;

public class ActivateTutorialButtonTutorialItem : AbstractTutorialItem
{
    public override void PlayTutorial()
    {
        UITutorialViewConfigurator tutorialPopUp = Singleton<WindowManager>.Instance.CurrentPopup.WindowViewConfigurator as UITutorialViewConfigurator;
        // For any other popup type the as-cast yields null, so the item does nothing.
        if (tutorialPopUp == null)
        {
            return;
        }

        tutorialPopUp.ActivateTutorialButton();
    }

    public override bool IsPlayingTutorial()
    {
        return false;
    }
}
