/*
 * Configures a character dialogue tutorial view. The configuration class adds a character bundle,
 * prefab name and dialog lines to the shared tutorial settings, and the configurator reads the
 * first parameter of a window configuration as that type. When a bundle or prefab name is given,
 * it loads the prefab from an asset bundle, or from Resources when the bundle is excluded, and
 * instantiates it under a placeholder. It stores the dialog lines, shows the first one localized,
 * and fires Open, Close and Exit triggers on the hologram and background animators. The window
 * logic reads the stored dialog and character instance to step through and close the dialogue.
 */
using UnityEngine;
using ElmeNex.Core.Utils;

namespace ObnoNex.UI.PopUps
{
    /// <summary>
    /// Class to store the character configuration
    /// </summary>
    public class CharacterTutorialViewConfiguration : UITutorialViewConfiguration
    {

        public string characterBundle;
        public string characterPrefabName;
        /// <summary>
        /// Dialog lines are localization keys, each looked up when shown; the configurator stores
        /// this array reference, not a copy of its elements.
        /// </summary>
        public string[] characterDialog;

        public CharacterTutorialViewConfiguration()
        {
        }

        /// <summary>
        /// Only the base tutorial fields are copied from other; characterBundle,
        /// characterPrefabName and characterDialog stay null.
        /// </summary>
        public CharacterTutorialViewConfiguration(UITutorialViewConfiguration other) : base(other)
        {
        }
    }

    /// <summary>
    /// Popup controller for Character Dialogue Popup.
    /// </summary>
    public class CharacterTutorialViewConfigurator : UITutorialViewConfigurator
    {

        ///<summary>
        /// Background Animator
        /// </summary>
        public Animator backgroundAnimator;

        ///<summary>
        ///transform holding the character prefab on instantiation.
        ///</summary>
        public Transform characterPlaceholder;

        /// <summary>
        /// All of these animators receive the same trigger together; null entries are skipped.
        /// </summary>
        public Animator[] hologramProgress;

        /// <summary>
        /// The character dialog.
        /// </summary>
        [HideInInspector]
        public string[] characterDialog;



        /// <summary>
        /// Gets the character instance.
        /// </summary>
        /// <value>The character instance.</value>
        public GameObject CharacterInstance { get { return characterInstance; } }

        /// <summary>
        /// Set by InstantiateCharacter; it stays null when no character is configured or when
        /// loading or instantiation fails.
        /// </summary>
        GameObject characterInstance;

        #region extends WindowViewConfigurator

        /// <summary>
        /// Apply window's configuration.
        /// </summary>
        ///<param name = "configuration">Window configuration</param >
        protected override void DynamicConfigure(WindowViewConfiguration configuration)
        {

            // The base configuration runs first, so it applies even when no character parameters
            // follow.
            base.DynamicConfigure(configuration);

            // Missing or empty parameters leave only the base configuration, and only
            // parameters[0] is ever read.
            if (configuration == null || configuration.parameters == null || configuration.parameters.Count == 0)
            {
                return;
            }

            // A first parameter of any other type becomes null through the as cast, and
            // configuration stops there.
            CharacterTutorialViewConfiguration characterViewConfiguration = configuration.parameters[0] as CharacterTutorialViewConfiguration;
            if (characterViewConfiguration == null)
            {
                return;
            }

            string characeterBundle = characterViewConfiguration.characterBundle;
            // A null prefab name becomes empty so LoadBundle can call ToLower on it; a bundle
            // alone is enough to attempt loading.
            string characterPrefabName = characterViewConfiguration.characterPrefabName ?? string.Empty;
            if (!string.IsNullOrEmpty(characeterBundle) || !string.IsNullOrEmpty(characterPrefabName))
            {
                InstantiateCharacter(characeterBundle, characterPrefabName);
            }

            if (characterViewConfiguration.characterDialog != null && characterViewConfiguration.characterDialog.Length > 0)
            {
                characterDialog = characterViewConfiguration.characterDialog;
                SetDialog(characterViewConfiguration.characterDialog[0]);
            }
        }
        #endregion

        public void SetDialog(string text)
        {
            // text is a localization key; the localized string is shown and the text component
            // enabled.
            tutorialText.text = Singleton<ObnoNex.AppManager.DordaTo>.Instance.localization.Get(text);
            tutorialText.enabled = true;

            // The text panel is optional, so only the text component is required.
            if (tutorialTextPanel != null)
            {
                tutorialTextPanel.SetActive(true);
            }
        }



        /// <summary>
        /// Sets the hologram progress open.
        /// </summary>
        public void SetHologramProgressOpen ()
        {
            if (hologramProgress == null)
            {
                return;
            }
            Animator hp;
            for (int i = 0; i < hologramProgress.Length; i++)
            {
                hp = hologramProgress [i];
                if (hp == null) {
                    continue;
                }

                hp.SetTrigger ("Open");
            }
        }

        /// <summary>
        /// Sets the hologram progress close.
        /// </summary>
        public void SetHologramProgressClose ()
        {
            if (hologramProgress == null) {
                return;
            }

            Animator hp;

            for (int i = 0; i < hologramProgress.Length; i++)
            {
                hp = hologramProgress [i];
                if (hp == null) {
                    continue;
                }

                hp.SetTrigger ("Close");
            }
        }

        /// <summary>
        /// Instantiates the character.
        /// </summary>
        /// <param name="bundle">Bundle.</param>
        /// <param name="prefabName">Prefab name.</param>
        private void InstantiateCharacter(string bundle, string prefabName)
        {
            GameObject _prefab = null;

            // SetParent keeps the world position by default, so the local position, rotation and
            // scale are then overwritten with the prefab's own values, placing the character
            // relative to characterPlaceholder.
            if (LoadBundle(bundle, prefabName, out characterInstance, out _prefab))
            {
                characterInstance.name = characterInstance.name.Replace("(Clone)", string.Empty);
                characterInstance.transform.SetParent(characterPlaceholder);
                characterInstance.transform.localPosition = _prefab.transform.localPosition;
                characterInstance.transform.localRotation = _prefab.transform.localRotation;
                characterInstance.transform.localScale = _prefab.transform.localScale;
            }
        }

        /// <summary>
        /// Returns true only when the prefab loaded and an instance was created; both out values
        /// are assigned on every path, possibly to null.
        /// </summary>
        bool LoadBundle(string bundle, string prefabName, out GameObject _instance, out GameObject _prefab)
        {
            GameObject _characterInstance = null;
            GameObject _characterPrefab = null;

            // Bundles that are not excluded load from the asset bundle with a lower-cased prefab
            // name; excluded ones load from Resources with the name as given.
            if (!Singleton<ObnoNex.AppManager.DordaTo>.Instance.configuration.assetBundles.IsCharacterExcluded(bundle))
            {
                _characterPrefab = Singleton<GalsaTec>.Instance.LoadAsset<GameObject>(bundle, prefabName.ToLower());
            }
            else
            {
                _characterPrefab = Resources.Load(prefabName) as GameObject;
            }

            if (_characterPrefab != null)
            {
                // The instance is created at this view's world position and rotation;
                // InstantiateCharacter resets its local transform afterwards.
                _characterInstance = Instantiate(_characterPrefab, transform.position, transform.rotation) as GameObject;
            }

            _instance = _characterInstance;
            _prefab = _characterPrefab;

            if (_characterPrefab == null)
            {
                Debug.LogError("[CharacterDialoguePopupWindowLogic] ERROR: Character prefab could not be loaded");
                return false;
            }

            if (_characterInstance == null)
            {
                Debug.LogError("[CharacterDialoguePopupWindowLogic] ERROR: Character could not be instanced");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Fired by the window logic when the dialogue closes.
        /// </summary>
        public void QuitBackground()
        {
            backgroundAnimator.SetTrigger("Exit");
        }

    }

}
