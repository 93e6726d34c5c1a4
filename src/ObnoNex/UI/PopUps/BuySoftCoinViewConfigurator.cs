/*
 * Shows a soft coin purchase prompt: it takes the popup's first parameter as BuySoftCoinPopupInfo,
 * keeps it for the purchase logic, and fills the dialog text from a template.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.UI.Windows;

namespace ObnoNex.UI.PopUps
{
    public class BuySoftCoinViewConfigurator : WindowViewConfigurator
    {
        [Header("References")]
        [Space(5)]
        public TextMeshProUGUI dialogText;


        [Header("Texts")]
        [Space(5)]
        public string templateText;

        /// <summary>
        /// Remains the last accepted info when a later configuration is rejected by the early
        /// returns below.
        /// </summary>
        private BuySoftCoinPopupInfo popupInfo;

        public BuySoftCoinPopupInfo CurrentPopUpInfo
        {
            get { return popupInfo; }
        }

        protected override void DynamicConfigure(WindowViewConfiguration configuration)
        {
            if (configuration == null || configuration.parameters == null || configuration.parameters.Count == 0)
            {
                return;
            }

            BuySoftCoinPopupInfo info = configuration.parameters[0] as BuySoftCoinPopupInfo;

            if (info == null)
            {
                return;
            }

            popupInfo = info;

            int softCoinAmount = info.softCoinAmount;
            int hardCoinCost = info.hardCoinCost;

            // The template takes {0} as the soft coin amount and {1} as the hard coin cost, so
            // "Buy {0} for {1}?" with 500 and 20 gives "Buy 500 for 20?".
            string text = string.Format(templateText, softCoinAmount, hardCoinCost);

            if (dialogText != null)
            {
                dialogText.text = text;
            }
        }
    }
}
