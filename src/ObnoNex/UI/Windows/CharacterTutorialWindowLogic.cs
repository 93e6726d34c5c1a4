/*
 * Drives a character dialogue tutorial window. Each NextDialogOrExit call advances an index
 * through the dialog lines stored on the window's character configurator, shows the next line and
 * raises OnChangeDialog, until the lines run out. Exiting runs a coroutine that makes the
 * character disappear, quits the current popup's background and hides button fills, waits waitTime
 * seconds and then performs the base exit.
 */
using System;
using UnityEngine;
using System.Collections;
using ElmeNex.Core.Utils;
using ObnoNex.UI.PopUps;

namespace ObnoNex.UI.Windows
{

    /// <summary>
    /// Fullscreen window logic
    /// </summary>
    public class CharacterTutorialWindowLogic : TutorialPanelWindowLogic
    {

        /// <summary>
        /// Static event that receives the new index after each advance; it is null-checked because
        /// it may have no subscribers.
        /// </summary>
        public static System.Action<int> OnChangeDialog;

        /// <summary>
        /// Starts at zero, the line the configurator shows first, and is not reset in this class.
        /// </summary>
        private int dialogIndex;
        /// <summary>
        /// Seconds between starting the exit animations and closing the window.
        /// </summary>
        public float waitTime = 1.6f;

        //============================================================
        // PUBLIC METHODS: GUI events
        //============================================================
        #region triggered by GUI events
        /// <summary>
        /// Handler action for exiting the window.
        /// </summary>
        public override void ExitButton()
        {
            StartCoroutine(WaitAndExit());
        }


        /// <summary>
        /// Next the dialog or exit.
        /// </summary>
        public void NextDialogOrExit()
        {
            CharacterTutorialViewConfigurator configurator = this.Window.WindowViewConfigurator as CharacterTutorialViewConfigurator;
            if (configurator == null)
            {
                return;
            }

            // The index is raised before the bounds check: with three lines, two calls show
            // indices 1 and 2 and the third call exits.
            dialogIndex++;

            string[] dialogText = configurator.characterDialog;

            if (dialogText == null || dialogText.Length == 0 || dialogIndex >= dialogText.Length)
            {
                // QUIT
                ExitButton();
            }
            else
            {
                // Next dialog
                configurator.SetDialog(dialogText[dialogIndex]);
                if (OnChangeDialog != null)
                {
                    OnChangeDialog(dialogIndex);
                }
            }
        }
        #endregion

        protected System.Collections.IEnumerator WaitAndExit()
        {

            CharacterTutorialViewConfigurator windowConfigurator = this.Window.WindowViewConfigurator as CharacterTutorialViewConfigurator;

            // Without a character configurator or instance, the coroutine ends before
            // base.ExitButton, so it does not close the window.
            if (windowConfigurator == null)
            {
                yield break;
            }

            GameObject characterInstance = windowConfigurator.CharacterInstance;

            if (characterInstance == null)
            {
                yield break;
            }


            CharacterDialogueController characterDialogueController = characterInstance.GetComponentInChildren<CharacterDialogueController>();
            characterDialogueController.Disappear();

            // The background is quit on the configurator of the window manager's current popup,
            // which need not be this window's configurator.
            CharacterTutorialViewConfigurator popUpController = Singleton<WindowManager>.Instance.CurrentPopup.WindowViewConfigurator as CharacterTutorialViewConfigurator;
            popUpController.QuitBackground();

            windowConfigurator.HideFillForButtons();

            yield return new WaitForSeconds(waitTime);

            base.ExitButton();

        }
    }
}
