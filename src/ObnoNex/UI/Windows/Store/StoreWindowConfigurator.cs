/*
 * Builds the store window's item lists from the parameters passed when the window is configured.
 * DynamicConfigure reads the item list and header names. GenerateStoreItems destroys the previous
 * instances, spawns single items at once and collects bundle infos.
 * ManageBundleStoreItemGeneration then puts the first bundle in its own area and every bundle in a
 * hidden full list that the more-bundles button reveals. The header prefab comes from Resources or
 * an asset bundle and is cloned under headerTransform, and Update resets the scroll once after
 * configuration.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.Utils;

namespace ObnoNex.UI.Windows.Store
{
    public class StoreWindowConfigurator : WindowViewConfigurator
    {
        // Constants.
        const int STORE_ITEMS_INFO = 0;
        /// <summary>
        /// Indices into configuration.parameters: 0 is the item info list, 1 the header prefab
        /// name, 2 the header's asset bundle name.
        /// </summary>
        const int HEADER_NAME = 1;
        const int HEADER_BUNDLE = 2;

        // Public members and references.
        [Header("References")]
        public GameObject singleShopItemPrefab;
        public RectTransform singleShopItemsContent;
        public GameObject bundleShopItemPrefab;
        public RectTransform firstBundleShopItemsContent;
        public RectTransform bundleShopItemsContent;
        public Button moreBundleButton;
        public RectTransform headerTransform;
        public RectTransform scrollRectTransform;

        // *******************************************************
        // Private Members.
        // *******************************************************
        private List<BundleAppStorePopUpItemInfo> bundlesStoreInfoList = new List<BundleAppStorePopUpItemInfo>();
        /// <summary>
        /// Spawned objects are tracked so CleanStoreItems can destroy them before the lists are
        /// rebuilt.
        /// </summary>
        private List<GameObject> singleItemStoreInstances = new List<GameObject>();
        private List<GameObject> bundleItemStoreInstances = new List<GameObject>();

        private string headerName;
        private string headerBundle;
        /// <summary>
        /// Together these make Update reset the scroll once; nothing in this class clears
        /// isLaunched, so the reset happens once per component.
        /// </summary>
        private bool isConfigured;
        private bool isLaunched;

        // *******************************************************
        // MonoBehaviour Methods.
        // *******************************************************
        void Awake()
        {
            if(moreBundleButton != null)
            {
                // The listener is added here and removed in OnDestroy, keeping the pair balanced
                // over the component's life.
                moreBundleButton.onClick.AddListener(HandleMoreBundleButtonClicked);
            }
        }

        void OnDestroy()
        {
            if (moreBundleButton != null)
            {
                moreBundleButton.onClick.RemoveListener(HandleMoreBundleButtonClicked);
            }

            this.StopAllCoroutines();
        }

        void Update()
        {
            if (isConfigured && !isLaunched)
            {
                // Runs in the frame after configuration, setting the scroll content's local y to 0
                // while keeping x and z.
                scrollRectTransform.localPosition = new Vector3(scrollRectTransform.localPosition.x, 0, scrollRectTransform.localPosition.z);
                isLaunched = true;
            }
        }

        // *******************************************************
        // Protected Methods.
        // *******************************************************
        protected override void DynamicConfigure(WindowViewConfiguration configuration)
        {
            if (configuration == null || configuration.parameters == null)
            {
                return;
            }

            // All three indices are read once the list is non-empty; with an empty list the items
            // are left as they are, but the header still loads using the previously stored names.
            if (configuration.parameters.Count > 0)
            {
                List<AppStorePopUpItemInfo> info = configuration.parameters[STORE_ITEMS_INFO] as List<AppStorePopUpItemInfo>;
                headerName = configuration.parameters[HEADER_NAME] as string;
                headerBundle = configuration.parameters[HEADER_BUNDLE] as string;

                GenerateStoreItems(info);
            }

            LoadHeader();

            // Set last, so Update's scroll reset only follows after items were generated and
            // header loading has started.
            isConfigured = true;
        }


        // *******************************************************
        // Public Mehtods.
        // *******************************************************
        public void GenerateStoreItems(List<AppStorePopUpItemInfo> itemsInfo)
        {
            if (itemsInfo == null)
            {
                return;
            }

            // Old instances are cleared first, so calling this again replaces the lists rather
            // than adding to them.
            CleanStoreItems();

            for (int i = 0; i < itemsInfo.Count; ++i)
            {
                ManageStoreItemInfo(itemsInfo[i]);
            }

            // Bundles are generated only after all infos are sorted, because the layout depends on
            // how many bundles there are.
            ManageBundleStoreItemGeneration();
        }

        private void LoadHeader()
        {
            // Prefabs excluded from asset bundles are loaded synchronously from Resources by name;
            // otherwise the header arrives later through an asynchronous bundle load and its
            // callback.
            if (DordaTo.Instance.configuration.assetBundles.IsPrefabsExcluded(headerBundle))
            {
                GameObject go = Resources.Load(headerName) as GameObject;
                if (go != null)
                {
                    UpdateHeader(go);
                }
                return;
            }
            RenneZoUtils.Instance.GetAssetFromBundleAsync<GameObject>(headerBundle, headerName,
                                                                       (go) =>
                                                                       {
                                                                           if (go != null)
                                                                           {
                                                                               UpdateHeader(go);
                                                                           }
                                                                       });
        }

        private void UpdateHeader(GameObject header)
        {
            // The clone's anchored position, size and scale are then set to the prefab's own
            // values under headerTransform.
            GameObject go = Instantiate(header, headerTransform) as GameObject;
            (go.transform as RectTransform).anchoredPosition3D = (header.transform as RectTransform).anchoredPosition3D;
            (go.transform as RectTransform).sizeDelta = (header.transform as RectTransform).sizeDelta;
            (go.transform as RectTransform).localScale = (header.transform as RectTransform).localScale;

            // Only when a promotion is active does the header's InfoConfigurator receive the
            // current promotion; headers without that component are left as instantiated.
            if (DordaTo.Instance.promotionsController.HasPromotion)
            {
                InfoConfigurator infoConfigurator = go.GetComponent<InfoConfigurator>();
                if (infoConfigurator != null)
                {
                    infoConfigurator.InitComponent(DordaTo.Instance.promotionsController.CurrentPromotion);
                }
            }
        }

        // *******************************************************
        // Private Methods.
        // *******************************************************
        private void ManageStoreItemInfo(AppStorePopUpItemInfo itemInfo)
        {
            // The guard comes before the type check, so bundle infos are also dropped when the
            // single-item prefab or its content is missing; infos of other types are ignored.
            if (itemInfo == null || singleShopItemPrefab == null || singleShopItemsContent == null)
            {
                return;
            }

            if (itemInfo is SingleAppStorePopUpItemInfo)
            {
                GenerateSingleStoreItem(itemInfo as SingleAppStorePopUpItemInfo);
            }
            else if (itemInfo is BundleAppStorePopUpItemInfo)
            {
                bundlesStoreInfoList.Add(itemInfo as BundleAppStorePopUpItemInfo);
            }
        }

        private void GenerateSingleStoreItem(SingleAppStorePopUpItemInfo itemInfo)
        {
            GameObject go = GameObject.Instantiate(singleShopItemPrefab) as GameObject;
            go.transform.SetParent(singleShopItemsContent);
            // SetParent keeps the world transform by default, so the local scale is reset to 1 to
            // cancel the parent's scale.
            go.transform.localScale = new Vector3(1, 1, 1);

            SingleStoreItemPopUpButton button = go.GetComponent<SingleStoreItemPopUpButton>();
            if (button == null)
            {
                return;
            }

            button.Configure(itemInfo);
            // Added after Configure so CleanStoreItems can destroy it on the next rebuild.
            singleItemStoreInstances.Add(go);
        }
        
        private void ManageBundleStoreItemGeneration()
        {
            // The list is filled by ManageStoreItemInfo during the current GenerateStoreItems
            // call, after CleanStoreItems emptied it.
            if (bundlesStoreInfoList == null || bundlesStoreInfoList.Count == 0)
            {
                if(moreBundleButton != null)
                {
                    moreBundleButton.gameObject.SetActive(false);
                }
                return;
            }

            if (firstBundleShopItemsContent != null)
            {
                firstBundleShopItemsContent.gameObject.SetActive(true);
            }
            // The first bundle gets a featured copy here, and the loop below creates it again in
            // the full list, so 3 bundles give 4 instances.
            GenerateBundleStoreItem(bundlesStoreInfoList[0], firstBundleShopItemsContent);

            // The more-bundles button is shown only when there is something beyond the featured
            // bundle, i.e. at least 2 bundles.
            if (bundlesStoreInfoList.Count > 1)
            {
                if(moreBundleButton != null)
                {
                    moreBundleButton.gameObject.SetActive(true);
                }   
            }
            else
            {
                if(moreBundleButton != null)
                {
                    moreBundleButton.gameObject.SetActive(false);
                }
            }

            for (int i = 0; i < bundlesStoreInfoList.Count; ++i)
            {
                GenerateBundleStoreItem(bundlesStoreInfoList[i], bundleShopItemsContent);
            }

            // The full list starts hidden; ShowAllBundlesButtons swaps it in for the featured
            // area.
            bundleShopItemsContent.gameObject.SetActive(false);
        }

        private void ShowAllBundlesButtons()
        {
            // The featured bundle and the button are hidden because the full list shown next
            // already contains that bundle.
            firstBundleShopItemsContent.gameObject.SetActive(false);
            bundleShopItemsContent.gameObject.SetActive(true);
            moreBundleButton.gameObject.SetActive(false);
        }

        private void GenerateBundleStoreItem(BundleAppStorePopUpItemInfo itemInfo, RectTransform parent)
        {
            GameObject go = GameObject.Instantiate(bundleShopItemPrefab) as GameObject;
            go.transform.SetParent(parent);
            go.transform.localScale = new Vector3(1, 1, 1);

            BundleStoreItemPopUpButton button = go.GetComponent<BundleStoreItemPopUpButton>();
            if (button == null)
            {
                return;
            }

            button.Configure(itemInfo);
            bundleItemStoreInstances.Add(go);
        }

        private void CleanStoreItems()
        {
            bundlesStoreInfoList.Clear();

            GameObject currentStoreItem = null;
            for (int i = 0; i < singleItemStoreInstances.Count; ++i)
            {
                currentStoreItem = singleItemStoreInstances[i];
                if (currentStoreItem == null)
                {
                    continue;
                }

                // DestroyImmediate removes the objects at once; Destroy would leave them in the
                // content next to the new items until the end of the frame.
                GameObject.DestroyImmediate(currentStoreItem);
            }
            singleItemStoreInstances.Clear();

            for (int i = 0; i < bundleItemStoreInstances.Count; ++i)
            {
                currentStoreItem = bundleItemStoreInstances[i];
                if (currentStoreItem == null)
                {
                    continue;
                }

                GameObject.DestroyImmediate(currentStoreItem);
            }
            bundleItemStoreInstances.Clear();
        }

        public void HandleMoreBundleButtonClicked()
        {
            ShowAllBundlesButtons();
        }
    }
}
