/*
 * Window configurator whose DynamicConfigure override does nothing with the configuration passed
 * in.
 */
namespace ObnoNex.UI.Windows
{
	public class MessagesWindowConfigurator : WindowViewConfigurator
	{
		#region Protected Methods

		protected override void DynamicConfigure(WindowViewConfiguration configuration)
		{
		}

		#endregion Protected Methods
	}
}
