/*
 * Runs the character progress popup. It loads the character model, exposes its Animator and plays
 * the popup's audio when it is about to show. It also reports opening and closing through two
 * static events shared by every instance. Callers use CollectLogic or ContinueLogic to close the
 * popup; each records a choice first, and WindowHidden passes that choice to OnClose. The model is
 * loaded as in the other popups: InstantiateCharacter stores the names, and the next Update starts
 * the load exactly once.
 */
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using ObnoNex.UI.Windows;
using UnityEngine;
using ObnoNex.AppManager;
using ObnoNex.Utils;
using System.Collections;
using ObnoNex.Missions.Data;

namespace ObnoNex.UI.PopUps
{
    public class CharacterProgressPopupWindowLogic : RenneZoWindowLogic
    {
        /// <summary>
        /// Static, so subscribers hear every instance of this popup. They are invoked only when
        /// non-null.
        /// </summary>
        public static System.Action OnOpen;
        public static System.Action<bool> OnClose;

        [Header("Character Dialogue")]
        public Transform characterReference;

        private Animator characterAnimator;
        private bool isConfigured = false;
        private bool isLaunched = false;
        private string bundle = string.Empty;
        private string prefabName = string.Empty;

        // Vars del popup del player del panel de progreso
        private bool isCollect = false;

        public string musicKey = "UI_Rewards_backgroundMusic";
        public string lightFadeInKey = "UI_Rewards_floorLight";
        public string coinZoomAudioKey = "UI_Rewards_coinZoomOut";
        public string coinAudioKey = "UI_Rewards_coinExpValue";

        /// <summary>
        /// Null until the load coroutine finishes and the model has an Animator in its children.
        /// </summary>
        public Animator CharacterAnimator
        {
            get { return characterAnimator; }
        }

        #region WindowManager Hooks

        protected override void WindowShown(Window window)
        {
            base.WindowShown(window);

            if (OnOpen != null)
            {
                OnOpen();
            }
        }

        protected override void WindowHidden(Window window)
        {
            base.WindowHidden(window);

            if (OnClose != null)
            {
                OnClose(isCollect);
            }
        }

        #endregion // WindowManager Hooks

        private void Update()
        {
            if (isConfigured == true && !isLaunched)
            {
                // StartCoroutine runs the coroutine up to its first yield before returning.
                // Setting isLaunched right after is enough to stop a second start on the next
                // frame.
                StartCoroutine(LoadBundle(bundle, prefabName));
                isLaunched = true;
            }
        }

        public void InstantiateCharacter(string bundle, string prefabName)
        {
            this.bundle = bundle;
            this.prefabName = prefabName;
            isConfigured = true;
        }

        public void CollectLogic()
        {
            // The flag is set before navigating back, so WindowHidden reports the choice to
            // OnClose.
            isCollect = true;
            Singleton<WindowManager>.Instance.Back(false, NavigationActionPriority.ExecuteIfReady);
            
        }

        public void ContinueLogic()
        {
            isCollect = false;
            Singleton<WindowManager>.Instance.Back(false, NavigationActionPriority.ExecuteIfReady);
        }

        #region Auxiliar methods

        private IEnumerator LoadBundle(string bundle, string prefabName)
        {
            GameObject instance = null;
            GameObject prefab = null;

            // For bundles, the asset is requested by the lower-cased prefab name, while Resources
            // uses the name as given. In both paths the instance is created right after the prefab
            // is obtained.
            if (!Singleton<DordaTo>.Instance.configuration.assetBundles.IsCharacterExcluded(bundle))
            {
                yield return
                    StartCoroutine(
                        Singleton<RenneZoUtils>.Instance.WaitGetAssetFromBundleAsync<GameObject>(bundle, prefabName.ToLower(),
                            (GameObject obj) =>
                            {
                                prefab = obj;
                                if (prefab != null)
                                {
                                    instance = GameObject.Instantiate(prefab, transform.position, transform.rotation);
                                }
                            }));
            }
            else
            {
                prefab = Resources.Load(prefabName) as GameObject;
                if (prefab != null)
                {
                    instance = GameObject.Instantiate(prefab, transform.position, transform.rotation);
                }
            }
            

            // A failure is logged and leaves characterAnimator null.
            if (prefab == null)
            {
                Debug.LogError("[CharacterDetailPopupWindowLogic] ERROR: Character prefab could not be loaded");
                yield break;
            }

            if (instance == null)
            {
                Debug.LogError("[CharacterDetailPopupWindowLogic] ERROR: Character could not be instanced");
                yield break;
            }

            instance.name = instance.name.Replace("(Clone)", string.Empty);
            // The instance is reparented, then its local position, rotation and scale are reset to
            // the prefab's own values under characterReference.
            instance.transform.SetParent(characterReference);
            instance.transform.localPosition = prefab.transform.localPosition;
            instance.transform.localRotation = prefab.transform.localRotation;
            instance.transform.localScale = prefab.transform.localScale;
           
            characterAnimator = instance.GetComponentInChildren<Animator>();
        }

        protected override void WindowPreShow(Window window, bool forward)
        {
            base.WindowPreShow(window, forward);
            // Before showing, the mixer switches to the UI snapshot, the music switches to
            // musicKey, and the floor light and coin zoom sounds play. The coin value sound is
            // left to PlayCoinAudio.
            Singleton<MasterSoundManager>.Instance.audioMixerManager.ChangeToUISnaposhot();
            AudioEventsBroadcaster.SendMusicEvent(musicKey, MasterSoundManager.EventOption.SWITCH);
            AudioEventsBroadcaster.SendAudioEvent(lightFadeInKey, MasterSoundManager.EventOption.PLAY, null);
            AudioEventsBroadcaster.SendAudioEvent(coinZoomAudioKey, 0.5f, MasterSoundManager.EventOption.PLAY);
        }

        public void PlayCoinAudio()
        {
            AudioEventsBroadcaster.SendAudioEvent(coinAudioKey, 0.3f, MasterSoundManager.EventOption.PLAY);
        }

        #endregion // Auxiliar methods
    }
}
