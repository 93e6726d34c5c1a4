using UnityEngine;
using ElmeNex.Core.Utils;

public class LockAllAndUnlockTilesTutorialItem : AbstractTutorialItem
{
    #region Public Members

    /// <summary>
    /// Tiles that will stay unlocked while the rest of the board is locked.
    /// </summary>
    public System.Collections.Generic.List<TutorialTileLayerInfo> tiles;

    #endregion Public Members

    #region IVoodooTutorialItem Members

    /// <summary>
    /// Play tutorial
    /// </summary>
    public override void PlayTutorial()
    {
        // Locks every tile without darkness or forcing, then reopens the listed tiles; the order
        // matters.
        TutorialBoardController.Instance.LockTilesLayer(false, false);
        TutorialBoardController.Instance.UnlockTiles(tiles);
    }

    /// <summary>
    /// Is playing tutorial
    /// </summary>
    public override bool IsPlayingTutorial()
    {
        return false; 
    }

    #endregion IVoodooTutorialItem Members
}
