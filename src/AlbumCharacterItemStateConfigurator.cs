/*
 * Holds the UI elements of one visual state of an album character card and lets callers push a
 * sprite, fill amount or text into each one. Every setter skips its element when the reference is
 * unassigned, so a state prefab may leave out any of them.
 */
using UnityEngine;
using UnityEngine.UI;

public class AlbumCharacterItemStateConfigurator : MonoBehaviour
{
    // References
    public Image character;
    public Image coin;
    public Image progressBar;
    public Text progressText;
    public LocalizeNonRomanicSelector level;
    public Image nextReward;
    /// <summary>
    /// Parent under which the card places the next-reward preview it instantiates.
    /// </summary>
    public Transform nextRewardTransform;

    /// <summary>
    /// Applies five of the values in one call; the next-reward sprite is set only through
    /// SetNextReward.
    /// </summary>
    public void Configure(Sprite character, Sprite coin, float progressBarFill, string progressText, string levelText)
    {
        SetCharacter(character);
        SetCoin(coin);
        SetProgressBar(progressBarFill);
        SetProgressText(progressText);
        SetLevelText(levelText);
    }

    public void SetLevelText(string levelText)
    {
        if (this.level != null)
        {
            level.text = levelText;
        }
    }

    public void SetProgressText(string progressText)
    {
        if (this.progressText != null)
        {
            this.progressText.text = progressText;
        }
    }

    public void SetProgressBar(float progressBar)
    {
        if (this.progressBar != null)
        {
            this.progressBar.fillAmount = progressBar;
        }
    }

    public void SetCoin(Sprite coin)
    {
        if (this.coin != null)
        {
            this.coin.sprite = coin;
        }
    }

    public void SetCharacter(Sprite character)
    {
        if (this.character != null)
        {
            this.character.sprite = character;
        }
    }

    public void SetNextReward(Sprite nextReward)
    {
        if (this.nextReward != null)
        {
            this.nextReward.sprite = nextReward;
        }
    }
}
