using UnityEngine;
using ObnoNex;
using ElmeNex.Core.Utils;

public class ConnectionSpawnerConnectTilesActivationTutorialItem : AbstractTutorialItem 
{
    #region Public

    [Header("ConnectionSpawner config")]
    /// <summary>
    /// ConnectionSpawner activation flag 
    /// </summary>
    public bool activation;

    #endregion Public

    #region IVoodooTutorialItem Members

    /// <summary>
    /// Play tutorial
    /// </summary>
    public override void PlayTutorial()
    {
        // With no spawner the item does nothing and still reports finished.
        connectionSpawner = TutorialBoardController.Instance.GetConnectionSpawner();
        if (connectionSpawner == null) 
        {
            return;  
        }

        // Change connectiun spawner state
        connectionSpawner.canConnectTiles = activation;
    }

    /// <summary>
    /// Is playing tutorial
    /// </summary>
    /// <returns><c>true</c>, if playing tutorial , <c>false</c> otherwise.</returns>
    public override bool IsPlayingTutorial()
    {
        // Finishes at once, so the next item runs in the same step.
        return false;
    }

    #endregion IVoodooTutorialItem Members

    #region Variables 

    /// <summary>
    /// Connection spawner reference
    /// </summary>
    ObnoNex.Game.Match3Engine.Tiles.RenneZoTiles.Controllers.SWConnectionSpawner connectionSpawner;

    #endregion Variables 
}
