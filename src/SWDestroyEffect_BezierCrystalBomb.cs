/*
 * Flies a trail to one target along a quadratic Bezier curve in perspective space. The trail
 * starts at the bomb's converted position, changes scale during the take-off, and pauses. It then
 * moves from where it is, through a control point at the perspective camera's first child, to the
 * target's position re-read each frame. Over the second half of the flight its scale returns to
 * the original. On arrival an impact effect spawns, the trail and its lock are destroyed, and the
 * destroy logic runs. The target vibrates until the shared wasDestroy flag is set. The tile and
 * layered-piece paths follow the same flow.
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

public class SWDestroyEffect_BezierCrystalBomb : AbstractSWDestroyEffect_CrystalBomb
{

    [Header("Custom Settings")]
    public int numberOfShots = 1;

    [Header("Take Off")]
    public float takeOffHeight = -1;
    public float takeOffTime = 0.5f;
    public Ease takeOffEase;

    [Header("Bezier")]
    public float rechargingPause = 0.5f;
    /// <summary>
    /// Seconds for the whole curve, because the curve timer grows by deltaTime / effectTravelTime.
    /// </summary>
    public float effectTravelTime = 1f;
    /// <summary>
    /// Maps the linear timer to the curve parameter.
    /// </summary>
    public AnimationCurve customEase;

    [Header("Target Settings")]
    public float vibrateTime = 0.02f;
    public float shakeAmount = 0.05f;

    /// <summary>
    /// Set on arrival and never cleared. VibrateCoroutine polls it.
    /// </summary>
    private bool wasDestroy;

    /// <summary>
    /// The trail's detached shadow. It follows the trail only in x and y.
    /// </summary>
    private Transform shadowTransform;

    protected override IEnumerator MoveTrailAndDoLogic(AbstractTile oneOfTheTargets, GameObject oneOfTheTargetLocks, GameObject trail)
    {
        if (oneOfTheTargets != null)
        {
            // The shadow is looked up under the trail's first child and reparented to this effect.
            // That keeps it alive when the trail is destroyed and leaves its own z unchanged.
            shadowTransform = trail.transform.GetChild(0).FindChild("Shadow");

            if (shadowTransform != null)
            {
                shadowTransform.SetParent(transform);
            }

            StartCoroutine(VibrateCoroutine(oneOfTheTargets));

            // The bomb's position is converted to perspective space, where the curve is computed.
            Vector3 initPosition = RenneZoUtils.Instance.OrtographicToPerspective(transform.position);

            trail.transform.position = initPosition;

            if (shadowTransform != null)
            {
                shadowTransform.position = initPosition;
            }

            // The scale is saved before take-off so the flight can bring it back.
            var originalScale = trail.transform.localScale;
            yield return StartCoroutine(MagnetTakeOff(trail));

            if (oneOfTheTargets != null)
            {
                // The curve starts from wherever the take-off left the trail.
                initPosition = trail.transform.position;
                // The Bezier control point, taken from the perspective camera's first child.
                var middlePosition = SWGame.Instance.perspectiveCamera.transform.GetChild(0).position;

                yield return new WaitForSeconds(rechargingPause);

                float timer = 0;
                float scaletimer = 0;

                var currentScale = trail.transform.localScale;

                // Ends once the timer passes 1 or the target is destroyed. At 60 fps with
                // effectTravelTime 1, this takes about 60 frames, and the last step can overshoot
                // 1 slightly.
                while (timer <= 1f && oneOfTheTargets != null)
                {
                    timer += Time.deltaTime * 1 / effectTravelTime;

                    // The end point is recomputed each frame, so the trail follows a target that
                    // moves.
                    trail.transform.position = Bezier(initPosition, middlePosition, 
                        RenneZoUtils.Instance.OrtographicToPerspective(oneOfTheTargets.transform.position), customEase.Evaluate(timer));

                    if (shadowTransform != null)
                    {
                        // The shadow tracks the trail in x and y but keeps its own z.
                        shadowTransform.position = new Vector3(trail.transform.position.x, trail.transform.position.y, shadowTransform.position.z);
                    }

                    if (timer >= 0.5f)
                    {
                        // Runs at twice the curve's rate, starting at timer 0.5, so the scale
                        // returns to the original near the end. With effectTravelTime 1, it gains
                        // 2×deltaTime per frame over the last 0.5 s.
                        scaletimer += Time.deltaTime * 1 / (effectTravelTime/2f);
                        trail.transform.localScale = Vector3.Lerp(currentScale, originalScale, scaletimer);
                    }

                    yield return null;
                }

                // Ends the target's vibration loop.
                wasDestroy = true;

                // The impact spawns where the trail ended, converted back to orthographic space.
                SpawnAndLaunchImpactEffect(RenneZoUtils.Instance.PerspectiveToOrtographic(trail.transform.position));
                GameObject.Destroy(trail);
                RequestSFX(2);


                if (oneOfTheTargetLocks != null)
                {
                    Destroy(oneOfTheTargetLocks);
                }

                if (oneOfTheTargets != null)
                {
                    // The board check below waits until the destroy logic has finished.
                    yield return StartCoroutine(DestroyLogic(oneOfTheTargets));
                }
            }
        }
        else
        {
            yield return null;
        }

        // Reached on every path, including a null target.
        Match3Manager.Instance.logic.TryCheckStableBoard();
    }

    /// <summary>
    /// Same flow as the tile path, for a layered board piece. The vibration runs only when the
    /// piece holds a tile, and it stops if that tile starts moving. The curve ends at the piece's
    /// transform, and DestroyLogicForLayeredPiece does the destruction.
    /// </summary>
    protected override IEnumerator MoveTrailAndDoLogicForLayeredPiece(AbstractBoardPiece oneOfTheTargets, GameObject oneOfTheTargetLocks, GameObject trail)
    {
        if (oneOfTheTargets != null)
        {
            shadowTransform = trail.transform.GetChild(0).FindChild("Shadow");

            if (shadowTransform != null)
            {
                shadowTransform.SetParent(transform);
            }

            if (oneOfTheTargets.Tile != null)
            {
                // cancelIfMove is true, so a tile that starts moving drops out of the vibration.
                StartCoroutine(VibrateCoroutine(oneOfTheTargets.Tile, true));
            }

            Vector3 initPosition = RenneZoUtils.Instance.OrtographicToPerspective(transform.position);

            trail.transform.position = initPosition;

            if (shadowTransform != null)
            {
                shadowTransform.position = initPosition;
            }

            var originalScale = trail.transform.localScale;

            yield return StartCoroutine(MagnetTakeOff(trail));

            if (oneOfTheTargets != null)
            {
                initPosition = trail.transform.position;
                var middlePosition = SWGame.Instance.perspectiveCamera.transform.GetChild(0).position;

                yield return new WaitForSeconds(rechargingPause);

                float timer = 0;
                float scaletimer = 0;

                var currentScale = trail.transform.localScale;

                while (timer <= 1f && oneOfTheTargets != null)
                {
                    timer += Time.deltaTime * 1 / effectTravelTime;

                    trail.transform.position = Bezier(initPosition, middlePosition,
                        RenneZoUtils.Instance.OrtographicToPerspective(oneOfTheTargets.transform.position), customEase.Evaluate(timer));

                    if (shadowTransform != null)
                    {
                        shadowTransform.position = new Vector3(trail.transform.position.x, trail.transform.position.y, shadowTransform.position.z);
                    }

                    if (timer >= 0.5f)
                    {
                        scaletimer += Time.deltaTime * 1 / (effectTravelTime / 2f);
                        trail.transform.localScale = Vector3.Lerp(currentScale, originalScale, scaletimer);
                    }

                    yield return null;
                }

                wasDestroy = true;

                SpawnAndLaunchImpactEffect(RenneZoUtils.Instance.PerspectiveToOrtographic(trail.transform.position));
                GameObject.Destroy(trail);
                RequestSFX(2);


                if (oneOfTheTargetLocks != null)
                {
                    Destroy(oneOfTheTargetLocks);
                }

                if (oneOfTheTargets != null)
                {
                    yield return StartCoroutine(DestroyLogicForLayeredPiece(oneOfTheTargets));
                }
            }
        }
        else
        {
            yield return null;
        }

        Match3Manager.Instance.logic.TryCheckStableBoard();
    }

    /// <summary>
    /// Quadratic Bezier: (1−t)²·p0 + 2(1−t)t·p1 + t²·p2. At t = 0.5, this gives 0.25·p0 + 0.5·p1 +
    /// 0.25·p2.
    /// </summary>
    private Vector3 Bezier(Vector3 p0, Vector3 p1, Vector3 p2, float time)
    {
        return Mathf.Pow(1f - time, 2f) * p0
                     + 2f * (1f - time) * time * p1
                     + Mathf.Pow(time, 2f) * p2;
    }


    private IEnumerator MagnetTakeOff(GameObject trail)
    {
        // Adds takeOffHeight to each axis of the current scale, tweened over takeOffTime.
        var scaleTo = new Vector3(trail.transform.localScale.x + takeOffHeight, trail.transform.localScale.y + takeOffHeight, trail.transform.localScale.z + takeOffHeight);
        var tween = trail.transform.DOScale(scaleTo, takeOffTime).SetEase(takeOffEase);
        yield return tween.WaitForCompletion();
    }

    private IEnumerator VibrateCoroutine(AbstractTile oneOfTheTargets, bool cancelIfMove = false)
    {
        Sequence vibrateSequence = VibrateTargetTile(oneOfTheTargets);


        // Polls every frame until arrival. With cancelIfMove set, a moving tile gets cantBeTarget
        // cleared and stops vibrating early.
        while (!wasDestroy)
        {
            yield return null;
            if (cancelIfMove && oneOfTheTargets.IsMoving)
            {
                oneOfTheTargets.cantBeTarget = false;
                break;
            }
        }

        // Rewind puts the model back at its rest position before the sequence is killed.
        vibrateSequence.Rewind();
        vibrateSequence.Kill();
    }

    private Sequence VibrateTargetTile(AbstractTile tile)
    {
        float time = vibrateTime;
        Vector3 initialPosition = tile.tileModelTransform.localPosition;

        var sequence = DOTween.Sequence();
        sequence.Append(tile.tileModelTransform.DOLocalMove(initialPosition + UnityEngine.Random.insideUnitSphere * shakeAmount, time));
        sequence.Append(tile.tileModelTransform.DOLocalMove(initialPosition + UnityEngine.Random.insideUnitSphere * shakeAmount, time));
        sequence.Append(tile.tileModelTransform.DOLocalMove(initialPosition + UnityEngine.Random.insideUnitSphere * shakeAmount, time));
        sequence.Append(tile.tileModelTransform.DOLocalMove(initialPosition + UnityEngine.Random.insideUnitSphere * shakeAmount, time));
        // -1 loops forever, so the sequence runs until VibrateCoroutine kills it.
        sequence.SetLoops(-1);
        sequence.Play();

        return sequence;
    }
}
