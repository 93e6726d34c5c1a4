/*
 * Fills the soft-lose consumable popup's text widgets when the window is configured. Each of the
 * four serialized widgets gets a localized or formatted value only if it is assigned, so prefabs
 * that lack some of these widgets still configure without errors.
 */
using ObnoNex.AppManager;
using ElmeNex.Core;
using ElmeNex.Core.Utils;
using UnityEngine;
using ObnoNex.UI.PopUps;
using UnityEngine.UI;
using TMPro;

namespace ObnoNex.UI.PopUps
{
    public class SoftLoseConsumableWindowConfigurator : WindowViewConfigurator
    {
        #region PUBLIC_VARIABLES
        /// <summary>
        /// Localization key rather than display text; DynamicConfigure passes it through
        /// localization.Get, and headerText is treated the same way.
        /// </summary>
        public string                        descriptionText;
        public string                        headerText;
        #endregion

        #region PROTECTED_VARIABLES

        [SerializeField]
        protected Text                       coinCounter;

        [SerializeField]
        protected UnityEngine.UI.Text       description;
        [SerializeField]
        protected UnityEngine.UI.Text[]     extraText;

        [SerializeField]
        protected TextMeshProUGUI           header;

        [SerializeField]
        protected TextMeshProUGUI           movesCounterText;

        #endregion

        protected override void DynamicConfigure(WindowViewConfiguration configuration)
        {
            if (coinCounter != null)
            {
                coinCounter.text = Singleton<DordaTo>.Instance.localization.GetNumberFormatted(Singleton<DordaTo>.Instance.currencyController.HardCoins);
            }

            if (description != null)
            {
                description.text = Singleton<DordaTo>.Instance.localization.Get(descriptionText);
            }

            if (header != null)
            {
                header.text = Singleton<DordaTo>.Instance.localization.Get(headerText);
            }

            if (movesCounterText != null)
            {
                // Shows the held "ExtraMoves" consumable count with an "x" prefix; for example, 3
                // held gives "x3".
                movesCounterText.text = "x" + Singleton<DordaTo>.Instance.itemController.GetConsumibleQuantiy("ExtraMoves");
            }
        }
    }

}
