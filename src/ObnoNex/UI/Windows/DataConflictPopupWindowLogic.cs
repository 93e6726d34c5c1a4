/*
 * Lets the player keep the local save or the cloud save from the conflict pop-up. Both buttons
 * raise the static OnSelectedData event with their choice, when a listener is set, and then close
 * DataConflictPopup with ExecuteWhenReady priority.
 */
using System;
using UnityEngine;
using ElmeNex.Core;
using ElmeNex.Core.Utils;
using ObnoNex.UI.PopUps;
using ObnoNex.Utils;

namespace ObnoNex.UI.Windows
{
	public class DataConflictPopupWindowLogic : RenneZoWindowLogic
	{
        #region PUBLIC VARS

        public static Action<SelectConflictType> OnSelectedData;

        #endregion

        #region ButtonsActions

        public void SelectLocal()
        {
            Select(SelectConflictType.LOCAL);
        }

        public void SelectCloud()
        {
            Select(SelectConflictType.CLOUD);
        }

        #endregion

        #region Helpers

        private void Select(SelectConflictType type)
        {
            if (OnSelectedData != null)
            {
                OnSelectedData(type);
            }

            WindowManager.Instance.ClosePopup(WindowId.DataConflictPopup, NavigationActionPriority.ExecuteWhenReady);
        }

        #endregion
    }
}
