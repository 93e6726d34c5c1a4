/*
 * Passes the first three configuration parameters, in order, to Configure on the
 * LevelInfoPopUpWindowView attached to this same object; needs at least three parameters.
 */
namespace ObnoNex.UI.Windows
{
    using UnityEngine;

    public class LevelInfoPopUpWindowConfigurator : WindowViewConfigurator
    {
        protected override void DynamicConfigure(WindowViewConfiguration configuration)
        {
            GetComponent<LevelInfoPopUpWindowView>().Configure(
                configuration.parameters[0],
                configuration.parameters[1],
                configuration.parameters[2]
                );
        }
    }
}
