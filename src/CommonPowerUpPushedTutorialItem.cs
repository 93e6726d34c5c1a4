using UnityEngine;

public class CommonPowerUpPushedTutorialItem : AbstractTutorialItem
{
    #region Unity functions

    /// <summary>
    /// Called when on destroy by MonoBehaviour.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        ObnoNex.PowerUps.Abstract.CommonPowerUp.OnCommonPowerUpToggled -= HandleOnCommonPowerUpToggled;

        // Power-ups stay disabled once this item is gone when the flag is set.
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
        // Finishes on the first power-up toggle; the handler unsubscribes itself, so later toggles
        // are ignored.
        ObnoNex.PowerUps.Abstract.CommonPowerUp.OnCommonPowerUpToggled += HandleOnCommonPowerUpToggled;
    }

    #endregion Unity functions

    #region Public Members

    /// <summary>
    /// Stop whole group flags.
    /// </summary>
    public bool stopFullTutorial = true;

    /// <summary>
    /// Hide UI cancel button
    /// </summary>
    public bool hideCancelButton = true;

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
        // Keeps the tutorial group waiting until a power-up is toggled.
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

    #region GUI Events

    /// <summary>
    /// Handles the on common power up toggled.
    /// </summary>
    /// <param name="obj">Object.</param>
    void HandleOnCommonPowerUpToggled(ObnoNex.PowerUps.Abstract.CommonPowerUp obj)
    {
        // Unsubscribes first, so a nested toggle cannot run this handler again.
        ObnoNex.PowerUps.Abstract.CommonPowerUp.OnCommonPowerUpToggled -= HandleOnCommonPowerUpToggled;
        if (stopFullTutorial == true)
        {
            StopAllGroup();
        }
        if (hideCancelButton == true)
        {
            ObnoNex.Game.Match3Engine.GameFlow.SWGame.Instance.UI.HidePowerUpCancelButton();
        }
        tutorialFinished = true;
    }

    #endregion GUI Events
}
