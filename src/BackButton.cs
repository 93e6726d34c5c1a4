/*
 * Button hook that asks the window manager to go back, honoring force.
 */
using ElmeNex.Core.Utils;
using UnityEngine;

public class BackButton : MonoBehaviour
{
    public bool force;

    public void Back()
    {
        WindowManager.Instance.Back(force, NavigationActionPriority.ExecuteIfReady);
    }
}
