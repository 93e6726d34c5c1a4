/*
 * Places a 3D character model under a popup and builds album reward items for it.
 * InstantiateCharacter aligns the character anchor with a 2D UI marker and stores the bundle and
 * prefab names. The next Update then starts the load coroutine exactly once. The prefab comes
 * either from Resources or from an asset bundle. GetRewardsPerLevel and ConfigureReward are called
 * by the detail view configurator to fetch rewards per level and to spawn one reward row sized by
 * its reward count.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.RewardsSystem;
using ObnoNex.UI.Album;
using ObnoNex.UI.Windows;
using ObnoNex.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace ObnoNex.UI.PopUps
{
    public class CharacterDetailPopupWindowLogic : RenneZoWindowLogic
    {
        [Header("References Character Dialogue")]
        public Transform characterReference;
        public Transform baseReference;
        [Space(5)]
        public Transform basePosition2D;
        public Camera camera3D;
        [Space(5)]
        public Sprite[] albumSprite;

        /// <summary>
        /// Together with isLaunched, these fields defer the load to Update. Once launched, a later
        /// InstantiateCharacter call does not load a second character.
        /// </summary>
        private GameObject characterInstance = null;
        private bool isConfigured = false;
        private bool isLaunched = false;
        private string bundle;
        private string prefabName;

        /// <summary>
        /// A reward count is appended to this prefix to pick a Resources prefab, such as
        /// "AlbumDetailItem_x3" for three rewards.
        /// </summary>
        private const string ALBUM_DETAIL_ITEM_PREFIX = "AlbumDetailItem_x";

        public void InstantiateCharacter(string bundle, string prefabName)
        {
            // Must run before the load so the character is parented to an anchor that is already
            // aligned.
            UpdateCharacterReference();
            this.bundle = bundle;
            this.prefabName = prefabName;
            isConfigured = true;
        }

        private void Update()
        {
            if(isConfigured == true && isLaunched == false)
            {
                isLaunched = true;
                StartCoroutine(LoadBundle(bundle, prefabName));
            }
        }

        private void UpdateCharacterReference()
        {
            // Projects the UI marker through the canvas camera into viewport space, then back into
            // the world through camera3D. The z from the first camera is reused as the distance
            // from camera3D.
            Vector3 viewportPos = Singleton<WindowManager>.Instance.Canvas.worldCamera.WorldToViewportPoint(basePosition2D.position);
            float originalY = basePosition2D.position.y;
            Debug.Log(originalY , viewportPos.y);
            Vector3 modifiedWorldPos = camera3D.ViewportToWorldPoint(viewportPos);
            // The offset is the projected y minus the marker's y. The character anchor is set to
            // marker y plus that offset, which is the projected y, while the base anchor takes the
            // marker's own y.
            originalY = modifiedWorldPos.y - originalY;
            characterReference.position = new Vector3(characterReference.position.x, basePosition2D.position.y + originalY, characterReference.position.z);
            baseReference.position = new Vector3(baseReference.position.x, basePosition2D.position.y, baseReference.position.z);
        }

        private IEnumerator LoadBundle(string bundle, string prefabName)
        {
            GameObject characterInstance = null;
            GameObject prefab = null;

            // Bundles flagged as excluded are read from Resources by prefab name alone. All others
            // are loaded asynchronously, and the helper's callback hands the prefab back.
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


            // If no prefab is loaded, nothing is spawned and no error is logged.
            if (prefab != null)
            {
                // The object is parented after spawning, then its local transform is overwritten
                // with the prefab's own local values. This makes it sit relative to
                // characterReference just as the prefab sits relative to its root.
                characterInstance = GameObject.Instantiate(prefab, transform.position, transform.rotation);
                characterInstance.name = characterInstance.name.Replace("(Clone)", string.Empty);
                characterInstance.transform.SetParent(characterReference);
                characterInstance.transform.localPosition = prefab.transform.localPosition;
                characterInstance.transform.localRotation = prefab.transform.localRotation;
                characterInstance.transform.localScale = prefab.transform.localScale;
            }

            
        }


        public List<List<Reward>> GetRewardsPerLevel(string characterName, string chapter)
        {
            return Singleton<DordaTo>.Instance.missionsManager.missionsDataController.GetRewardsForCharacterLevel(characterName, chapter);
        }

        public void ConfigureReward(List<Reward> rewards, bool wasOpened, Transform parent)
        {
            // The row prefab is chosen by how many rewards the level has. If no prefab matches
            // that count, only an error is logged.
            GameObject source = Resources.Load<GameObject>(string.Format("{0}{1}", ALBUM_DETAIL_ITEM_PREFIX, rewards.Count));
            GameObject albumDetailInstance = source != null ? GameObject.Instantiate<GameObject>(source) : null;
            if (albumDetailInstance == null)
            {
                Debug.LogError("No existe AlbumDetailItem con la cantidad de items de" + rewards.Count);
            }
            else
            {
                AlbumDetailItem albumDetailItem = albumDetailInstance.GetComponent<AlbumDetailItem>();
                albumDetailItem.InitComponent(rewards, albumSprite, wasOpened);
                // RectTransform placement is copied from the source after parenting, so the row
                // keeps the prefab's anchored position, size and scale inside its new parent.
                albumDetailInstance.transform.SetParent(parent);
                (albumDetailInstance.transform as RectTransform).anchoredPosition3D = (source.transform as RectTransform).anchoredPosition3D;
                (albumDetailInstance.transform as RectTransform).sizeDelta = (source.transform as RectTransform).sizeDelta;
                (albumDetailInstance.transform as RectTransform).localScale = (source.transform as RectTransform).localScale;
            }
            
        }
    }
}
