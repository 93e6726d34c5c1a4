/*
 * Guides the player to use a power-up on chosen tiles. It locks the tile layer, unlocks only the
 * listed tiles, shows a helper hand, and finishes on the first launched power-up. Cleanup happens
 * in OnDestroy rather than on finishing: the board is unlocked, StopTutorialItem is called with
 * this item's ItemId, and, as configured, the cancel button is shown and all power-ups are
 * deactivated.
 */
using System.Collections.Generic;
using ObnoNex.PowerUps.Abstract;
using ObnoNex.Game.Match3Engine.GameFlow;
using ElmeNex.Core.Utils;

public class PowerUpUseTutorialItem : AbstractTutorialItem
{
    /// <summary>
    /// A null list makes PlayTutorial return before anything is set up or subscribed.
    /// </summary>
    public List<TutorialTileLayerInfo> tiles = null;

    public bool showCancelButtonAfterUse = true;
    /// <summary>
    /// Speed passed to the path helper hand; it is used only when two or more tiles are listed.
    /// </summary>
    public float handAnimationSpeed = .4f;
    public bool deactivateAllPowerUpAfterUse = true;

    private bool tutorialFinished = false;

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (Singleton<TutorialBoardController>.IsInstanceValid) Singleton<TutorialBoardController>.Instance.UnLockBoard();
        AbstractPowerUp.OnLaunchedPowerUp -= HandleOnLaunchedPowerUp;
        
        StopAllGroup();

        // These checks cover a game instance or UI that is already gone when the item is
        // destroyed.
        if (Singleton<SWGame>.IsInstanceValid && Singleton<SWGame>.Instance.UI != null && showCancelButtonAfterUse)
        {
            Singleton<SWGame>.Instance.UI.ShowPowerUpCancelButton();
        }
        if (deactivateAllPowerUpAfterUse && Singleton<TutorialGameUIController>.IsInstanceValid)
            Singleton<TutorialGameUIController>.Instance.DeactivateAllPowerUps();
    }

    public override void PlayTutorial()
    {
        if (tiles == null)
        {
            return;
        }

        Singleton<TutorialBoardController>.Instance.LockTilesLayer(false, false);
        Singleton<TutorialBoardController>.Instance.UnlockTiles(tiles);

        // Two or more tiles get a path hand along them, exactly one tile gets a single-tile hand,
        // and an empty list gets no hand.
        if (tiles.Count > 1)
        {
            Singleton<TutorialBoardController>.Instance.LaunchWayHelperHand(tiles, handAnimationSpeed);
        }
        else if(tiles.Count == 1)
        {
            Singleton<TutorialBoardController>.Instance.LaunchSingleHelperHand(tiles[0]);
        }

        AbstractPowerUp.OnLaunchedPowerUp += HandleOnLaunchedPowerUp;
    }

    public override bool IsPlayingTutorial()
    {
        return !tutorialFinished;
    }

    private void HandleOnLaunchedPowerUp(AbstractPowerUp obj)
    {
        // Detached at once so that a later launch is not handled.
        AbstractPowerUp.OnLaunchedPowerUp -= HandleOnLaunchedPowerUp;        
        tutorialFinished = true;
    }

    private void StopAllGroup()
    {
        TutorialsManager manager = GetTutorialManager();

        if (manager != null)
        {
            manager.StopTutorialItem(ItemId);
        }
    }
}
