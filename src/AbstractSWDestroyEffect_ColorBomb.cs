/*
 * Drives a color-bomb style destroy effect: it freezes matching tiles, plays a charge-up stage on
 * the owner tile, then grows a trigger collider that reports each tile it touches to a subclass.
 * InitAndLaunchEffect picks the target color and starts LogicChain, which runs the first stage for
 * firstStageDuration and then hands over to the abstract hooks. OnColorBombDestroyEffectFinished
 * undoes the freezes and locks recorded during the run and destroys the effect object. Subclasses
 * supply target rules, per-tile handling and the moment the effect ends, and use the shared
 * vibrate, blocker and graphic helpers.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using ElmeNex.Core.Utils;
using UnityEngine;

public abstract class AbstractSWDestroyEffect_ColorBomb : SWDestroyEffect
{
    [SerializeField]
    public float effectOnTileDelay = 0.6f;
    [SerializeField]
    public float colliderScaleSize = 20f;
    [SerializeField]
    public float colliderScaleDuration = 0.4f;
    [SerializeField]
    public float vibrateTime = 0.02f;
    [SerializeField]
    public float shakeAmount = 0.05f;
    [SerializeField]
    public GameObject absorbingEnergyParticlesPrefab;
    [SerializeField]
    public GameObject explosionParticlesPrefab;
    [SerializeField]
    public GameObject graphicEffectPrefab;
    [SerializeField]
    public GameObject affectedTileGraphicPrefab;
    [SerializeField]
    public TilesTriggerListener triggerListener;
    [SerializeField]
    public bool blocksTilesGravity;
    [SerializeField]
    public bool vibratesCB = true;
    [SerializeField]
    public float firstStageDuration = 1f;
    [SerializeField]
    public float colliderScaleDelay;
    [HideInInspector]
    public bool sendGraphicEffectToFXPool;
    [HideInInspector]
    public bool launchGraphicEffectEarly;
    [HideInInspector]
    public float graphicLaunchDelay;

    /// <summary>
    /// Sequences the finish handler rewinds and kills; the owner's own shake is held separately in
    /// vibrateSequence.
    /// </summary>
    protected List<Sequence> vibrateSequences;

    /// <summary>
    /// Length of the absorbing particle system, read from the prefab at init; it stays 0 when the
    /// prefab or its ParticleSystem is absent.
    /// </summary>
    private float absorbDuration;
    private Sequence vibrateSequence;
    /// <summary>
    /// Owner position captured at init, used to place particles if ownerTile is null by the time
    /// they spawn.
    /// </summary>
    private Vector3 originOwnerTilePos;
    /// <summary>
    /// Pieces whose AllowTileFalling this effect switched off, so the finish handler re-enables
    /// only those and not pieces locked by something else.
    /// </summary>
    private List<Match3BoardPiece> piecesAllowLocked;

    /// <summary>
    /// Tiles whose gravity this effect turned off; ResetGravityToAllStoppedTiles turns them back on
    /// and empties the list.
    /// </summary>
    protected List<AbstractTile> toResetGravityTiles;
    protected List<Match3BoardPiece> toUnlockPieces;


    protected override void Awake()
    {
        base.Awake();
        vibrateSequences = new List<Sequence>();

        toResetGravityTiles = new List<AbstractTile>();
        toUnlockPieces = new List<Match3BoardPiece>();
        piecesAllowLocked = new List<Match3BoardPiece>();

        // Tiles entering the growing collider are routed to the subclass, and the finish event is
        // routed to the cleanup handler.
        triggerListener.OnTileEntered = OnTileEnteredColorBombTrigger;
        OnEffectFinished = OnColorBombDestroyEffectFinished;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Both delegates are cleared so neither the listener nor the finish event can call back
        // into a destroyed object, and pending coroutines are stopped.
        triggerListener.OnTileEntered = null;
        OnEffectFinished = null;
        StopAllCoroutines();
    }

    /// <summary>
    /// Cleanup run once the subclass reports the effect finished: stops the stored shakes,
    /// re-allows falling on locked pieces, restores gravity and destroys the effect object.
    /// </summary>
    protected virtual void OnColorBombDestroyEffectFinished(DestroyEffect sender)
    {
        foreach (var sequence in vibrateSequences)
        {
            // Rewind returns each tween to its start state, putting the shaken tile back in place
            // before Kill discards the sequence.
            sequence.Rewind();
            sequence.Kill();
        }

        if(blocksTilesGravity)
        {
            foreach(var piece in piecesAllowLocked)
            {
                piece.AllowTileFalling = true;
            }
        }

       
        // Must run before Destroy, because the list lives on this object.
        ResetGravityToAllStoppedTiles();

        // Children still parented here, such as a graphic effect not sent to the FX pool, go with
        // this object.
        Destroy(gameObject);

    }

    /// <summary>
    /// Static, so listeners receive trigger tiles created by any color-bomb effect instance.
    /// </summary>
    public static event System.Action<TriggerTile> OnTriggerCreatedByDestroyEffect;

    /// <summary>
    /// Marks the owner indestructible so it survives the charge-up stage, stores the target color,
    /// places the effect on the owner and starts the chain; a null owner only logs and the chain
    /// still launches.
    /// </summary>
    public override void InitAndLaunchEffect(AbstractTile owner, params object[] parameters)
    {
        if(owner != null)
        {

            ownerTile = owner;
            ownerTile.isDestructible = false;
            originOwnerTilePos = ownerTile.transform.position;

            // A first parameter of true takes the owner's own tile color; anything else reads
            // destroyColor from the owner as a TriggerTile, leaving destroyColor unset and logging
            // if it is not one.
            if (parameters != null && parameters.Length > 0 && parameters[0] is bool && (bool)parameters[0])
            {
                this.destroyColor = ownerTile.tileColor;
            }
            else
            {

                TriggerTile triggerTile = ownerTile as TriggerTile;

                if (triggerTile == null)
                {
                    Debug.LogError("[AbstractSWDestroyEffect_ColorBomb] - InitAndLaunchEffect: The owner is not a TriggerTile");
                }
                else
                {
                    this.destroyColor = triggerTile.destroyColor;
                }

            }

            transform.position = ownerTile.transform.position;


        }
        else
        {
            Debug.LogError("[AbstractSWDestroyEffect_ColorBomb] - InitAndLaunchEffect: The owner is NULL!");
        }

        // Parenting under the manager's FX pool keeps the effect alive independently of the owner
        // tile.
        if (Singleton<Match3Manager>.IsInstanceValid)
        {
            transform.SetParent(Singleton<Match3Manager>.Instance.fxPool);
        }
        else
        {
            Debug.LogError("[AbstractSWDestroyEffect_ColorBomb] - InitAndLaunchEffect: Match3Manager.Instance is NULL");
        }


        if (absorbingEnergyParticlesPrefab != null)
        {

            ParticleSystem ps = absorbingEnergyParticlesPrefab.GetComponent<ParticleSystem>();

            if (ps != null)
            {
                absorbDuration = ps.duration;
            }
            else
            {
                Debug.LogError("[AbstractSWDestroyEffect_ColorBomb] - InitAndLaunchEffect: Unable to get the ParticleSystem");
            }


        }

        Launch();
    }

    private void Launch()
    {
        StartCoroutine(LogicChain());
    }

    /// <summary>
    /// Order matters: targets are frozen before anything visible happens, the owner is only
    /// finished after the first stage, and the collider is enabled only after the owner and swapped
    /// tile are dealt with.
    /// </summary>
    private IEnumerator LogicChain()
    {

        RequestSFX(0);

        LoadPreAffectedTiles();

        if (launchGraphicEffectEarly)
        {
            SpawnGraphicEffect();
        }

        if (vibratesCB)
        {
            vibrateSequence = VibrateTargetTile(ownerTile);
        }

        StartCoroutine(SpawnAndLaunchAnimation());

        // With the default 1 second, the shake and particles run for one second before tiles start
        // being hit.
        yield return new WaitForSeconds(firstStageDuration);


        // Locks falling on every non-empty piece that still allows it, so the board does not
        // refill while the collider sweeps.
        if(blocksTilesGravity)
        {
            Singleton<Match3Manager>.Instance.boardData.ApplyActionToAll((boardPiece) => {
                if(!boardPiece.IsEmpty && (boardPiece as Match3BoardPiece).AllowTileFalling)
                {
                    piecesAllowLocked.Add((boardPiece as Match3BoardPiece));
                    (boardPiece as Match3BoardPiece).AllowTileFalling = false;
                }
            });
        }


        // The owner becomes destructible again only now, just before FinishDestruction.
        if (ownerTile is TriggerTile)
        {
            ownerTile.isDestructible = true;

            (ownerTile as TriggerTile).FinishDestruction();
        }



        // A tile swapped with the owner is finished too: trigger tiles through FinishDestruction,
        // other tiles through Destroy.
        if (ownerTile.theOtherTileSwitched != null)
            {

                if(ownerTile.theOtherTileSwitched.isTrigger)
            {
               (ownerTile.theOtherTileSwitched as TriggerTile).FinishDestruction();
            }
            else
            {
                ownerTile.theOtherTileSwitched.Destroy(true, true, true, true);
            }
        }



        // Rewound here only when vibrateSequence was created; with vibratesCB off it is never
        // assigned.
        if (vibrateSequence != null)
        {
            vibrateSequence.Rewind();
            vibrateSequence.Kill();
        }

        // The collider starts disabled and is switched on here, so no tile is reported during the
        // first stage.
        triggerListener.GetComponent<Collider>().enabled = true;

        if (!launchGraphicEffectEarly)
        {
            SpawnGraphicEffect();
        }
        LaunchWaitForEffectFinish();

        // The collider scales to 20 times its size over 0.4 seconds by default, after
        // colliderScaleDelay; on completion the callback is cleared so tiles entering later are
        // ignored.
        triggerListener.transform.DOScale(Vector3.one * colliderScaleSize, colliderScaleDuration).SetDelay(colliderScaleDelay).OnComplete(() => {
            triggerListener.OnTileEntered = null;
        });


        yield return null;
    }

    /// <summary>
    /// Full board scan; only valid targets that still affect gravity are frozen (until the effect
    /// finishes) and added to the cage panels' out-of-match counts.
    /// </summary>
    private void LoadPreAffectedTiles()
    {
        BoardData boardData = Singleton<Match3Manager>.Instance.boardData;

        for (int row = 0; row < boardData.numRows; row++)
        {
            for (int column = 0; column < boardData.numColumns; column++)
            {
                if (boardData[row, column] != null && boardData[row, column].Tile != null)
                {
                    // Tiles whose gravity is already off are skipped, so a tile frozen by another
                    // effect is not later re-enabled by this one.
                    if (IsValidTarget(boardData[row, column].Tile, destroyColor) && boardData[row, column].Tile.gravity.AffectsGravity)
                    {
                        boardData[row, column].Tile.gravity.AffectsGravity = false;
                        toResetGravityTiles.Add(boardData[row, column].Tile);

                        CagePanel.tilesToCountOutOfMatch.Add(boardData[row, column].Tile);
                        IrregularCagePanel.tilesToCountOutOfMatch.Add(boardData[row, column].Tile);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Null tiles or tiles without a gravity component are skipped, since they may have been
    /// destroyed during the effect.
    /// </summary>
    private void ResetGravityToAllStoppedTiles()
    {
        foreach (AbstractTile tile in toResetGravityTiles)
        {
            if ((tile != null) && tile.gravity != null)
            {

                tile.gravity.AffectsGravity = true;
            }

        }
        toResetGravityTiles.Clear();
    }

    /// <summary>
    /// Subclass hooks: per-tile reaction to the collider, the color rule used for freezing, and the
    /// wait that must eventually raise OnEffectFinished.
    /// </summary>
    protected abstract void OnTileEnteredColorBombTrigger(AbstractTile tile);
    protected abstract bool IsValidTarget(AbstractTile tile, int destroyColor);
    protected abstract void LaunchWaitForEffectFinish();


    /// <summary>
    /// Absorb particles follow the owner tile and live for absorbDuration; the explosion spawns
    /// once that time has passed, so with absorbDuration 0 it appears almost at once.
    /// </summary>
    private IEnumerator SpawnAndLaunchAnimation()
    {

        if (absorbingEnergyParticlesPrefab != null)
        {
            GameObject absorbParticles = GameObject.Instantiate(absorbingEnergyParticlesPrefab) as GameObject;

            if (ownerTile != null)
            {
                absorbParticles.transform.position = ownerTile.transform.position;
            }
            else
            {
                absorbParticles.transform.position = originOwnerTilePos;
            }

            absorbParticles.transform.SetParent(transform);

            // One frame under the effect, then the particles move onto the owner's model so they
            // shake with it.
            yield return null;

            absorbParticles.transform.SetParent(ownerTile.tileModelTransform);
            Destroy(absorbParticles, absorbDuration);


        }

        if (explosionParticlesPrefab != null)
        {

            yield return new WaitForSeconds(absorbDuration);
            GameObject releaseParticles = GameObject.Instantiate(explosionParticlesPrefab) as GameObject;

            if (ownerTile != null)
            {
                releaseParticles.transform.position = ownerTile.transform.position;
            }
            else
            {
                releaseParticles.transform.position = originOwnerTilePos;
            }

            // Placed in the FX pool so the explosion outlives this effect; it is removed after 5
            // seconds.
            releaseParticles.transform.SetParent(Singleton<Match3Manager>.Instance.fxPool);
            Destroy(releaseParticles, 5);


        }
    }

    private void SpawnGraphicEffect()
    {
        StartCoroutine(DelayedSpawnGraphicEffect());
    }

    /// <summary>
    /// Spawns after graphicLaunchDelay, centered on the effect.
    /// </summary>
    private IEnumerator DelayedSpawnGraphicEffect()
    {
        yield return new WaitForSeconds(graphicLaunchDelay);

        GameObject graphicEffect = GameObject.Instantiate(graphicEffectPrefab) as GameObject;
        graphicEffect.transform.SetParent(transform);
        graphicEffect.transform.localPosition = Vector3.zero;

        // SetParent keeps the world position, so the graphic stays put but no longer dies with
        // this effect.
        if (sendGraphicEffectToFXPool)
        {
            graphicEffect.transform.SetParent(Singleton<Match3Manager>.Instance.fxPool);
        }
        Destroy(graphicEffect, 5);
    }


    /// <summary>
    /// Does nothing without a prefab; the graphic gets no timer here and lives as a child of the
    /// tile's model.
    /// </summary>
    protected void SpawnAffectedTileGraphic(AbstractTile tile)
    {
        if (affectedTileGraphicPrefab == null)
        {
            return;
        }

        GameObject graphic = GameObject.Instantiate(affectedTileGraphicPrefab) as GameObject;
        graphic.transform.SetParent(tile.tileModelTransform);
        graphic.transform.localPosition = Vector3.zero;
    }



    /// <summary>
    /// Each step moves the model to a random point within shakeAmount of its starting local
    /// position; four steps of vibrateTime 0.02 make one 0.08 second loop.
    /// </summary>
    protected Sequence VibrateTargetTile(AbstractTile tile)
    {
        float duration = (vibrateTime);
        Vector3 originPosition = tile.tileModelTransform.localPosition;

        Sequence seq = DOTween.Sequence();
        seq.Append(tile.tileModelTransform.DOLocalMove(originPosition + UnityEngine.Random.insideUnitSphere * shakeAmount, duration));
        seq.Append(tile.tileModelTransform.DOLocalMove(originPosition + UnityEngine.Random.insideUnitSphere * shakeAmount, duration));
        seq.Append(tile.tileModelTransform.DOLocalMove(originPosition + UnityEngine.Random.insideUnitSphere * shakeAmount, duration));
        seq.Append(tile.tileModelTransform.DOLocalMove(originPosition + UnityEngine.Random.insideUnitSphere * shakeAmount, duration));
        // Infinite looping, so the caller must keep the sequence and kill it.
        seq.SetLoops(-1);
        seq.Play();

        return seq;
    }

    /// <summary>
    /// Destroys blocker neighbors that accept collateral hits, unless the piece's own tile is a
    /// blocker.
    /// </summary>
    protected void TryToColateralHitBlockers(Match3BoardPiece auxPiece)
    {
        if (auxPiece != null)
        {

            // Steps by 2, so only every other neighbor entry, indices 0, 2, 4 and so on, is
            // checked.
            for (int index = 0; index < auxPiece.neighbors.Length; index = index + 2)
            {
                if (auxPiece.neighbors[index] != null && auxPiece.neighbors[index].Tile != null && auxPiece.neighbors[index].Tile is BlockerTile)
                {
                    if (auxPiece.Tile != null && auxPiece.Tile is BlockerTile)
                    { }
                    else
                    {
                        if ((auxPiece.neighbors[index].Tile as BlockerTile).hasColateralHits)
                        {
                            auxPiece.neighbors[index].Tile.Destroy(true, true, true, true);
                        }
                    }

                }
            }
        }
    }

    /// <summary>
    /// Null check avoids invoking the static event with no subscribers.
    /// </summary>
    protected void RaiseOnTriggerCreatedByDestroyEffect(TriggerTile newTile)
    {
        if(OnTriggerCreatedByDestroyEffect != null)
        {
            OnTriggerCreatedByDestroyEffect(newTile);
        }
    }
}
