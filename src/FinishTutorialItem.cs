using UnityEngine;
using ElmeNex.Core.Utils;

public class FinishTutorialItem : AbstractTutorialItem
{
    #region Public Methods

    /// <summary>
    /// Play tutorial
    /// </summary>
    public override void PlayTutorial ()
    {
        // Restores every power-up that earlier items deactivated.
        TutorialGameUIController.Instance.ActivateAllPowerUps();
    }

    /// <summary>
    /// Is playing tutorial
    /// </summary>
    /// <returns><c>true</c>, if playing tutorial, <c>false</c> otherwise.</returns>
    public override bool IsPlayingTutorial ()
    {
        return false;
    }

    #endregion Public Methods
}
