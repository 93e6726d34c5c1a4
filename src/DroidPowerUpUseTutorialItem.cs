using UnityEngine;
using ElmeNex.Core.Utils;

public class DroidPowerUpUseTutorialItem : AbstractTutorialItem
{
    #region Unity functions

    /// <summary>
    /// Called when on destroy by MonoBehaviour.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Cleanup releases the board, the listeners, the group and the power-up state whether or
        // not the power-up was used.
        if (TutorialBoardController.IsInstanceValid)
        {
            TutorialBoardController.Instance.UnLockBoard();
        }

        LinkAndDestroyEffect.OnLaunchedDestructionAnimation -= HandleOnLaunchedDestructionAnimation;
        DestroyEffect.OnDestroyEffectCanceled -= HandleOnDestroyEffectCanceled;

        StopAllGroup();

        // Restore cancel button at the end of the effect
        if (ObnoNex.Game.Match3Engine.GameFlow.SWGame.IsInstanceValid && showCancelButtonAfterUse)
        {
            ObnoNex.Game.Match3Engine.GameFlow.SWGame.Instance.UI.ShowPowerUpCancelButton();
        }

        if (deactivateAllPowerUpAfterUse && TutorialGameUIController.IsInstanceValid)
        {
            TutorialGameUIController.Instance.DeactivateAllPowerUps();
        }
    }

    /// <summary>
    /// Play tutorial
    /// </summary>
    public override void PlayTutorial()
    {
        // Without configured tiles the item never subscribes and IsPlayingTutorial stays true
        // until it is destroyed.
        if (tiles == null)
            return;

        // Lock board
        TutorialBoardController.Instance.LockTilesLayer(false, false);

        // Unlock match tiles
        TutorialBoardController.Instance.UnlockTiles(tiles);

        // The helper receives the number of tiles the player must link.
        TutorialBoardController.Instance.ActivateLinkAndDestroyTutorialHelper(tiles.Count);

        // Launch pwu hand
        TutorialBoardController.Instance.LaunchWayHelperHand(tiles, handAnimationSpeed);

        // Subscribed last, so the hand and the unlocked tiles are already in place before any
        // completion event arrives.
        LinkAndDestroyEffect.OnLaunchedDestructionAnimation += HandleOnLaunchedDestructionAnimation;
        DestroyEffect.OnDestroyEffectCanceled += HandleOnDestroyEffectCanceled;
    }

    #endregion Unity functions

    #region Public Members

    /// <summary>
    /// Tiles that will be destroyed after the tutorial is finished.
    /// </summary>
    public System.Collections.Generic.List<TutorialTileLayerInfo> tiles;

    /// <summary>
    /// Show UI cancel button
    /// </summary>
    public bool showCancelButtonAfterUse = true;

    /// <summary>
    /// Speed in which the pwu hand should be launched.
    /// </summary>
    public float handAnimationSpeed = 0.4f;

    /// <summary>
    /// Deactivate all powerups after use
    /// </summary>
    public bool deactivateAllPowerUpAfterUse = true;

    #endregion Public Members

    #region IVoodooTutorialItem Members

    /// <summary>
    /// Is playing tutorial
    /// </summary>
    public override bool IsPlayingTutorial()
    {
        return !tutorialFinished;
    }

    #endregion IVoodooTutorialItem Members

    #region Variables 

    /// <summary>
    /// Tutorial is finished
    /// </summary>
    bool tutorialFinished = false;

    #endregion Variables 

    #region Control Methods

    /// <summary>
    /// Stop all tutorials in iteration
    /// </summary>
    void StopAllGroup()
    {
        TutorialsManager controller = GetTutorialManager();
        if (controller != null)
        {
            controller.StopTutorialItem(ItemId);
        }
    }

    #endregion Control Methods

    #region Animation Control

    /// <summary>
    /// Connection System on destroy animation list destroyed
    /// </summary>
    void HandleOnDestroyEffectCanceled(DestroyEffect effect)
    {
        // A canceled effect that is not a link effect is ignored; canceling a link effect does not
        // finish the tutorial either.
        LinkAndDestroyEffect link = effect as LinkAndDestroyEffect;
        if (link == null)
        {
            return;
        }
    }

    /// <summary>
    /// Handles the on linear launched destruction animation.
    /// </summary>
    void HandleOnLaunchedDestructionAnimation(LinkAndDestroyEffect effect)
    {
        // Any launched link-and-destroy animation ends the tutorial, whichever tiles it used.
        tutorialFinished = true;
    }

    #endregion Animation Control

}
