using UnityEngine;
using ObnoNex;
using ElmeNex.Core.Utils;

public class LockDroidPowerUpTutorialItem : AbstractTutorialItem 
{
    #region IVoodooTutorialItem Members

    /// <summary>
    /// Play tutorial
    /// </summary>
    public override void PlayTutorial()
    {
		// Same helper the droid tutorial uses, here always with one tile.
		TutorialBoardController.Instance.ActivateLinkAndDestroyTutorialHelper(1);
    }

    /// <summary>
    /// Is playing tutorial
    /// </summary>
    /// <returns><c>true</c>, if playing tutorial , <c>false</c> otherwise.</returns>
    public override bool IsPlayingTutorial()
    {
        return false;
    }

    #endregion IVoodooTutorialItem Members
}
