/*
 * Maps a positional parameter list from a window configuration onto the tutorial popup's widgets.
 * Slot 0 is the main text, slot 1 the secondary text, slot 2 whether the continue button stays,
 * slot 3 the dark background and slot 4 the helper hand. Each slot is read only when the list is
 * long enough to contain it, so a shorter list leaves the widgets of later slots as they were.
 * Text slots use an as-string cast that yields null for other types, while flag slots use a direct
 * bool cast.
 */
namespace ObnoNex.UI.PopUps
{
    using ElmeNex.Core.Utils;
    using ObnoNex.AppManager;
    using ObnoNex.UI.Windows;
    using UnityEngine;
    using UnityEngine.UI;

    public class TutorialViewConfigurator : WindowViewConfigurator
    {
        /// <summary>
        /// The index constants must stay aligned with the literal Count checks in DynamicConfigure,
        /// e.g. slot 2 is read only when Count &gt; 2.
        /// </summary>
        private const int TUTORIAL_TEXT_PARAM_INDEX = 0;

        private const int SECONDARY_TUTORIAL_TEXT_PARAM_INDEX = 1;

        private const int HAS_CONTINUE_BUTTON_PARAM_INDEX = 2;

        private const int DARK_BACK_PARAM_INDEX = 3;

        private const int HELPER_HAND_PARAM_INDEX = 4;

        [Space(5f)]
        [Header("References")]
        public Text tutorialText;

        public GameObject secondaryTutorialTextContainer;

        public Text secondaryTutorialText;

        public RawImage background;

        public GameObject[] darkBackgroundPowerup;

        public RectTransform helperHand;

        public Image c3poPanelImage;

        public GameObject c3poCharacterGameObject;

        public GameObject continueButton;

        protected override void DynamicConfigure(WindowViewConfiguration configuration)
        {
            // A null configuration or parameter list returns before anything is touched, including
            // the dark background reset further down.
            if (configuration == null || configuration.parameters == null)
            {
                return;
            }

            if (configuration.parameters.Count > 0 && this.tutorialText != null)
            {
                // A non-string value at slot 0 becomes null and takes the hide branch, so an empty
                // or non-string value hides the text, the panel image and the character object
                // together.
                string textToSetInTutorial = configuration.parameters[TUTORIAL_TEXT_PARAM_INDEX] as string;
                if (!string.IsNullOrEmpty(textToSetInTutorial))
                {
                    this.tutorialText.text = textToSetInTutorial;
                    this.c3poPanelImage.enabled = true;
                    this.c3poCharacterGameObject.SetActive(true);
                    this.tutorialText.enabled = true;
                }
                else
                {
                    this.c3poPanelImage.enabled = false;
                    this.c3poCharacterGameObject.SetActive(false);
                    this.tutorialText.enabled = false;
                }
            }

            if (configuration.parameters.Count > 1 && this.secondaryTutorialText != null && this.secondaryTutorialTextContainer != null)
            {
                // An empty secondary string hides the whole container instead of showing an empty
                // label.
                string textToSetInSecondaryTutorial = configuration.parameters[SECONDARY_TUTORIAL_TEXT_PARAM_INDEX] as string;
                if (!string.IsNullOrEmpty(textToSetInSecondaryTutorial))
                {
                    this.secondaryTutorialTextContainer.SetActive(true);
                    this.secondaryTutorialText.text = textToSetInSecondaryTutorial;
                }
                else
                {
                    this.secondaryTutorialTextContainer.SetActive(false);
                }
            }

            if (configuration.parameters.Count > 2 && this.continueButton != null)
            {
                // This is a direct cast, so slot 2 must hold a boxed bool; true leaves the button
                // in whatever state it already had.
                bool showContinueButton = (bool)configuration.parameters[HAS_CONTINUE_BUTTON_PARAM_INDEX];
                if (!showContinueButton)
                {
                    this.continueButton.SetActive(false);
                }
            }

            // Every dark background object is switched off and the background made a raycast
            // target first, so each configuration starts from the light state and only a true slot
            // 3 changes it.
            for (int i = 0; i < this.darkBackgroundPowerup.Length; i++)
            {
                this.darkBackgroundPowerup[i].SetActive(false);
            }

            this.background.raycastTarget = true;
            if (configuration.parameters.Count > 3 && (bool)configuration.parameters[DARK_BACK_PARAM_INDEX])
            {
                for (int i = 0; i < this.darkBackgroundPowerup.Length; i++)
                {
                    this.darkBackgroundPowerup[i].SetActive(true);
                }

                // With the dark background on, the background stops catching raycasts, so pointer
                // events reach what lies behind it.
                this.background.raycastTarget = false;
            }

            // The hand is only ever switched on here; a false or absent slot 4 leaves it as it
            // was.
            if (configuration.parameters.Count > 4 && (bool)configuration.parameters[HELPER_HAND_PARAM_INDEX])
            {
                this.helperHand.gameObject.SetActive(true);
            }
        }
    }
}
