/*
 * Fills a store pop-up from the configuration it receives. The first parameter must be a
 * VirtualStorePopUpInfo. Its title, description and image go into the header widgets, and its item
 * list becomes one bundle button per entry under bundleShopItemsContent. DynamicConfigure runs
 * these two steps in that order. GenerateStoreItems first destroys the instances recorded by
 * earlier runs, so reopening the pop-up rebuilds the buttons instead of adding more.
 */
namespace ObnoNex.UI.PopUps
{
    using ElmeNex.Core.Utils;
    using ObnoNex.AppManager;
    using System.Collections.Generic;
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;

    public class VirtualStoreWindowConfigurator : WindowViewConfigurator
    {
        #region Const

        /// <summary>
        /// Index into configuration.parameters where the store info is expected.
        /// </summary>
        private const int STORE_INFO = 0;

        #endregion

        #region PopUp UI References

        [Header("PopUp References")]
        public TextMeshProUGUI titleTextMeshPro;
        public Text titleTextNonRomanic;
        public TextMeshProUGUI descriptionTextMeshPro;
        public Text descriptionText;
        public Image image;

        [Header("Items References")]
        public GameObject bundleShopItemPrefab;
        public RectTransform bundleShopItemsContent;

        #endregion

        #region Attributes
        private List<GameObject> singleItemStoreInstances = new List<GameObject>();
        /// <summary>
        /// Bundle item GameObjects created by GenerateBundleStoreItem, kept so CleanStoreItems can
        /// destroy them before the next rebuild.
        /// </summary>
        private List<GameObject> bundleItemStoreInstances = new List<GameObject>();
        #endregion

        #region MonoBehaviour

        protected override void DynamicConfigure(WindowViewConfiguration configuration)
        {
            if (configuration == null || configuration.parameters == null)
                return;

            // An empty parameter list leaves the pop-up as it was. A first parameter of any other
            // type also stops here, because the as-cast gives null.
            if (configuration.parameters.Count > 0)
            {
                VirtualStorePopUpInfo popupInfo = configuration.parameters[STORE_INFO] as VirtualStorePopUpInfo;

                if (popupInfo == null)
                    return;

                ConfigurePopUpInfo(popupInfo);

                List<VirtualStorePopUpItemInfo> itemsInfo = popupInfo.itemsInfo;

                GenerateStoreItems(itemsInfo);

            }
        }


        #endregion

        #region Logic Methods

        private void ConfigurePopUpInfo(VirtualStorePopUpInfo popupInfo)
        {
            if (popupInfo == null)
                return;

            if (titleTextMeshPro != null)
            {
                // Exactly one of the two title labels receives the title and the other is hidden,
                // chosen by the localization IsRomanic flag.
                if (Singleton<DordaTo>.Instance.localization.IsRomanic)
                {
                    titleTextMeshPro.text = popupInfo.title;
                    titleTextNonRomanic.gameObject.SetActive(false);
                }
                else
                {
                    titleTextNonRomanic.text = popupInfo.title;
                    titleTextMeshPro.gameObject.SetActive(false);
                }
            }

            // The TextMeshPro description is used when both description references are set; the
            // plain Text one is only a fallback.
            if (descriptionTextMeshPro != null)
            {
                descriptionTextMeshPro.text = popupInfo.description;
            }
            else if (descriptionText != null)
            {
                descriptionText.text = popupInfo.description;
            }

            if (image != null)
            {
                image.sprite = popupInfo.image;
            }
        }

        private void GenerateStoreItems(List<VirtualStorePopUpItemInfo> itemsInfo)
        {
            // A null list leaves the existing buttons in place; an empty list clears them and
            // creates none.
            if (itemsInfo == null)
                return;

            CleanStoreItems();

            for (int i = 0; i < itemsInfo.Count; i++)
            {
                GenerateBundleStoreItem(itemsInfo[i]);
            }
        }

        private void GenerateBundleStoreItem(VirtualStorePopUpItemInfo itemInfo)
        {
            GameObject bundleItemGO = Instantiate(bundleShopItemPrefab);
            // SetParent without a second argument keeps the world transform, so localScale is
            // reset to 1 afterwards to undo the scale adjustment made when parenting into the UI
            // content.
            bundleItemGO.transform.SetParent(bundleShopItemsContent);
            bundleItemGO.transform.localScale = new Vector3(1f, 1f, 1f);

            VirtualBundleStoreItemPopUpButton vStoreItemButton = bundleItemGO.GetComponent<VirtualBundleStoreItemPopUpButton>();

            // Only instances that carry a VirtualBundleStoreItemPopUpButton are configured and
            // recorded in bundleItemStoreInstances.
            if (vStoreItemButton == null)
                return;

            vStoreItemButton.Configure(itemInfo);

            bundleItemStoreInstances.Add(bundleItemGO);
        }

        /// <summary>
        /// Destroys every recorded instance in both lists and then empties the lists. Entries that
        /// Unity has already destroyed compare equal to null and are skipped. DestroyImmediate
        /// removes the objects at once rather than at the end of the frame, so the old buttons are
        /// gone before the new ones are added to the same content.
        /// </summary>
        private void CleanStoreItems()
        {
            GameObject item;

            for (int i = 0; i < singleItemStoreInstances.Count; i++)
            {
                item = singleItemStoreInstances[i];

                if (item == null)
                    continue;

                DestroyImmediate(item);
            }

            singleItemStoreInstances.Clear();

            for (int i = 0; i < bundleItemStoreInstances.Count; i++)
            {
                item = bundleItemStoreInstances[i];

                if (item == null)
                    continue;

                DestroyImmediate(item);
            }

            bundleItemStoreInstances.Clear();
        }

        #endregion
    }
}
