using ObnoNex.Game.Match3Engine.Tiles.RenneZoTiles;

/// <summary>
/// Plays the tutorial items once, when the first MissionTile is created, then unsubscribes so later
/// tiles are ignored.
/// </summary>
public class OnCreatedMissionTileTutorialLauncher : AbstractTutorialLauncher
{
    private void Awake()
    {
        MissionTile.OnCreated += HandleOnCreated;
    }

    private void OnDestroy()
    {
        MissionTile.OnCreated -= HandleOnCreated;

    }

    private void HandleOnCreated(MissionTile missionTile)
    {
        MissionTile.OnCreated -= HandleOnCreated;

        PlayTutorialItems();
    }
}
