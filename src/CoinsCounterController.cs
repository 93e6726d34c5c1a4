/*
 * Shows the player's hard-coin balance on a text component attached to the same object. It fills
 * the text once in Start and again each time the currency controller raises its hard-coin change
 * event. The static subscription made in Start is removed in OnDestroy, so a destroyed counter is
 * no longer called.
 */
using ObnoNex.CurrencySystem;
using UnityEngine;
using TMPro;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using UnityEngine.UI;

public class CoinsCounterController : MonoBehaviour
{
    private TextMeshProUGUI textMeshProCoinsCounter;

    private Text unityTextCoinsCounter;

    private void Start()
    {
        GetTextComponent();
        UpdateCoinsCounter();

        CurrencyController.OnHardCoinsValueChanged += HandleOnCurrencyValueChanged;
    }

    private void OnDestroy()
    {
        CurrencyController.OnHardCoinsValueChanged -= HandleOnCurrencyValueChanged;
    }

    private void GetTextComponent()
    {
        this.textMeshProCoinsCounter = this.GetComponent<TextMeshProUGUI>();
        this.unityTextCoinsCounter = this.GetComponent<Text>();
    }

    private void SetTextCounter(string text)
    {
        // TextMeshPro wins when both components are present; with neither present the update does
        // nothing.
        if (this.textMeshProCoinsCounter != null)
        {
            this.textMeshProCoinsCounter.text = text;
        }
        else if (this.unityTextCoinsCounter != null)
        {
            this.unityTextCoinsCounter.text = text;
        }
    }

    protected void UpdateCoinsCounter()
    {
        // The balance is passed through the localization number formatter before display.
        SetTextCounter(Singleton<DordaTo>.Instance.localization.GetNumberFormatted(Singleton<DordaTo>.Instance.currencyController.HardCoins));
    }

    private void HandleOnCurrencyValueChanged()
    {
        UpdateCoinsCounter();
    }
}
