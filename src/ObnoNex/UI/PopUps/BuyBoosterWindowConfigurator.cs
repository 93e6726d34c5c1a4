/*
 * Fills the booster purchase popup from a VirtualStorePopUpItemInfo passed as the window's first
 * parameter: the coin balance, description, cost and one booster pack layout. The info is kept, so
 * ConfigureUI can be called again without an argument to refresh the popup from the last info
 * received.
 */
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

namespace ObnoNex.UI.PopUps
{
    public class BuyBoosterWindowConfigurator : WindowViewConfigurator
    {
        [System.Serializable]
        public class BoosterPack
        {
            public GameObject gameObject;
            public Image[] iconBoosters;
            public Image[] quantityFrames;
            public TextMeshProUGUI[] quantities;
            
            /// <summary>
            /// Writes item i's image and amount into slot i, so the pack's arrays must be at least
            /// as long as the item list.
            /// </summary>
            public void Configure(VirtualStorePopUpItemInfo virtualStoreInfo)
            {
                for (int i = 0; i < virtualStoreInfo.items.Count; i++)
                {
                    iconBoosters[i].sprite = virtualStoreInfo.items[i].image;
                    quantities[i].text = virtualStoreInfo.items[i].amount.ToString();
                }
            }
        }
        
        [SerializeField] protected Text coinCounter;
        [SerializeField] protected Text description;
        [SerializeField] protected BoosterPack[] boostersPacks;
        [SerializeField] protected TextMeshPro cost;
        
        private VirtualStorePopUpItemInfo currentVirtualStoreInfo;
        public VirtualStorePopUpItemInfo CurrentVirtualStoreInfo { get => currentVirtualStoreInfo;}

        protected override void DynamicConfigure(WindowViewConfiguration conf)
        {
            // parameters[0] is cast with as, so a value of another type arrives as null and the
            // stored info is kept.
            ConfigureUI(conf.parameters[0] as VirtualStorePopUpItemInfo);
            base.DynamicConfigure(conf);
        }

        public void ConfigureUI(VirtualStorePopUpItemInfo virtualStoreInfo = null)
        {
            if (virtualStoreInfo != null)
            {
                currentVirtualStoreInfo = virtualStoreInfo;
            }

            if (currentVirtualStoreInfo == null)
            {
                Debug.LogError("ERROR. CURRENT VIRTUAL STORE NO INICIALIZADO");
            }

            coinCounter.text = Singleton<DordaTo>.Instance.localization.GetNumberFormatted(Singleton<DordaTo>.Instance.currencyController.HardCoins);
            description.text = currentVirtualStoreInfo.descrition;
            cost.text = currentVirtualStoreInfo.coinCost.ToString();

            // Only the pack whose index equals the item count minus one is shown. Three items show
            // boostersPacks[2] and hide the rest; with no items none is shown.
            for (int i = 0; i < boostersPacks.Length; i++)
            {
                if (currentVirtualStoreInfo.items.Count-1 == i)
                {
                    boostersPacks[i].gameObject.SetActive(true);
                    boostersPacks[i].Configure(currentVirtualStoreInfo);
                }
                else
                {
                    boostersPacks[i].gameObject.SetActive(false);
                }
            }
        }
    }
}
