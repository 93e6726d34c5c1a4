namespace ObnoNex.UI.Windows
{
    using UnityEngine;

    /// <summary>
    /// Reads three booleans from the parameters by position. The configuration must supply them in
    /// that order, and a missing or non-bool entry throws.
    /// </summary>
    public class LevelInfoPopUpWindowConfigurator : WindowViewConfigurator
    {
        protected override void DynamicConfigure(WindowViewConfiguration configuration)
        {
            GetComponent<LevelInfoPopUpWindowView>().Configure(
                (bool)configuration.parameters[0],
                (bool)configuration.parameters[1],
                (bool)configuration.parameters[2]
                );
        }
    }
}
