/*
 * Moves the map camera to a configured node and finishes once that movement ends. Awake subscribes
 * to the path drawer's ready event, so the coroutine started by PlayTutorial can wait until the
 * level buttons exist. Then the map is locked, auto movement is blocked and TutorialMapController
 * travels to the node. When the camera stops, the map is unlocked and the step ends.
 */
using ElmeNex.Core.Utils;
using ObnoNex.Maps;
using System.Collections;

public class GoToNodeMapTutorialItem : AbstractTutorialItem
{
    /// <summary>
    /// One-based node number, converted to a zero-based index in Awake.
    /// </summary>
    public int nodeNum;
    public float time;

    private int nodeLevelIndex;

    private bool pathDrawerReady = false;
    private bool tutorialFinished = false;
    
    protected override void Awake()
    {
        base.Awake();
        // For example, nodeNum 3 gives index 2. This is read only in Awake, so changing nodeNum
        // later has no effect.
        nodeLevelIndex = nodeNum - 1;
        // Subscribing in Awake rather than in PlayTutorial means a ready event raised before the
        // step plays is still recorded.
        PathDrawer.OnLevelButtonsReady += HandleOnLevelButtonsReady;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (Singleton<TutorialMapController>.IsInstanceValid)
            Singleton<TutorialMapController>.Instance.OnCameraMovementEnded -= HandleOnAutoMovingEnded;

        PathDrawer.OnLevelButtonsReady -= HandleOnLevelButtonsReady;
    }
    
    public override void PlayTutorial()
    {
        StartCoroutine(LogicChain());
    }

    public override bool IsPlayingTutorial()
    {
        return !tutorialFinished;
    }
    
    private IEnumerator LogicChain()
    {
        // Polls once per frame until the level buttons ready event has fired.
        while (!pathDrawerReady)
        {
            yield return null;
        }
        Singleton<TutorialMapController>.Instance.LockMap();
        Singleton<MapFSM>.Instance.animationMapState.lockAutoMove = true;
        Singleton<TutorialMapController>.Instance.LockMap();
        // Subscribed before GoToNode, so an end reported during that call is caught.
        Singleton<TutorialMapController>.Instance.OnCameraMovementEnded += HandleOnAutoMovingEnded;
        Singleton<TutorialMapController>.Instance.GoToNode(nodeLevelIndex, time);

        yield return null;
    }

    private void HandleOnAutoMovingEnded()
    {
        Singleton<TutorialMapController>.Instance.OnCameraMovementEnded -= HandleOnAutoMovingEnded;
        // Unlocking here releases the lock taken in LogicChain before the step is marked finished.
        Singleton<TutorialMapController>.Instance.UnlockMap(true);
        tutorialFinished = true;
    }

    private void HandleOnLevelButtonsReady()
    {
        PathDrawer.OnLevelButtonsReady -= HandleOnLevelButtonsReady;
        pathDrawerReady = true;
    }
}
