/*
 * Runs a single bomb explosion. A trigger collider grows from the owner tile's board piece, and
 * each tile that qualifies when it enters is recorded, shaken and held against gravity until the
 * effect ends. InitAndLaunchEffect positions the effect and calls Launch. Launch freezes resting
 * neighbours, spawns the visual, breaks the owner gem and starts ScaleCollider. Once the spread
 * time plus delayAfterExplosionSpread has passed, ScaleCollider raises OnEffectFinished, which
 * Awake wires to OnBombDestroyEffectFinished. That handler restores gravity, destroys the
 * collected tiles, stops the shaking and destroys this object, using the same lists the enter and
 * exit callbacks fill.
 */
using DG.Tweening;
using ElmeNex.Core.Utils;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SWDestroyEffect_Bomb : SWDestroyEffect
{

    public TilesTriggerListener triggerListener;
    public GameObject graphicEffectPrefab;
    public GameObject affectedTileEffectPrefab;

    /// <summary>
    /// Seconds the trigger takes to reach full size. The effect finishes after this plus
    /// delayAfterExplosionSpread, which is 0.2 + 0.2 = 0.4 s with the defaults.
    /// </summary>
    public float explosionSpreadTime = 0.2f;
    public float delayAfterExplosionSpread = 0.2f;
    /// <summary>
    /// The trigger's target scale on each axis is 2 × this value × the tile distance. A value of 1
    /// gives twice one tile distance, and 2 gives four times.
    /// </summary>
    public int numNeighborLayersToExplode = 1;

    /// <summary>
    /// Length of each of the four moves in one shake loop. It also caps the random delay before a
    /// tile starts shaking at twice this value.
    /// </summary>
    public float vibrateIterationDuration = 0.02f;
    public float vibrateIterationOffset = 0.05f;
    public float shakeAmount = 0.05f;

    /// <summary>
    /// Tiles caught by the blast. They are not destroyed on entry but all together when the effect
    /// finishes.
    /// </summary>
    List<AbstractTile> tilesToDestroy;
    /// <summary>
    /// Looping shake tweens started on caught tiles, rewound and killed at the finish.
    /// </summary>
    List<Sequence> vibrationSequences;
    /// <summary>
    /// Tiles whose gravity this effect switched off. Exit callbacks or the finish handler switch it
    /// back on.
    /// </summary>
    List<AbstractTile> toResetGravityTiles;

    protected override void Awake()
    {
        base.Awake();

        tilesToDestroy = new List<AbstractTile>();
        vibrationSequences = new List<Sequence>();
        toResetGravityTiles = new List<AbstractTile>();

        // Callbacks are wired here, so triggerListener must be assigned before Awake runs.
        // OnDestroy unhooks them again.
        triggerListener.OnTileEntered = OnTileEnteredBombTrigger;
        triggerListener.OnTileExit = OnTileExitBombTrigger;
        OnEffectFinished = OnBombDestroyEffectFinished;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        triggerListener.OnTileEntered = null;
        triggerListener.OnTileExit = null;
        OnEffectFinished = null;
        // Stops any pending VibrateDelayer or ScaleCollider coroutine on this object.
        StopAllCoroutines();
    }

    public override void InitAndLaunchEffect(AbstractTile owner, params object[] parameters)
    {
        ownerTile = owner;

        destroyColor = ownerTile.tileColor;
        transform.position = ownerTile.BoardPiece.transform.position;

        //La siguiente linea era un bug porque cuando acababa la animacion de la explosion de esta bomba affectaba a los tiles del board
        //un parche porque no se que efectos puede tener en otros momentos
        if (Match3Manager.IsInstanceValid && Match3Manager.Instance.fxPool != null)
        {
            transform.SetParent(Match3Manager.Instance.fxPool);
        }

        Launch();
    }

    /// <summary>
    /// Runs when a tile enters the growing trigger. A tile is taken at most once. It is rejected if
    /// it is the owner, a TimeBombTile, not destructible, already destroying, off camera, on
    /// another board, or already in alreadyHitByEffectTile.
    /// </summary>
    private void OnTileEnteredBombTrigger(AbstractTile tile)
    {
        if (tile.isDestructible && !tile.isDestroying
            && !(tile is TimeBombTile)
            && !tilesToDestroy.Contains(tile)
            && !tile.outOfCamera
            && tile.board == Match3Manager.Instance.boardData
            && ownerTile != tile
            && !alreadyHitByEffectTile.Contains(tile))
        {
            // The owner must be a TriggerTile here. The partner swapped with a combined-trigger
            // owner, and Dropper-family tiles, are left alone and are not marked as hit.
            if (((ownerTile as TriggerTile).isTriggerCombined && ownerTile.theOtherTileSwitched == tile)
                || Match3Manager.Instance.tileTypeAsset.GetTileFamily(tile.tileType) == "Dropper")
            {
                return;
            }

            // Marking the tile before anything else makes repeated entries of the same tile fail
            // the check above. DestroyAffectedTiles removes the mark again.
            alreadyHitByEffectTile.Add(tile);

            tilesToDestroy.Add(tile);
            SpawnAffectedTileGraphicEffect(tile);
            // Each tile starts shaking after its own random delay, so caught tiles do not move in
            // step.
            StartCoroutine(VibrateDelayer(tile));
            // A caught trigger tile takes this bomb's destroyColor before it is destroyed at the
            // finish.
            if (tile.isTrigger)
            {
                (tile as TriggerTile).destroyColor = destroyColor;
            }

            // A falling tile keeps its gravity. A resting one is frozen, flagged cantBeTarget and
            // listed so gravity comes back on exit or at the finish.
            if (tile != null && tile.gravity.AffectsGravity)
            {
                tile.cantBeTarget = true;
                tile.gravity.AffectsGravity = false;
                if (!toResetGravityTiles.Contains(tile))
                    toResetGravityTiles.Add(tile);
            }
        }
    }

    /// <summary>
    /// A tile leaving the trigger gets its gravity back and leaves the reset list. Unlisted tiles
    /// are ignored, and the tile stays in tilesToDestroy either way.
    /// </summary>
    private void OnTileExitBombTrigger(AbstractTile tile)
    {
        if (toResetGravityTiles.Contains(tile))
        {
            if (tile != null && tile.gravity != null)
            {
                tile.gravity.AffectsGravity = true;
            }
            toResetGravityTiles.Remove(tile);
        }
    }

    /// <summary>
    /// Finish order matters. The owner completes its own destruction unless it is a combined
    /// trigger. Frozen tiles regain gravity before caught tiles are destroyed. Then shaking stops
    /// and this object is removed.
    /// </summary>
    private void OnBombDestroyEffectFinished(DestroyEffect sender)
    {
        if (!(ownerTile as TriggerTile).isTriggerCombined)
        {
            (ownerTile as TriggerTile).FinishDestruction();
        }

        ResetGravityToAllStoppedTiles();
        RequestSFX(1);
        DestroyAffectedTiles();
        StopAllVibration();

        Destroy(gameObject);
    }

    private void Launch()
    {
        // Neighbours are frozen before the trigger starts growing, so tiles resting beside the
        // bomb stay in place for the whole explosion.
        LoadPreAffectedTiles();
        SpawnGraphicEffect();
        ownerTile.BreakGem(false);
        RequestSFX(0);
        StartCoroutine(ScaleCollider());
    }

    private IEnumerator ScaleCollider()
    {
        var horizTileSize = Match3BoardRenderer.horizTileDistance;
        var vertTileSize = Match3BoardRenderer.vertTileDistance;
        // For example, with tile distances of 1 and 1 and numNeighborLayersToExplode 1, the
        // listener tweens to scale (2, 2, 1).
        var finalScaleSize = new Vector3(horizTileSize * numNeighborLayersToExplode * 2, vertTileSize * numNeighborLayersToExplode * 2, 1f);
        triggerListener.transform.DOScale(finalScaleSize, explosionSpreadTime);

        // The scale tween and this wait run side by side. The extra delay keeps the trigger at
        // full size for a while before finishing.
        yield return new WaitForSeconds(explosionSpreadTime + delayAfterExplosionSpread);

        if (OnEffectFinished != null)
        {
            OnEffectFinished(this);
        }
    }

    /// <summary>
    /// Checks all eight neighbour slots of the owner's board piece. Each occupied slot whose tile
    /// is not moving and still uses gravity is frozen and listed.
    /// </summary>
    private void LoadPreAffectedTiles()
    {
        Match3BoardPiece boardPiece = ownerTile.BoardPiece as Match3BoardPiece;
        for (int i = 0; i < 8; ++i)
        {
            if (boardPiece.neighbors[i] != null && boardPiece.neighbors[i].Tile != null && !boardPiece.neighbors[i].Tile.IsMoving
                && boardPiece.neighbors[i].Tile.gravity.AffectsGravity)
            {
                boardPiece.neighbors[i].Tile.gravity.AffectsGravity = false;
                toResetGravityTiles.Add(boardPiece.neighbors[i].Tile);
            }
        }
    }

    private void ResetGravityToAllStoppedTiles()
    {
        foreach (var tile in toResetGravityTiles)
        {
            if (tile != null && tile.gravity != null)
            {
                tile.gravity.AffectsGravity = true;
            }
        }
        toResetGravityTiles.Clear();
    }

    /// <summary>
    /// Tiles that became null, started destroying elsewhere or stopped being destructible are not
    /// destroyed here. Every entry is still removed from alreadyHitByEffectTile.
    /// </summary>
    private void DestroyAffectedTiles()
    {
        for (int j = 0; j < tilesToDestroy.Count; ++j)
        {
            var t = tilesToDestroy[j];
            if (t != null && !t.isDestroying && t.isDestructible)
            {
                t.Destroy(true, true, true, true);
            }

            if(alreadyHitByEffectTile.Contains(t))
            {
                alreadyHitByEffectTile.Remove(t);
            }
        }
        tilesToDestroy.Clear();
    }

    /// <summary>
    /// Rewind puts each tile model back at its first tween's start position before Kill ends the
    /// endless loop. Null entries come from tiles that were gone when their shake was due.
    /// </summary>
    private void StopAllVibration()
    {
        foreach (var vibration in vibrationSequences)
        {
            if (vibration != null)
            {
                vibration.Rewind();
                vibration.Kill();
            }
        }
    }

    private void SpawnGraphicEffect()
    {
        GameObject graphicEffectInstance = Instantiate(graphicEffectPrefab);
        graphicEffectInstance.transform.SetParent(transform);
        graphicEffectInstance.transform.localPosition = Vector3.zero;
    }

    private void SpawnAffectedTileGraphicEffect(AbstractTile tile)
    {
        GameObject affectedTileEffectInstance = Instantiate(affectedTileEffectPrefab);
        affectedTileEffectInstance.transform.SetParent(tile.tileModelTransform);
        affectedTileEffectInstance.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Waits between 0 and 2 × vibrateIterationDuration seconds (0 to 0.04 s by default) before
    /// starting and recording the shake.
    /// </summary>
    private IEnumerator VibrateDelayer(AbstractTile tile)
    {
        yield return new WaitForSeconds(Random.Range(0.0f, vibrateIterationDuration * 2));
        vibrationSequences.Add(VibrateTargetTile(tile));
    }

    /// <summary>
    /// Builds an endless loop of four moves to random points within shakeAmount of the model's
    /// current local position. Each move lasts vibrateIterationDuration, so one loop takes 0.08 s
    /// by default.
    /// </summary>
    private Sequence VibrateTargetTile(AbstractTile tile)
    {
        if (tile == null)
            return null;

        float duration = vibrateIterationDuration;
        Vector3 initialPosition = tile.tileModelTransform.localPosition;

        Sequence vibrateSequence = DOTween.Sequence();
        vibrateSequence.Append(tile.tileModelTransform.DOLocalMove(initialPosition + (Random.insideUnitSphere * shakeAmount), duration));
        vibrateSequence.Append(tile.tileModelTransform.DOLocalMove(initialPosition + (Random.insideUnitSphere * shakeAmount), duration));
        vibrateSequence.Append(tile.tileModelTransform.DOLocalMove(initialPosition + (Random.insideUnitSphere * shakeAmount), duration));
        vibrateSequence.Append(tile.tileModelTransform.DOLocalMove(initialPosition + (Random.insideUnitSphere * shakeAmount), duration));
        vibrateSequence.SetLoops(-1);
        vibrateSequence.Play();

        return vibrateSequence;
    }
}
