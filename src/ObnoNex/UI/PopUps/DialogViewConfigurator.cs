/*
 * Fills a two-button dialog with a title, a body and yes/no labels, using localization keys picked
 * by the window context, and then fires OnEnter. DynamicConfigure overrides the base configurator
 * hook. For the QuitLevel and RetryLevel contexts, the body key comes from the caller's first
 * configuration parameter. The labels exist twice: a TextMeshPro set used when the active
 * localization is romanic, and a legacy Text set used otherwise. The set that is not chosen is
 * deactivated, and all strings are looked up through Singleton<DordaTo>.
 */
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ObnoNex.UI.PopUps
{
    public class DialogViewConfigurator : WindowViewConfigurator
    {
		//---------------------------------------------------------------------
		#region references
		[Space(5)]
		[Header("References")]
        public TMPro.TextMeshProUGUI dialogUpperText;
        public TMPro.TextMeshProUGUI dialogText;
        public TMPro.TextMeshProUGUI yesText;
        public TMPro.TextMeshProUGUI noText;
        
        /// <summary>
        /// These legacy Text labels replace the TextMeshPro labels above when the localization is
        /// not romanic.
        /// </summary>
        public Text dialogUpperTextNonRomanic;
        public Text dialogTextNonRomanic;
        public Text yesTextNonRomanic;
        public Text noTextNonRomanic;

        /// <summary>
        /// This event is invoked at the end of every configure, after all labels have their text.
        /// </summary>
        public UnityEvent OnEnter;
		#endregion
		//---------------------------------------------------------------------

        #region internal
		private const string DIALOG_EXITAPP_TITLE = "dialog_exit_app_title";
		/// <summary>
		/// Each key constant is resolved through the localization Get call when the dialog is
		/// configured.
		/// </summary>
		private const string DIALOG_EXITAPP_TEXT = "dialog_exit_app_text";
		private const string DIALOG_EXITAPP_BUTTON_YES = "yes";
		private const string DIALOG_EXITAPP_BUTTON_NO = "no";

        private const string DIALOG_NO_POSSIBLE_MATCHES_TITLE = "dialog_no_possible_matches_title";
        private const string DIALOG_NO_POSSIBLE_MATCHES_TEXT = "dialog_no_possible_matches";

        private const string DIALOG_QUIT_LEVEL_TITLE = "dialog_quit_game_title";

        private const string DIALOG_RETRY_LEVEL_TITLE = "dialog_retry_level_title";
        private const string DIALOG_RETRY_LEVEL_TEXT = "dialog_retry_level_text";

        private const string DIALOG_BUTTON_END = "dialog_button_end";
        private const string DIALOG_BUTTON_RESTART = "retry";
        private const string DIALOG_BUTTON_PLAY = "button_play";

		private const string DIALOG_QUITAPP_TITLE = "dialog_quit_app_title";
		private const string DIALOG_QUITAPP_TEXT = "dialog_quit_app_text";
		private const string DIALOG_QUITAPP_BUTTON_YES = "yes";
		private const string DIALOG_QUITAPP_BUTTON_NO = "no";
        #endregion

        #region private/protected methods
        protected override void DynamicConfigure(WindowViewConfiguration configuration)
        {
            // The keys start empty. A context the switch does not handle leaves them empty: the
            // title is then blanked, and the other three keys are still passed to Get.
            string titleKey = string.Empty;
            string textKey = string.Empty;
            string yesTextKey = string.Empty;
            string noTextKey = string.Empty;

            switch (configuration.Context)
            {
                case WindowContext.Dialog_ExitApp:
                    {
                        titleKey = DIALOG_EXITAPP_TITLE;
                        textKey = DIALOG_EXITAPP_TEXT;
                        yesTextKey = DIALOG_EXITAPP_BUTTON_YES;
                        noTextKey = DIALOG_EXITAPP_BUTTON_NO;
                        break;
                    }
                case WindowContext.Dialog_QuitLevel:
				    {
					    titleKey = DIALOG_QUIT_LEVEL_TITLE;
					    // The body key comes from the caller. If parameters[0] is not a string,
					    // the `as` cast yields null, and null is what is passed to Get.
					    textKey = configuration.parameters[0] as string;
					    yesTextKey = DIALOG_BUTTON_PLAY;
					    noTextKey = DIALOG_BUTTON_END;
					    break;
				    }
                case WindowContext.Dialog_NoPossibleMatchedFound:
				    {
                        titleKey = DIALOG_NO_POSSIBLE_MATCHES_TITLE;
					    textKey = DIALOG_NO_POSSIBLE_MATCHES_TEXT;
					    yesTextKey = DIALOG_BUTTON_PLAY;
					    noTextKey = DIALOG_BUTTON_END;
					    break;
				    }
                case WindowContext.Dialog_RetryLevel:
                    {
                        titleKey = DIALOG_RETRY_LEVEL_TITLE;
                        textKey = configuration.parameters[0] as string;
                        yesTextKey = DIALOG_BUTTON_PLAY;
                        // The retry dialog labels its second button with the retry key instead of
                        // the end key.
                        noTextKey = DIALOG_BUTTON_RESTART;
                        break;
                    }
                case WindowContext.Dialog_QuitApp:
                    {
                        titleKey = DIALOG_QUITAPP_TITLE;
                        textKey = DIALOG_QUITAPP_TEXT;
                        yesTextKey = DIALOG_QUITAPP_BUTTON_YES;
                        noTextKey = DIALOG_QUITAPP_BUTTON_NO;
                        break;
                    }
            }


            // Only the unused label set is deactivated here. The chosen set is not re-enabled, so
            // it must already be active.
            if(Singleton<DordaTo>.Instance.localization.IsRomanic)
            {
                dialogUpperText.text = titleKey != string.Empty ? Singleton<DordaTo>.Instance.localization.Get(titleKey) : string.Empty;
                dialogText.text = Singleton<DordaTo>.Instance.localization.Get(textKey);
                yesText.text = Singleton<DordaTo>.Instance.localization.Get(yesTextKey);
                noText.text = Singleton<DordaTo>.Instance.localization.Get(noTextKey);

                // Hiding the legacy labels keeps a single visible copy of each text.
                dialogUpperTextNonRomanic.gameObject.SetActive(false);
                dialogTextNonRomanic.gameObject.SetActive(false);
                yesTextNonRomanic.gameObject.SetActive(false);
                noTextNonRomanic.gameObject.SetActive(false);
            }
            else
            {
                dialogUpperTextNonRomanic.text = titleKey != string.Empty ? Singleton<DordaTo>.Instance.localization.Get(titleKey) : string.Empty;
                dialogTextNonRomanic.text = Singleton<DordaTo>.Instance.localization.Get(textKey);
                yesTextNonRomanic.text = Singleton<DordaTo>.Instance.localization.Get(yesTextKey);
                noTextNonRomanic.text = Singleton<DordaTo>.Instance.localization.Get(noTextKey);

                dialogUpperText.gameObject.SetActive(false);
                dialogText.gameObject.SetActive(false);
                yesText.gameObject.SetActive(false);
                noText.gameObject.SetActive(false);
            }

            // The null check allows a configurator that has no event assigned.
            if (OnEnter != null)
            {
                OnEnter.Invoke();
            }
        }
        #endregion
    }
}
