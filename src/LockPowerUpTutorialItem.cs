using UnityEngine;
using ElmeNex.Core.Utils;

public class LockPowerUpTutorialItem : AbstractTutorialItem 
{
    #region Public Properties

    /// <summary>
    /// Selected powerup to deactivate
    /// </summary>
    public int powerUp;

    /// <summary>
    /// If setted true, all powerups are deactivated
    /// </summary>
    public bool deactivateAllPowerUps = true;
    #endregion Public Properties

    #region Variables

    /// <summary>
    /// Zero based index of the selected powerup
    /// </summary>
    private int powerUpIndex;

    #endregion Variables

    #region Unity functions

    protected override void Awake ()
    {
        base.Awake ();

        // powerUp counts from 1 in the inspector, so 1 maps to index 0; 0 would give -1.
        powerUpIndex = powerUp-1;
    }
    #endregion Unity functions

    #region IVoodooTutorialItem Members
		
    /// <summary>
    /// Play tutorial
    /// </summary>
    public override void PlayTutorial()
    {
        if(deactivateAllPowerUps)
        {
            TutorialGameUIController.Instance.DeactivateAllPowerUps();
        }
        else
        {
            TutorialGameUIController.Instance.DeactivatePowerUp(powerUpIndex);
        }
    }

    /// <summary>
    /// Is playing tutorial
    /// </summary>
    /// <returns><c>true</c>, if playing tutorial, <c>false</c> otherwise.</returns>
    public override bool IsPlayingTutorial()
    {
        return false;
    }

    #endregion IVoodooTutorialItem Members

}
