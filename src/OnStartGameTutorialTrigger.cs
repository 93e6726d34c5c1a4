/*
 * Plays the tutorial items once, on the first game-start event after Awake whatever the board
 * number, then unsubscribes.
 */
using ObnoNex.Game.Match3Engine.Tiles.RenneZoTiles;

public class OnStartGameTutorialTrigger : AbstractTutorialLauncher
{
    private void Awake()
    {
        Match3Logic.OnStartGame += HandleEvent;
    }
    void OnDestroy ()
    {
        Match3Logic.OnStartGame -= HandleEvent;

    }
    void HandleEvent (int boardNumber)
    {
        Match3Logic.OnStartGame -= HandleEvent;
        PlayTutorialItems ();
    }
}
