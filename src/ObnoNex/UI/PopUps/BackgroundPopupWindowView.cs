/*
 * Popup view that shows or hides its background by setting the Show or Hide trigger on
 * backgroundAnimator.
 */
using UnityEngine;

namespace ObnoNex.UI.PopUps
{
    public class BackgroundPopupWindowView : PopupWindowView
    {
        public Animator backgroundAnimator;

        public void ShowBackground()
        {
            backgroundAnimator.SetTrigger("Show");
        }

        public void HideBackground()
        {
            backgroundAnimator.SetTrigger("Hide");
        }
    }
}
