/*
 * Fills a dialog with a localized title and message. The power-up-bought context uses fixed keys;
 * any other context takes the title key from the first parameter and the message key from the
 * second, and leaves a text empty when its parameter is missing. The title goes to the TextMeshPro
 * text or the legacy Text depending on the language's script, and the other title object is
 * hidden.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;
using UnityEngine.UI;

using ElmeNex.Core;
using ElmeNex.Core.Utils;
using ObnoNex.UI.PopUps;
using ObnoNex.UI.Windows;

namespace ObnoNex.UI.PopUps
{
	public class DialogOkViewConfigurator : WindowViewConfigurator
	{
		#region CONSTS

        /// <summary>
        /// Inspector-editable localization keys used only in the power-up-bought context.
        /// </summary>
        public string key_title_DialogOk_PowerUpBought = "dialogok_powerupbought_title";
        public string key_msg_DialogOk_PowerUpBought = "dialogok_powerupbought_message";

        private const int TITLE_TEXT_PARAM_INDEX = 0;
		private const int DESCRIPTION_TEXT_PARAM_INDEX = 1;

		#endregion

		#region VISIBLE IN INSPECTOR

		[Space (5)]
		[Header ("References")]
		public TextMeshPro dialogUpperText;
		public Text dialogUpperTextNonRomanic;
		public Text dialogText;

		#endregion

		#region WindowViewConfigurator overrides

		protected override void DynamicConfigure (WindowViewConfiguration configuration)
		{
			string title = string.Empty;
			string description = string.Empty;

            switch (configuration.Context)
            {
                case WindowContext.DialogOk_PowerUpBought: 
                    {
                        title = AppManager.DordaTo.Instance.localization.Get(key_title_DialogOk_PowerUpBought);
		                description = AppManager.DordaTo.Instance.localization.Get(key_msg_DialogOk_PowerUpBought);
                        break;
                    }
                default:
                    {
		                // In this branch the parameters list must not be null; each parameter is
		                // cast with as string, so one of another type reaches Get as null.
		                if (configuration.parameters.Count > 0)
		                {
		                    title = AppManager.DordaTo.Instance.localization.Get(configuration.parameters[TITLE_TEXT_PARAM_INDEX] as string);
		                }

		                if (configuration.parameters.Count > 1)
		                {
		                    description = AppManager.DordaTo.Instance.localization.Get(configuration.parameters[DESCRIPTION_TEXT_PARAM_INDEX] as string);
		                }
                        break;
                    }
            }

		    if (AppManager.DordaTo.Instance.localization.IsRomanic)
		    {
		        dialogUpperText.text = title;
		        dialogUpperTextNonRomanic.gameObject.SetActive(false);
		    }
		    else
		    {
		        dialogUpperTextNonRomanic.text = title;
		        dialogUpperText.gameObject.SetActive(false);
		    }

		        // The message always goes to the single legacy Text field, whatever the script.
		        dialogText.text = description;

		}
        #endregion

    }
}
