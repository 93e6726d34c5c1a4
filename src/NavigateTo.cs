using ElmeNex.Core.Utils;
using ObnoNex.Maps;
using UnityEngine;

public class NavigateTo : MonoBehaviour
{
    public WindowId windowId;

    /// <summary>
    /// Disables map input after the navigation request, passing this component as the caller.
    /// </summary>
    public void navigateTo()
    {
        WindowManager.Instance.NavigateTo(windowId, null, NavigationActionPriority.ExecuteIfReady);
        MapFSM.Instance.DisableInput(this);
    }
}
