/*
 * Locks the map once the path drawer's level buttons are ready, and finishes after the lock. Awake
 * listens for the ready event, so PlayTutorial's coroutine can poll a flag that may have been set
 * before the step began.
 */
using ElmeNex.Core.Utils;
using ObnoNex.Maps;
using System.Collections;

public class LockMapTutorialItem : AbstractTutorialItem
{
    private bool pathDrawerReady = false;
    private bool locked = false;

    protected override void Awake()
    {
        base.Awake();
        PathDrawer.OnLevelButtonsReady += HandleOnLevelButtonsReady;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        PathDrawer.OnLevelButtonsReady -= HandleOnLevelButtonsReady;
    }

    public override void PlayTutorial()
    {
        StartCoroutine(LogicChain());
    }

    public override bool IsPlayingTutorial()
    {
        return !locked;
    }

    private void HandleOnLevelButtonsReady()
    {
        // The event is handled once, and the flag stays true afterward.
        PathDrawer.OnLevelButtonsReady -= HandleOnLevelButtonsReady;
        pathDrawerReady = true;
    }

    private IEnumerator LogicChain()
    {
        // Waits one frame at a time, and IsPlayingTutorial returns true until locked is set.
        while (!pathDrawerReady)
        {
            yield return null;
        }

        Singleton<TutorialMapController>.Instance.LockMap();
        locked = true;
    }
}
