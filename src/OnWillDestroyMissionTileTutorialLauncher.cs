/*
 * Plays the tutorial items once, when any mission tile is first about to be destroyed after Awake;
 * the handler then unsubscribes, and OnDestroy removes the subscription if it never fired.
 */
using ObnoNex.Game.Match3Engine.Tiles.RenneZoTiles;

public class OnWillDestroyMissionTileTutorialLauncher : AbstractTutorialLauncher
{
    private void Awake ()
    {
        ObnoNex.Game.Match3Engine.Tiles.RenneZoTiles.MissionTile.OnWillDestroy += OnWillDestroy;
    }
    void OnDestroy ()
    {
        ObnoNex.Game.Match3Engine.Tiles.RenneZoTiles.MissionTile.OnWillDestroy -= OnWillDestroy;

    }
    void OnWillDestroy (MissionTile missionTile)
    {
        ObnoNex.Game.Match3Engine.Tiles.RenneZoTiles.MissionTile.OnWillDestroy -= OnWillDestroy;
        PlayTutorialItems ();
    }
}
