/*
 * Collects drop tiles of the type named Portion with a character animation. Each such tile created
 * on the board gets CheckDestroyDropper as a before-destroy action, which queues the tile and
 * starts DoDestroyDropTilesAnim. That coroutine marks the board unstable, plays the pick
 * animation, resumes each drop's destroy once it passes the collect dummy, and then rechecks board
 * stability. Separately, DoAction fires the launch trigger and winning fires the out trigger.
 */
using System.Collections;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.Game.Match3Engine.Effects;
using ObnoNex.Game.Match3Engine.GameFlow;
using ObnoNex.Game.Match3Engine.LevelControllers;
using ObnoNex.Game.Match3Engine.Tiles.RenneZoTiles;
using ObnoNex.Game.WorldRepresentation.Characters;
using ObnoNex.Game.WorldRepresentation.Characters.Behaviours;
using ObnoNex.Game.WorldRepresentation.Layout;
using UnityEngine;

public class ReyScrapsAnimationsBaseBehaviourActor : AbstractBaseBehaviourActor
{
    public string launchTrigger = "Launch";
    public string pickTrigger = "Pick";
    public string winTrigger = "Out";
    public Animator myAnimator;
    public Transform dummyCollectPos;
    public GameObject pickEffectPrefrab;
    private BaseLayout layout;
    /// <summary>
    /// True while a collection coroutine runs. Later calls return at once, and their tiles are
    /// handled by the running loop, which rereads the list on every pass.
    /// </summary>
    private bool recollecting;

    private List<AbstractTile> pendingTilesToDestroy = new List<AbstractTile>();
    public BaseLayout Layout
    {
        get
        {
            if (layout == null)
                layout = FindObjectOfType<BaseLayout>();
            return layout;
        }
    }

    protected override void Awake()
    {

        base.Awake();
        Match3TurnDirector.OnTileCreated += Match3TurnDirector_OnTileCreated;
        Match3Logic.OnWinGame += HandleOnWinGame;
        

    }

    void OnDestroy()
    {
        Match3Logic.OnWinGame -= HandleOnWinGame;
        Match3TurnDirector.OnTileCreated -= Match3TurnDirector_OnTileCreated;
        StopAllCoroutines();
    }

    private void Match3TurnDirector_OnTileCreated(AbstractTile obj)
    {
        // The Portion type is looked up by name on every tile creation.
        var tile = Singleton<DordaTo>.Instance.tileTypeAsset.GetTileByName("Portion");
        if (obj.tileType == tile)
        {
            (obj as DropTile).AddActionBeforeDestroy(CheckDestroyDropper);
        }
    }


    public  bool CheckDestroyDropper(AbstractTile tile)
    {
            pendingTilesToDestroy.Add(tile);
            StartCoroutine(DoDestroyDropTilesAnim());

        // Returns false to the drop tile. Its destroy continues only when the collection loop
        // calls FinishOneActionBeforeDestroy.
        return false;
    }
    private Vector3 lastPos = Vector3.zero;

    private IEnumerator DoDestroyDropTilesAnim()
    {
        if (!recollecting && pendingTilesToDestroy != null && pendingTilesToDestroy.Count > 0)
        {
            // Clearing stability holds back actors that wait for a stable board until
            // TryCheckStableBoard runs at the end.
            Singleton<Match3Manager>.Instance.logic.IsBoardStable = false;
            recollecting = true;
            myAnimator.SetTrigger(pickTrigger);
            yield return new WaitForSeconds(0.8f);
            bool allCollected = false;
            // Keeps looping until every tile is collected and the layer 0 state is no longer one
            // named like pickTrigger.
            while (!allCollected || myAnimator.GetCurrentAnimatorStateInfo(0).IsName(pickTrigger))
            {
                // Walks backwards so Remove inside the loop doesn't skip entries. A frame passes
                // after each tile, letting the dummy move between checks.
                for (int i = pendingTilesToDestroy.Count - 1; i >= 0; i--)
                {
                    var tile = pendingTilesToDestroy[i];
                    DropTile drop = tile as DropTile;
                    var dummyScreenPos = Layout.firstPlaneCamera.WorldToViewportPoint(dummyCollectPos.position);
                    var screenPosTile = Singleton<SWGame>.Instance.ortographicCamera.WorldToViewportPoint(drop.transform.position);
                    drop.SetPendingAction(true);
                    var offset = 1f;
                    // The two positions are compared in viewport space, where on-screen x runs
                    // from 0 to 1. With offset 1, a tile at x 0.2 passes against a dummy at 0.9,
                    // since 1.2 >= 0.9. Because of short-circuiting, the dummy's direction is
                    // sampled only when this first test passes.
                    if (screenPosTile.x + offset >= dummyScreenPos.x && isReturningDummyCollectAnimation())
                    {
                        if (pickEffectPrefrab != null)
                        {
                            var effect = Instantiate(pickEffectPrefrab);
                            effect.transform.position = drop.transform.position;
                            Destroy(effect, 2f);
                        }
                        // The drop is excluded from the send-to-UI flow before its pending action
                        // is cleared and its destroy resumes.
                        SendSpecificTileToUI.AddTileToExcludeListSendToUI(drop);
                        drop.SetPendingAction(false);
                        drop.FinishOneActionBeforeDestroy();
                        pendingTilesToDestroy.Remove(tile);
                    }
                    if (pendingTilesToDestroy.Count == 0)
                    {
                        allCollected = true;
                        yield return null;
                        break;
                    }
                    else
                    {
                        yield return null;
                    }
                }
                if (pendingTilesToDestroy.Count == 0)
                {
                    allCollected = true;
                    // Waits a frame at a time for the pick animation's end.
                    yield return null;
                }
            }
            Singleton<Match3Manager>.Instance.logic.TryCheckStableBoard();
            recollecting = false;
            // Reset so the first direction sample of the next collection returns false.
            lastPos = Vector3.zero;
        }

    }

    /// <summary>
    /// Returns true when the dummy moved left since the previous call, for example x 3 and then x
    /// 2. The first call after a reset only records the position. Every call updates lastPos.
    /// </summary>
    private bool isReturningDummyCollectAnimation()
    {
        var val = false;
        if (!lastPos.Equals(Vector3.zero))
        {
            val = lastPos.x > dummyCollectPos.position.x;
        }
        lastPos = dummyCollectPos.position;
            return val;
    }

    public override void DoAction()
    {
        base.DoAction();
        StartCoroutine(LogicChain());
    }

    public override void FinishAction()
    {
        base.FinishAction();
    }

    private void HandleOnWinGame()
    {
        myAnimator.SetTrigger(winTrigger);
    }
    public void OnEndLaunch()
    {
        FinishAction();
    }

    private IEnumerator LogicChain()
    {
        if (waitForStableBoardToStart)
        {
            while (!Singleton<Match3Manager>.Instance.logic.IsBoardStable)
            {
                yield return null;
            }
        }
        myAnimator.SetTrigger(launchTrigger);
    }
}
