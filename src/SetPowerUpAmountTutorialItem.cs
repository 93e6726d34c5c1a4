/*
 * Gives the player an amount of a power-up, either added to or replacing the stored count. It then
 * saves the game, waits for the match UI to be ready, and refreshes the UI's power-up status. The
 * work runs in a coroutine because the app singleton and the game UI may not exist yet when the
 * step plays.
 */
using System.Collections;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.Game.Match3Engine.GameFlow;

public class SetPowerUpAmountTutorialItem : AbstractTutorialItem
{
    public string powerUpName;
    public int amount = 1;
    public bool incremental = true;

    private bool updatedPowerUp = false;

    public override void PlayTutorial()
    {
        StartCoroutine(UpdatePowerUp());
    }

    public override bool IsPlayingTutorial()
    {
        return !updatedPowerUp;
    }

    private IEnumerator UpdatePowerUp()
    {
        // A blank name or an amount below one ends the coroutine without changing anything.
        if (string.IsNullOrEmpty(powerUpName) || amount < 1)
        {
            yield break;
        }

        while (!Singleton<DordaTo>.IsInstanceValid || !DordaTo.isReady)
        {
            yield return null;
        }

        // The power-up is registered first, so the increment or set has an entry to act on.
        if (!Singleton<DordaTo>.Instance.memoryCard.items.powerUps.ExistsPowerUp(powerUpName))
        {
            Singleton<DordaTo>.Instance.memoryCard.items.powerUps.AddPowerUp(powerUpName);
        }
        if (incremental)
        {
            Singleton<DordaTo>.Instance.memoryCard.items.powerUps.IncrementPowerUp(powerUpName, amount);
        }
        else
        {
            Singleton<DordaTo>.Instance.memoryCard.items.powerUps.SetPowerUp(powerUpName, amount);
        }

        // Saved right after the change, before any wait on the game UI.
        Singleton<DordaTo>.Instance.SaveGame();

        while (!Singleton<SWGame>.IsInstanceValid)
        {
            yield return null;
        }

        // Polls each frame until the UI exists and reports isReady, so CheckPowerUpStatus sees the
        // updated count.
        while (Singleton<SWGame>.Instance.UI == null || !Singleton<SWGame>.Instance.UI.isReady)
        {
            yield return null;
        }

        Singleton<SWGame>.Instance.UI.CheckPowerUpStatus();
        updatedPowerUp = true;
    }
}
