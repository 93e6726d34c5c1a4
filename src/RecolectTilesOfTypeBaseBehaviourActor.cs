/*
 * Collects board tiles into a character. When this actor's BaseBehaviour reports its action
 * disabled, the next DoAction gathers every tile matching toRecolectTilesData, flies each tile's
 * model toward targetAnimTransform and destroys the tile. LogicChain then waits until
 * travellingFakeTiles falls back to zero before finishing. Without a pending disable it finishes
 * one frame later. Collection happens at most once per instance, because the handler unsubscribes
 * itself.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.Game.Match3Engine.GameFlow;
using ObnoNex.Game.Match3Engine.Tiles;
using ObnoNex.Game.WorldRepresentation.Characters.Behaviours;
using UnityEngine;

[RequireComponent(typeof(BaseBehaviour))]
public class RecolectTilesOfTypeBaseBehaviourActor : AbstractBaseBehaviourActor 
{
    public List<SpecificSenderData> toRecolectTilesData;
    public float timeBetweenSteps = 0.15f;
    public bool isSteppedRecollection;
    public bool hasNormalDestruction;
    public AnimationCurve collectAnimCurve;
    public Transform targetAnimTransform;
    public float collectAnimSpeed = 10f;
    public GameObject fakeTilePrefab;
    public GameObject trailToFakeTail;
    public Vector3 trailOffset;


    private bool hasToCollect;
    /// <summary>
    /// Counts tile models still tweening. It is incremented for each launched model and decremented
    /// when its tween destroys that model.
    /// </summary>
    private int travellingFakeTiles;
    public System.Action OnRecollect;


    protected override void Awake() {
        base.Awake();
        travellingFakeTiles = 0;
        if (targetAnimTransform == null)
        {
            // Without a configured target, models fly to this actor's own position.
            targetAnimTransform = transform;
        }
        BaseBehaviour.OnActionDisabled += HandleOnActionDisabled;
    }

    void OnDestroy() {
        BaseBehaviour.OnActionDisabled -= HandleOnActionDisabled;
        StopAllCoroutines();
    }

    void HandleOnActionDisabled(AbstractBaseBehaviour obj) {
        // The event is static and fires for every behaviour, so only the owning one sets the flag.
        if (obj != baseBehaviour) return;
        hasToCollect = true;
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

    private IEnumerator LogicChain()
    {
        if (waitForStableBoardToStart)
        {
            while (!Singleton<Match3Manager>.Instance.logic.IsBoardStable)
            {
                yield return null;
            }
        }
        if (hasToCollect) {
            hasToCollect = false;
            // After unsubscribing, hasToCollect can never be set again, so later actions go
            // straight to finishing.
            BaseBehaviour.OnActionDisabled -= HandleOnActionDisabled;
            if (OnRecollect != null) OnRecollect();
            yield return StartCoroutine(RecollectTiles());
            while(travellingFakeTiles  >0) {
                yield return null;
            }
        }
        else {
            yield return null;
        }

        FinishAction();
    }

    private IEnumerator RecollectTiles() {
        List<AbstractTile> allTiles = Singleton<Match3Manager>.Instance.boardData.GetAllTilesInBoard();
        // A tile matching several entries of toRecolectTilesData is passed in again each time; the
        // second call finds it destroying and leaves it.
        foreach (AbstractTile tile in allTiles) {
            foreach (SpecificSenderData data in toRecolectTilesData) {
                if (data.isByColor) {
                    // Color entries with ifByColorOnlyNormals accept only tileType 0 of that
                    // color. Without the option, any type of that color counts.
                    if (data.ifByColorOnlyNormals) {
                        if (tile.tileType == 0 && tile.tileColor == data.specificColor) {
                            RecollectSpecificTile(tile);
                            // The pause follows every match, including tiles that
                            // RecollectSpecificTile skips as already destroying. For example, 8
                            // matches at 0.15 s take about 1.2 s.
                            if (isSteppedRecollection) {
                                yield return new WaitForSeconds(timeBetweenSteps);
                            }
                        }
                    }
                    else {
                        if (tile.tileColor == data.specificColor) {
                            RecollectSpecificTile(tile);
                            if (isSteppedRecollection) {
                                yield return new WaitForSeconds(timeBetweenSteps);
                            }
                        }
                    }

                }
                else {
                    if (tile.tileType == data.tileType) {
                        RecollectSpecificTile(tile);
                        if (isSteppedRecollection) {
                            yield return new WaitForSeconds(timeBetweenSteps);
                        }
                    }
                }
            }
        }
        yield return null;
    }

    private void RecollectSpecificTile(AbstractTile tile) {
        // Tiles already being destroyed are left alone, so no tile is launched twice.
        if (tile == null || tile.isDestroying) return;
        GameObject fakeTile = tile.tileModelTransform.gameObject;

        if (trailToFakeTail != null) {
            GameObject trail = Instantiate(trailToFakeTail);
            trail.transform.parent = fakeTile.transform;
            trail.transform.localPosition = trailOffset;
            trail.layer = fakeTile.layer;
        }

        // Maps the target from the world camera into the board camera's space: world to screen,
        // then screen to board world. The model keeps its own z so it moves in its own plane.
        Vector3 screenPoint = ElmeNex.Core.Utils.Singleton<SWGame>.Instance.worldMiddleGroundCamera.WorldToScreenPoint(targetAnimTransform.position);
        Vector3 workPoint = ElmeNex.Core.Utils.Singleton<Match3Manager>.Instance.gameCamera.ScreenToWorldPoint(screenPoint);
        workPoint.z = fakeTile.transform.position.z;

        TileGraphicsSortingMover mover = new TileGraphicsSortingMover(tile);
        // Moving the model to the TileFront layer and pushing its sort orders draws it above the
        // board while it flies.
        mover.ChangeSortingLayerOnSprites("TileFront");
        mover.ChangeSortingLayerOnMeshes("TileFront");
        mover.ChangeSortingLayerOnParticles("TileFront");
        
        mover.PushSortingOrdersOnSprites(5);
        mover.PushSortingOrdersOnMeshes(20);
        mover.PushSortingOrdersOnParticles(20);
        // Reparents the model under the effects pool so it no longer follows the tile's hierarchy
        // when the tile is destroyed below.
        fakeTile.transform.SetParent(Singleton<Match3Manager>.Instance.fxPool);
        travellingFakeTiles++;
        // The tween is speed-based, so collectAnimSpeed is in units per second. A model 5 units
        // away at speed 10 arrives in 0.5 s.
        fakeTile.transform.DOMove(workPoint, collectAnimSpeed).SetEase(collectAnimCurve).SetSpeedBased(true).OnStart(() => {
                if (fakeTile.transform.position.magnitude < 10) {
                   travellingFakeTiles--;
                   Destroy(fakeTile);
               }
        })
        .OnComplete(() => {
            travellingFakeTiles--;
            Destroy(fakeTile);
        });
        tile.tileGraphicController.NullifyTileRenderer();
        // hasNormalDestruction selects the tile's full Destroy path; otherwise only its GameObject
        // is removed.
        if (hasNormalDestruction) {
            tile.Destroy(true, true, true, true);
        }
        else {
            tile.DestroyGameObject();
        }
    }
}
