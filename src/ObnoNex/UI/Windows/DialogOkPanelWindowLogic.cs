/*
 * Closes a simple OK dialog. YesButtonAction asks the WindowManager singleton to go back with
 * ExecuteIfReady priority, and WindowHidden only forwards to the base window logic. The dialog has
 * no choice or context handling of its own, so every press of the button leads to the same back
 * navigation whatever the dialog showed.
 */
using System;
using UnityEngine;

using ElmeNex.Core;
using ElmeNex.Core.Utils;

using ObnoNex.Utils;

namespace ObnoNex.UI.Windows
{
	public class DialogOkPanelWindowLogic : RenneZoWindowLogic
	{
        // -------------------------------------------------------------------------------------------------------------
        private System.Action pendingExitAction = null;

        // =============================================================================================================
        // public api
        public DialogOkPanelWindowLogic ()
		{
		}

        // -------------------------------------------------------------------------------------------------------------
        public void YesButtonAction ()
        {
            Singleton<WindowManager>.Instance.Back (true,NavigationActionPriority.ExecuteIfReady);
            
        }

        // =============================================================================================================
        // overrides
        protected override void WindowHidden (global::Window window)
		{
			base.WindowHidden (window);
		}
		// -------------------------------------------------------------------------------------------------------------

	}
}
