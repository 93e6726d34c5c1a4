/*
 * Switches the options window between two layouts. For the UI_Android context only androidPanel is
 * active; for any other context only defaultPanel is. Both fields must be assigned, and the base
 * DynamicConfigure is not called.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ObnoNex.UI.Windows
{
    public class OptionsWindowConfigurator : WindowViewConfigurator
    {
        public GameObject defaultPanel;
        public GameObject androidPanel;

        protected override void DynamicConfigure(WindowViewConfiguration configuration)
        {
            if(configuration.Context == WindowContext.UI_Android)
            {
                defaultPanel.SetActive(false);
                androidPanel.SetActive(true);
            }
            else
            {
                defaultPanel.SetActive(true);
                androidPanel.SetActive(false);
            }
        }
    }
}
