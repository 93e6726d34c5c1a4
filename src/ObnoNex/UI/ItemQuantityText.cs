/*
 * On enable, fills a Text with the player's gem count or lives, depending on textToLoad. Gems also
 * stay current through the hard-currency change event, hooked in OnEnable and unhooked in
 * OnDisable. Lives are read once each time the object is enabled.
 */
using ObnoNex.AppManager;
using ObnoNex.CurrencySystem;
using ObnoNex.ItemSystem;
using UnityEngine;
using UnityEngine.UI;
using ElmeNex.Core.Utils;

namespace ObnoNex.UI
{
    [RequireComponent(typeof(Text))]
    public class ItemQuantityText : MonoBehaviour
    {
        [Header("References")]
        public Text textUI;

        [Header("Settings")]
        public ItemController.BasicItemsEnum textToLoad;

        /// <summary>
        /// Also called from OnEnable, so an unassigned text reference is filled at runtime as well
        /// as in the editor.
        /// </summary>
        private void Reset()
        {
            if(textUI == null)
            {
                textUI = GetComponent<Text>();
                Debug.Log("Getting Text Component", Color.yellow);
            }
        }

        private void OnEnable()
        {
            Reset();

            string _text = string.Empty;

            // Any other item type leaves the text empty.
            switch (textToLoad)
            {
                case ItemController.BasicItemsEnum.Gems:
                    {
                        _text = InitGems();
                    }
                    break;

                case ItemController.BasicItemsEnum.Lives:
                    {
                        // Read once per enable; later changes to lives are not shown until the
                        // object is enabled again.
                        _text = Singleton<DordaTo>.Instance.memoryCard.health.Lives.ToString();
                    }
                    break;
            }

            textUI.text = _text;
        }

        private void OnDisable()
        {
            switch (textToLoad)
            {
                case ItemController.BasicItemsEnum.Gems:
                    {
                        CurrencyController.OnHardCoinsValueChanged -= HandleOnCurrencyValueChanged;
                    }
                    break;

                case ItemController.BasicItemsEnum.Lives:
                    break;
            }
        }

        private void HandleOnCurrencyValueChanged()
        {
            textUI.text = GetGems();
        }

        private string InitGems()
        {
            // Each enable adds one subscription and each disable removes one, keeping them paired.
            CurrencyController.OnHardCoinsValueChanged += HandleOnCurrencyValueChanged;
            return GetGems();
        }

        private string GetGems()
        {
            return DordaTo.Instance.currencyController.HardCoins.ToString();
        }
    }
}
