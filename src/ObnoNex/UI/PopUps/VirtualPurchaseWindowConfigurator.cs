/*
 * Fills the virtual purchase popup from a VirtualStorePopUpItemInfo. DynamicConfigure takes the
 * info list from parameter slot 0, picks its first entry and hands it to ConfigureUI, which stores
 * it and writes the coin balance, description, header, extra texts and cost into the serialized
 * widgets. ConfigureUI keeps the last info it received, so calling it with no argument redraws the
 * same offer with a freshly read coin balance. Exactly one BoosterPack can be shown, chosen by the
 * offer's item count, and that pack writes each item's sprite and amount into its slots.
 */
namespace ObnoNex.UI.PopUps
{
    using ElmeNex.Core.Utils;
    using ObnoNex.AppManager;
    using ObnoNex.UI.Windows;
    using System;
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// Implementación de ventana para compra de items virtuales (keys en la memory card del usuario).
    /// </summary>
    public class VirtualPurchaseWindowConfigurator : WindowViewConfigurator
    {
        /// <summary>
        /// Indice del parametro VirtualStorePopUpInfo cuando se llama al Open.
        /// </summary>
        private const int VIRTUAL_POP_UP_INFO_PARAM_INDEX = 0;

        /// <summary>
        /// One booster layout set up in the Inspector; its arrays are indexed by item position, so
        /// a pack for N items needs at least N entries in iconBoosters and quantities.
        /// </summary>
        [Serializable]
        public class BoosterPack
        {
            public GameObject gameObject;
            public Image[] iconBoosters;
            public Image[] quantityFrames;
            public TextMeshProUGUI[] quantities;

            public void Configure(VirtualStorePopUpItemInfo virtualStoreInfo)
            {
                // The loop runs over the offer's items, not the arrays, so item i lands in slot i
                // of this pack.
                for (int i = 0; i < virtualStoreInfo.items.Count; i++)
                {
                    if (this.iconBoosters[i] != null)
                    {
                        this.iconBoosters[i].sprite = virtualStoreInfo.items[i].image;
                    }
                    if (this.quantities[i] != null)
                    {
                        this.quantities[i].text = virtualStoreInfo.items[i].amount.ToString();
                    }
                }
            }
        }

        [SerializeField]
        protected Text coinCounter;

        [SerializeField]
        protected Text description;

        [SerializeField]
        protected Text[] extraText;

        [SerializeField]
        protected BoosterPack[] boostersPacks;

        [SerializeField]
        protected TextMeshProUGUI cost;

        [SerializeField]
        protected TextMeshProUGUI header;

        private VirtualStorePopUpItemInfo currentVirtualStoreInfo;

        public VirtualStorePopUpItemInfo CurrentVirtualStoreInfo { get { return this.currentVirtualStoreInfo; } }

        protected override void DynamicConfigure(WindowViewConfiguration conf)
        {
            // When slot 0 is absent the UI is left as it is but the base configuration still runs;
            // an invalid or empty info returns before the base call.
            if (conf.parameters.Count > VIRTUAL_POP_UP_INFO_PARAM_INDEX)
            {
                VirtualStorePopUpInfo currentVirtualStoreInfoItems = conf.parameters[VIRTUAL_POP_UP_INFO_PARAM_INDEX] as VirtualStorePopUpInfo;
                if (currentVirtualStoreInfoItems == null || currentVirtualStoreInfoItems.itemsInfo == null || currentVirtualStoreInfoItems.itemsInfo.Count == 0)
                {
                    return;
                }

                // Only the first entry of itemsInfo is displayed; any further entries are ignored.
                var capturedItemInfo = currentVirtualStoreInfoItems.itemsInfo[0];
                if (capturedItemInfo == null)
                {
                    return;
                }

                this.ConfigureUI(capturedItemInfo);
            }
            base.DynamicConfigure(conf);
        }

        public void ConfigureUI(VirtualStorePopUpItemInfo virtualStoreInfo = null)
        {
            // A null argument keeps the previously stored info rather than clearing it, which
            // makes a no-argument call a refresh.
            if (virtualStoreInfo != null)
            {
                this.currentVirtualStoreInfo = virtualStoreInfo;
            }

            if (this.currentVirtualStoreInfo == null)
            {
                Debug.LogError("ERROR. CURRENT VIRTUAL STORE NOT INITIALIZED");
                return;
            }

            if (this.coinCounter != null)
            {
                // The balance is read from the currency controller on every call and formatted
                // through the localization service.
                this.coinCounter.text = Singleton<DordaTo>.Instance.localization.GetNumberFormatted(Singleton<DordaTo>.Instance.currencyController.HardCoins);
            }

            if (this.description != null)
            {
                this.description.text = this.currentVirtualStoreInfo.descrition;
            }

            // The header takes extraText[0] from the stored info, so it is rewritten on a refresh
            // as well.
            if (this.header != null && this.currentVirtualStoreInfo.extraText != null && this.currentVirtualStoreInfo.extraText.Length > 0)
            {
                this.header.text = this.currentVirtualStoreInfo.extraText[0];
            }

            // Extra labels are written only when an info was passed in this call, so a refresh
            // leaves them alone; labels beyond the info's extraText length also keep their text.
            if (this.extraText != null && virtualStoreInfo != null && virtualStoreInfo.extraText != null)
            {
                for (int i = 0; i < this.extraText.Length; i++)
                {
                    Text text = this.extraText[i];
                    if (text == null)
                    {
                        continue;
                    }

                    if (i < virtualStoreInfo.extraText.Length)
                    {
                        text.text = virtualStoreInfo.extraText[i];
                    }
                }
            }

            if (this.cost != null)
            {
                this.cost.text = this.currentVirtualStoreInfo.coinCost.ToString();
            }

            // Only the pack whose index equals the item count minus one is shown, e.g. an offer
            // with 3 items activates boostersPacks[2] and hides the others; with no items, or more
            // items than packs, every pack is hidden.
            for (int i = 0; i < this.boostersPacks.Length; i++)
            {
                if (this.currentVirtualStoreInfo.items.Count - 1 == i)
                {
                    this.boostersPacks[i].gameObject.SetActive(true);
                    this.boostersPacks[i].Configure(this.currentVirtualStoreInfo);
                }
                else
                {
                    this.boostersPacks[i].gameObject.SetActive(false);
                }
            }
        }
    }
}
