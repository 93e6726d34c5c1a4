using System;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using ObnoNex.Game.Match3Engine.Tiles.RenneZoTiles;
using ObnoNex.Game.Match3Engine.Tiles.RenneZoTiles.Controllers;

/// <summary>
/// Hooks the tutorial board's connection spawner after level init, like the collected launcher, but
/// fires on tile connections. It fires once enough tiles are connected and can optionally freeze
/// further connecting.
/// </summary>
public class OnConnectionSpawnerConnectedTutorialLauncher : OnInitLevelTutorialLauncher
{

    /// <summary>
    /// -1 fires on the first connection event. Otherwise the connected list must reach this size: 3
    /// fires for a chain of 3 or more, but not for 2.
    /// </summary>
    public Int32 connectedNumber = -1;

    public Boolean stopConnectionWhenLaunch = false;

    SWConnectionSpawner connectionSpawner;

    private void OnDestroy()
    {   
        if(connectionSpawner!=null)
        {
            connectionSpawner.OnTilesConnected -= HandleOnTilesConnected;
        }
    }

    protected override void ManageTutorialLaunching()
    {
        connectionSpawner = Singleton<TutorialBoardController>.Instance.GetConnectionSpawner();

        if (connectionSpawner == null)
        {
            return;
        }

        connectionSpawner.OnTilesConnected += HandleOnTilesConnected;
    }

    private void HandleOnTilesConnected(List<SWConnectionTile> tilesConnected)
    {
        // && binds tighter than ||, so the null check guards only the count test and not the -1
        // wildcard.
        if (connectedNumber == -1 || tilesConnected != null && tilesConnected.Count >= connectedNumber)
        {
            if (connectionSpawner != null)
            {
                connectionSpawner.OnTilesConnected -= HandleOnTilesConnected;

                if (stopConnectionWhenLaunch==true)
                {
                    // Only applied when the spawner exists. This launcher never sets
                    // canConnectTiles back to true.
                    connectionSpawner.canConnectTiles = false;
                }
            }

            PlayTutorialItems();
        }
       
    }
}
