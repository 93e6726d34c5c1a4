/*
 * Opens the data conflict popup with fixed sample values, local 30 coins at level 8 against cloud
 * 20 coins at level 2, leaving both dates unset, through the same navigation call the conflict
 * solver uses.
 */
using ElmeNex.Core.Utils;
using ObnoNex.UI.PopUps;
using System.Collections.Generic;
using UnityEngine;

public class TestDataConfigPopup : MonoBehaviour
{
    public void LaunchDataConflictPopup()
    {
        DataConflictPopupInfo info = new DataConflictPopupInfo();
        info.localHardCoins = 30;
        info.localLastLevel = 8;
        info.cloudHardCoins = 20;
        info.cloudLastLevel = 2;

        WindowViewConfiguration configuration = new WindowViewConfiguration(new List<object>() { info });

        Singleton<WindowManager>.Instance.NavigateTo(WindowId.DataConflictPopup,configuration,NavigationActionPriority.ExecuteWhenReady);
    }
}
