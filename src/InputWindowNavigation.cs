/*
 * GUIInput that either goes back or navigates to a configured window. backButton takes precedence,
 * and WindowId.None with backButton false does nothing.
 */
using DebugTools;
using ElmeNex.Core.Utils;
using ObnoNex;

public class InputWindowNavigation : GUIInput {

	public WindowId windowId;
	public bool backButton;
	
	public override void Action()
    {
		if (this.backButton)
		{
            Debugger.LogVerbose("Input go back.");
            WindowManager.Instance.Back();
        }
		else if (this.windowId != WindowId.None)
		{
            Debugger.LogVerbose("Navigate to: " + this.windowId);
            WindowManager.Instance.NavigateTo(this.windowId);
		}
	}

}
