/*
 * Plays the tutorial items once, on the first board-prepared-to-work event after Start; the
 * handler unsubscribes itself, and OnDestroy removes any pending subscription.
 */
using ObnoNex.Game.Match3Engine.Tiles.RenneZoTiles;

public class OnBoardPreparedToWorkTutorialTrigger : AbstractTutorialLauncher
{
    private void Start ()
    {
        BoardShuffleController.OnBoardPreparedToWork += HandleEvent;
    }
    void OnDestroy ()
    {
        BoardShuffleController.OnBoardPreparedToWork -= HandleEvent;

    }
    void HandleEvent ()
    {
        BoardShuffleController.OnBoardPreparedToWork -= HandleEvent;
        PlayTutorialItems ();
    }
}
