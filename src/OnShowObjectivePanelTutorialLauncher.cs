/*
 * Plays the tutorial items in Awake if TutorialBoardController records the board as shown;
 * otherwise it plays them once on the first objective-panel event, which unsubscribes itself.
 */
using ElmeNex.Core.Utils;

public class OnShowObjectivePanelTutorialLauncher : AbstractTutorialLauncher
{
    private void Awake ()
    {
        if (Singleton<TutorialBoardController>.Instance.boardShowed) {
            PlayTutorialItems ();
        } else {
            Match3Logic.OnShowObjectivePanel += HandleEvent;
        }
    }
    void OnDestroy ()
    {
        Match3Logic.OnShowObjectivePanel -= HandleEvent;
    }
    void HandleEvent ()
    {
        Match3Logic.OnShowObjectivePanel -= HandleEvent;
        PlayTutorialItems ();
    }
}
