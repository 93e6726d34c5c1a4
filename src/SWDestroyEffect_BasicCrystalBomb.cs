/*
 * Sends a trail to one target tile, which vibrates until the trail reaches it. On arrival, the
 * target's lock is removed, the tile is destroyed, and a copy of its model is pulled onto the
 * trail. The trail then flies on to a point beyond the target, where the trail and the copy are
 * destroyed. The hasAbsorbedTile flag links the flight to the vibration coroutine. The
 * layered-piece path only logs an error. Every path of the flight ends by asking the board logic
 * to check for a stable board.
 */
using System;
using System.Collections.Generic;
using ObnoNex.Utils;
using UnityEngine;
using ElmeNex;
using ElmeNex.Core.Utils;
using DG.Tweening;
using ObnoNex.Game.Match3Engine.GameFlow;
using System.Collections;
using ObnoNex.Game.Match3Engine;
using DebugG;

public class SWDestroyEffect_BasicCrystalBomb : AbstractSWDestroyEffect_CrystalBomb
{
    /// <summary>
    /// Seconds for each of the four shake steps in one vibration loop.
    /// </summary>
    public float vibrateTime = 0.02f;
    /// <summary>
    /// Radius of the random offset from the model's rest local position.
    /// </summary>
    public float shakeAmount = 0.05f;

    /// <summary>
    /// Seconds the copied model takes to reach the trail.
    /// </summary>
    public float attractTileDuration = 0.4f;
    public Ease firstStageEase;


    /// <summary>
    /// Copy of the absorbed tile's model. It is destroyed when the trail's second leg ends.
    /// </summary>
    private GameObject copiedTileGraphics;
    /// <summary>
    /// Set when the trail reaches its target and never cleared after Awake. VibrateCoroutine waits
    /// on it.
    /// </summary>
    private bool hasAbsorbedTile;
    private GameObject trail;

    protected override void Awake()
    {
        base.Awake();

        hasAbsorbedTile = false;
    }

    protected override IEnumerator MoveTrailAndDoLogic(AbstractTile oneOfTheTargets, GameObject oneOfTheTargetLocks, GameObject trail)
    {
        this.trail = trail;

        if (oneOfTheTargets != null)
        {
            StartCoroutine(VibrateCoroutine(oneOfTheTargets));

            // One frame passes before the trail is moved under the fx pool.
            yield return null;

            trail.transform.SetParent(Match3Manager.Instance.fxPool);

            yield return new WaitForSeconds(delayBeforeTravel);

            if (oneOfTheTargets != null)
            {
                // A point 10 units past the target, along the line from toInstantiatePosition
                // through it. For a spawn at (0,0,0) and a target at (3,4,0), the direction is
                // (0.6,0.8,0) and finalPos is (9,12,0).
                Vector3 finalPos = oneOfTheTargets.transform.position + (oneOfTheTargets.transform.position - toInstantiatePosition).normalized * 10f;
                // SetSpeedBased makes effectTravelSpeed a speed in units per second, not a
                // duration.
                Tweener tween = trail.transform.DOMove(oneOfTheTargets.transform.position, effectTravelSpeed).SetEase(firstStageEase).SetSpeedBased();
                yield return tween.WaitForCompletion();

                // The tile can be destroyed during the flight. In that case nothing is absorbed,
                // but the trail still flies its second leg.
                if (oneOfTheTargets != null)
                {
                    // DestroyImmediate removes the lock within this frame.
                    DestroyImmediate(oneOfTheTargetLocks);

                    hasAbsorbedTile = true;

                    StartCoroutine(AttractTileFromBoard(oneOfTheTargets));

                    RequestSFX(2);
                }

                // The second leg uses easeForTrail and runs whether or not a tile was absorbed.
                tween = trail.transform.DOMove(finalPos, effectTravelSpeed).SetEase(easeForTrail).SetSpeedBased();
                yield return tween.WaitForCompletion();

                if (copiedTileGraphics != null)
                {
                    Destroy(copiedTileGraphics);
                }
                if (trail != null)
                {
                    Destroy(trail);
                }
            }
            else if (trail != null)
            {
                Destroy(trail);
            }
        }
        else
        {
            yield return null;
        }

        // Reached on every path, including a null target.
        Match3Manager.Instance.logic.TryCheckStableBoard();
    }

    protected override IEnumerator MoveTrailAndDoLogicForLayeredPiece(AbstractBoardPiece oneOfTheTargets, GameObject oneOfThetargetLocks, GameObject trail)
    {
        yield return null;

        Debug.LogError("Not implemented override of method for this class");
    }

    private IEnumerator VibrateCoroutine(AbstractTile oneOfTheTargets)
    {
        Sequence vibrateSequence = VibrateTargetTile(oneOfTheTargets);


        // Vibration continues each frame until the absorb. Rewind then puts the model back at its
        // rest position before the sequence is killed.
        while (!hasAbsorbedTile)
        {
            yield return null;
        }

        vibrateSequence.Rewind();
        vibrateSequence.Kill();
    }

    private IEnumerator AttractTileFromBoard(AbstractTile toAbsorbTile)
    {

        // The model is copied before the tile is destroyed, so the visual outlives the tile.
        copiedTileGraphics = Instantiate(toAbsorbTile.tileModelTransform.gameObject);

        foreach (var c in copiedTileGraphics.GetComponentsInChildren<Transform>())
        {
            // Every child of the copy takes the trail's layer.
            c.gameObject.layer = trail.layer;
        }

        copiedTileGraphics.transform.SetParent(Match3Manager.Instance.fxPool);
        copiedTileGraphics.transform.position = toAbsorbTile.transform.position;

        //nao deixa o efeito de partiula de explosao spawnar
        var auxPiece = toAbsorbTile.BoardPiece as Match3BoardPiece;
        toAbsorbTile.tileGraphicController.NullifyDestroyRendererPrefab();
        // The board piece was captured above, before Destroy, and that captured piece is used for
        // the collateral hits.
        toAbsorbTile.Destroy(true, true, true, true);

        TryToColateralHitBlockers(auxPiece, toAbsorbTile);

        var beAbsorbedTween = copiedTileGraphics.transform.DOMove(trail.transform.position, attractTileDuration);

        while (!beAbsorbedTween.IsComplete())
        {
            yield return null;

            // Stops chasing if the tween, the copy or the trail has been destroyed first.
            if (beAbsorbedTween == null || copiedTileGraphics == null || trail == null)
            {
                break;
            }

            var tweenElapsedTime = beAbsorbedTween.Elapsed();

            // Each frame the tween is re-aimed from the copy's current position to the trail's
            // current position, over the time left. This lets the copy chase the moving trail and
            // still arrive on schedule. For example, with a 0.4 s duration and 0.1 s elapsed, 0.3
            // s remain.
            beAbsorbedTween.ChangeValues(copiedTileGraphics.transform.position, trail.transform.position, attractTileDuration - tweenElapsedTime);
        }

        if (copiedTileGraphics != null && trail != null)
        {
            // Once it arrives, the copy rides on the trail at zero offset until the second leg
            // ends.
            copiedTileGraphics.transform.SetParent(trail.transform);
            copiedTileGraphics.transform.localPosition = Vector3.zero;
        }
    }

    private Sequence VibrateTargetTile(AbstractTile tile)
    {
        float time = vibrateTime;
        Vector3 initialPosition = tile.tileModelTransform.localPosition;

        var sequence = DOTween.Sequence();
        // Four random offsets, each reached in vibrateTime, loop forever until killed. With the
        // default 0.02 s per step, one loop lasts 0.08 s.
        sequence.Append(tile.tileModelTransform.DOLocalMove(initialPosition + UnityEngine.Random.insideUnitSphere * shakeAmount, time));
        sequence.Append(tile.tileModelTransform.DOLocalMove(initialPosition + UnityEngine.Random.insideUnitSphere * shakeAmount, time));
        sequence.Append(tile.tileModelTransform.DOLocalMove(initialPosition + UnityEngine.Random.insideUnitSphere * shakeAmount, time));
        sequence.Append(tile.tileModelTransform.DOLocalMove(initialPosition + UnityEngine.Random.insideUnitSphere * shakeAmount, time));
        sequence.SetLoops(-1);
        sequence.Play();

        return sequence;
    }
}
