/*
 * Plays the tutorial items once, on the first destroyed match after Awake, then unsubscribes; the
 * matched tiles are not inspected.
 */
using System.Collections.Generic;

public class OnMatchTutorialLauncher : AbstractTutorialLauncher
{
    private void Awake ()
    {
        Match3Logic.OnDestroyMatch += HandleEvent;
    }
    void OnDestroy ()
    {
        Match3Logic.OnDestroyMatch -= HandleEvent;
    }

    void HandleEvent (List<AbstractTile> match)
    {
        Match3Logic.OnDestroyMatch -= HandleEvent;
        PlayTutorialItems ();
    }
}
