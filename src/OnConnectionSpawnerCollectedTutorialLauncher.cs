using ElmeNex.Core.Utils;
using ObnoNex.Game.Match3Engine.Tiles.RenneZoTiles.Controllers;

/// <summary>
/// After level init in the OnInitLevelTutorialLauncher base, attaches to the tutorial board's
/// connection spawner. Plays the tutorial items the first time the spawner reports collected tiles.
/// If the board has no spawner, nothing is attached and it never fires.
/// </summary>
public class OnConnectionSpawnerCollectedTutorialLauncher : OnInitLevelTutorialLauncher
{

    SWConnectionSpawner connectionSpawner;

    private void OnDestroy()
    {
        if (connectionSpawner != null)
        {
            connectionSpawner.OnTilesCollected -= HandleOnTilesCollected;
        }
    }

    protected override void ManageTutorialLaunching()
    {
        connectionSpawner = Singleton<TutorialBoardController>.Instance.GetConnectionSpawner();

        if (connectionSpawner == null)
        {
            return;
        }
        
        connectionSpawner.OnTilesCollected += HandleOnTilesCollected;
    }

    private void HandleOnTilesCollected()
    {
        if (connectionSpawner != null)
        {
            // Detaches before playing so later collections do not replay the items.
            connectionSpawner.OnTilesCollected -= HandleOnTilesCollected;
        }

        PlayTutorialItems();
    }
}
