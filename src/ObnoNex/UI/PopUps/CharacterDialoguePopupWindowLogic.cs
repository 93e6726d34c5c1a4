/*
 * Logic for the character dialogue popup: it loads and shows a character model and delays closing
 * so exit animations can play. InstantiateCharacter only stores the bundle and prefab. The next
 * Update starts the load coroutine exactly once, reading the prefab from Resources or from an
 * asset bundle. ExitButton is overridden to play the character's disappear animation, trigger the
 * background exit on the popup's CharacterDialogueWindowConfigurator, and wait waitTime seconds
 * before the normal exit.
 */
using System.Collections;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.UI.Windows;
using ObnoNex.Utils;
using UnityEngine;

namespace ObnoNex.UI.PopUps
{
    public class CharacterDialoguePopupWindowLogic : RenneZoWindowLogic
    {
        [Header("Character Dialogue")]
        public Transform characterReference;

        private GameObject characterInstance = null;
        private bool isLaunched = false;
        private bool isConfigured = false;
        private string bundle = null;
        private string prefabName = null;
        /// <summary>
        /// Delay in seconds between starting the exit animations and actually closing.
        /// WaitForSeconds uses scaled time, so this delay depends on the time scale.
        /// </summary>
        public float waitTime = 1.6f;

        public void InstantiateCharacter(string bundle, string prefabName)
        {
            isConfigured = true;
            this.bundle = bundle;
            this.prefabName = prefabName;

        }

        private void Update()
        {
            if (isConfigured == true && isLaunched == false)
            {
                isLaunched = true;
                StartCoroutine(LoadBundle(bundle, prefabName));
            }
        }

        private IEnumerator LoadBundle(string bundle, string prefabName)
        {
            GameObject prefab = null;

            // Excluded bundles are read from Resources by prefab name, and all others are loaded
            // asynchronously from the bundle.
            if (Singleton<DordaTo>.Instance.configuration.assetBundles.IsCharacterExcluded(bundle))
            {
                prefab = Resources.Load(prefabName) as GameObject;
            }
            else
            {
                yield return StartCoroutine(Singleton<RenneZoUtils>.Instance.WaitGetAssetFromBundleAsync<GameObject>(
                           bundle,
                           prefabName,
                           go =>
                           {
                               prefab = go;
                           }));
            }


            // On load failure characterInstance stays null, so WaitAndExit skips the character's
            // disappear animation on exit.
            if (prefab == null)
            {
                Debug.LogError("[CharacterDialoguePopupWindowLogic] ERROR: Character prefab could not be loaded");
                yield break;
            }

            // The instance is spawned under this transform, then moved under characterReference.
            // Its local transform is then reset to the prefab's own local values.
            characterInstance = GameObject.Instantiate(prefab, transform);
            characterInstance.name = characterInstance.name.Replace("(Clone)", string.Empty);
            characterInstance.transform.SetParent(characterReference);
            characterInstance.transform.localPosition = prefab.transform.localPosition;
            characterInstance.transform.localRotation = prefab.transform.localRotation;
            characterInstance.transform.localScale = prefab.transform.localScale;
            
        }

       

        public override void ExitButton()
        {
            // Runs as a coroutine so that base.ExitButton happens only after the delay.
            StartCoroutine(WaitAndExit());
        }

        protected IEnumerator WaitAndExit()
        {
            if (characterInstance != null)
            {
                // Needs a CharacterDialogueController somewhere in the character's children.
                characterInstance.GetComponentInChildren<CharacterDialogueController>().Disappear();
            }
            (Singleton<WindowManager>.Instance.CurrentPopup.WindowViewConfigurator as CharacterDialogueWindowConfigurator).QuitBackground();
            yield return new WaitForSeconds(waitTime);
            base.ExitButton();
        }
    }
}
