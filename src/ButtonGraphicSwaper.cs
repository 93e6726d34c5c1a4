using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.PowerUps.Abstract;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Swaps the picture of a power-up button by its status (normal, highlighted while in use, disabled with no
/// uses left, locked). Highlighting also opens the power-up's pop-up, which closes itself when the power-up
/// is launched or cancelled.
/// </summary>
public class ButtonGraphicSwaper : MonoBehaviour
{
    [Header("References")]
    public Image targetImage;
    public PowerUpPopUpController popUpController;

    [Header("Sprites")]
    public Sprite normalSprite;
    public Sprite highlightSprite;
    public Sprite disableSprite;
    public Sprite lockedSprite;

    [Header("Pop up texts (localization keys)")]
    public string popUpTitleKey;
    public string popUpTextKey;

    public SwaperStatus currentStatus = SwaperStatus.NONE;

    public void SetNormalSprite()
    {
        Swap(normalSprite, SwaperStatus.NORMAL);
    }

    public void SetHighlightSprite()
    {
        Swap(highlightSprite, SwaperStatus.HIGHLIGHT);

        if (popUpController != null)
        {
            AbstractPowerUp powerUp = GetComponent<AbstractPowerUp>();
            Sprite icon = (powerUp != null && powerUp.icon != null) ? powerUp.icon.sprite : highlightSprite;
            popUpController.gameObject.SetActive(true);
            popUpController.InitComponent(powerUp, icon, Localize(popUpTitleKey), Localize(popUpTextKey));
        }
    }

    public void SetDisableSprite()
    {
        Swap(disableSprite, SwaperStatus.DISABLED);
    }

    public void SetLockedSprite()
    {
        Swap(lockedSprite, SwaperStatus.LOCKED);
    }

    void Swap(Sprite sprite, SwaperStatus status)
    {
        if (targetImage == null)
        {
            targetImage = GetComponent<Image>();
        }
        // A missing sprite keeps the current picture; the status changes all the same.
        if (targetImage != null && sprite != null)
        {
            targetImage.sprite = sprite;
        }
        currentStatus = status;
    }

    string Localize(string key)
    {
        if (string.IsNullOrEmpty(key) || !Singleton<DordaTo>.IsInstanceValid || Singleton<DordaTo>.Instance.localization == null)
        {
            return key;
        }
        return Singleton<DordaTo>.Instance.localization.Get(key);
    }
}
