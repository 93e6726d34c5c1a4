/*
 * Handles the bundle promotion popup and closes it through the window manager.
 */
using ElmeNex.Core.Utils;
using ObnoNex.UI.Windows;
using UnityEngine;

public class BundlePromotionPopupWindowLogic : RenneZoWindowLogic
{
    #region Implementation

    public void ClosePopup()
    {
        // Closes the popup by this window's own id, queued to run when navigation is ready.
        Singleton<WindowManager>.Instance.ClosePopup(Window.WindowId, NavigationActionPriority.ExecuteWhenReady);
    }
    
    public void OkButton()
    {

    }

    #endregion
}
