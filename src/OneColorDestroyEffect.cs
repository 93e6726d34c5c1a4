/*
 * Destroys tiles of the owner's color as an expanding trigger reaches them. InitAndLaunchEffect
 * centres the effect on the owner and starts LogicChain. LogicChain plays a sound, freezes gravity
 * on every matching tile, enables the trigger collider, spawns the visual and scales the trigger
 * up. Each valid tile the trigger touches vibrates, gets marked and counted, and is destroyed
 * after effectOnTileDelay. Once scaling time has passed and the count is back to zero, the effect
 * kills the vibrations, restores gravity and destroys itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using DG.Tweening;
public class OneColorDestroyEffect : SWDestroyEffect
{
    /// <summary>
    /// Seconds between a tile entering the trigger and its destruction.
    /// </summary>
    public float effectOnTileDelay = .6f;
    public GameObject graphicEffectPrefab;
    public GameObject affectedTileGraphicPrefab;
    public TilesTriggerListener triggerListener;
    public float colliderScaleDuration = .4f;

    public float vibrateTime = .02f;
    public float shakeAmount = 0.05f;
    protected List<Sequence> vibrateSequences;
    protected List<AbstractTile> toResetGravityTiles;
    protected List<Match3BoardPiece> toUnlockPieces;
    private int tilesToDestroyCount = 0;

    protected override void Awake()
    {
        base.Awake();
        vibrateSequences = new List<Sequence>();
        toResetGravityTiles = new List<AbstractTile>();
        toUnlockPieces = new List<Match3BoardPiece>();
        triggerListener.OnTileEntered = OnTileEnteredColorBombTrigger;
        OnEffectFinished = OnColorBombDestroyEffectFinished;
    }


    protected override void OnDestroy()
    {
        base.OnDestroy();
        triggerListener.OnTileEntered = null;
        OnEffectFinished = null;

        StopAllCoroutines();
    }
    
	protected void OnColorBombDestroyEffectFinished (DestroyEffect sender) {
        // The loops never end on their own, so each sequence is rewound first. This puts the tile
        // model back at its starting local position before the tween is killed.
        foreach (Sequence seq in vibrateSequences)
        {
            seq.Rewind();
            seq.Kill(false);
        }
        // Restores the gravity frozen in LoadPreAffectedTiles.
        ResetGravityToAllStoppedTiles();
        Destroy(gameObject);
	}

    protected void OnTileEnteredColorBombTrigger(AbstractTile tile){

        if(IsValidTarget(tile, destroyColor)){
            vibrateSequences.Add(VibrateTargetTile(tile));
            SpawnAffectedTileGraphic(tile);
            // Incremented here and decremented in DelayedTileDestruction; the finish coroutine
            // waits for it to reach zero.
            tilesToDestroyCount++;
            // IsValidTarget rejects cantBeTarget tiles, so a tile that re-enters the trigger is
            // not scheduled twice.
            tile.cantBeTarget = true;
            StartCoroutine(DelayedTileDestruction(tile));
        }
    }

    public override void InitAndLaunchEffect(AbstractTile owner, params object[] parameters)
    {
        ownerTile = owner;
        destroyColor = ownerTile.tileColor;
        transform.position = ownerTile.transform.position;
        transform.SetParent(Singleton<Match3Manager>.Instance.fxPool);
        Launch();
    }
 
    private void Launch()
    {
        StartCoroutine(LogicChain());
    }

    private IEnumerator LogicChain()
    {
        RequestSFX(0);
        LoadPreAffectedTiles();
        // The collider is enabled only after the matching tiles are frozen, so none of them fall
        // while waiting to be hit.
        triggerListener.GetComponent<Collider>().enabled = true;
        SpawnGraphicEffect();
        LaunchWaitForEffectFinish();
        // The trigger grows to 20 times unit scale. Clearing the callback on completion stops any
        // tile from being accepted after the growth ends.
        triggerListener.transform.DOScale(Vector3.one * 20, colliderScaleDuration).OnComplete(()=>triggerListener.OnTileEntered = null);
        yield return null;
    }

    private IEnumerator DelayedTileDestruction(AbstractTile tile){
        yield return new WaitForSeconds(effectOnTileDelay);
        // The tile may already be gone during the delay. The counter still drops, so the effect
        // cannot wait forever.
        if(tile != null)
        {
            if (tile.BoardPiece != null)
            {
                TryToColateralHitBlockers(tile.BoardPiece as Match3BoardPiece);
            }
            tile.Destroy(true, true, true, true);
            
        }
        tilesToDestroyCount--;
    }


    private void LoadPreAffectedTiles(){
        BoardData board = Singleton<Match3Manager>.Instance.boardData;
     
        for(int row = 0; row < board.numRows; row++){
            for(int col = 0; col < board.numColumns; col++){
                if(board[row, col] != null && board[row, col].Tile != null){
                    // Only tiles still under gravity are frozen and recorded, so
                    // ResetGravityToAllStoppedTiles re-enables exactly these.
                    if(IsValidTarget(board[row, col].Tile, destroyColor) && board[row, col].Tile.gravity.AffectsGravity){
                        board[row, col].Tile.gravity.AffectsGravity = false;
                        toResetGravityTiles.Add(board[row, col].Tile);
						// The same tiles are also added to the static tilesToCountOutOfMatch lists
						// of both cage panel types.
						CagePanel.tilesToCountOutOfMatch.Add(board[row, col].Tile);
						IrregularCagePanel.tilesToCountOutOfMatch.Add(board[row, col].Tile);
                    }

                }
            }
        }
    }
    private void ResetGravityToAllStoppedTiles(){
        foreach(AbstractTile tile in toResetGravityTiles)
        {
            if(tile != null && tile.gravity != null)
            {
                tile.gravity.AffectsGravity = true;
            }
        }
    }

    private void SpawnGraphicEffect(){
        GameObject effect = Instantiate(graphicEffectPrefab);
        effect.transform.SetParent(transform);
        effect.transform.localPosition = Vector3.zero;
    }

    private void SpawnAffectedTileGraphic(AbstractTile tile){
        GameObject affectedTileFX = Instantiate(affectedTileGraphicPrefab);
        affectedTileFX.transform.SetParent(tile.tileModelTransform);
        affectedTileFX.transform.localPosition = Vector3.zero;
    }

    private Sequence VibrateTargetTile(AbstractTile tile){
        float tempVibrateTime = vibrateTime;
        Vector3 startPosition = tile.tileModelTransform.localPosition;
        Sequence vibSequence = DOTween.Sequence();

        // Each of the four steps moves to a random point within shakeAmount of the start in
        // vibrateTime seconds. With the defaults, one loop lasts 0.08 s and repeats until killed.
        vibSequence.Append(tile.tileModelTransform.DOLocalMove(startPosition + Random.insideUnitSphere * shakeAmount, tempVibrateTime, false));
        vibSequence.Append(tile.tileModelTransform.DOLocalMove(startPosition + Random.insideUnitSphere * shakeAmount, tempVibrateTime, false));
        vibSequence.Append(tile.tileModelTransform.DOLocalMove(startPosition + Random.insideUnitSphere * shakeAmount, tempVibrateTime, false));
        vibSequence.Append(tile.tileModelTransform.DOLocalMove(startPosition + Random.insideUnitSphere * shakeAmount, tempVibrateTime, false));
        vibSequence.SetLoops(-1);
        vibSequence.Play();

        return vibSequence;
    }

    private void TryToColateralHitBlockers(Match3BoardPiece auxPiece)
    {
        if (auxPiece != null)
        {
            // Only even indices of neighbors are checked.
            for (int i = 0; i < auxPiece.neighbors.Length; i += 2)
            {
                if (auxPiece.neighbors[i] != null && auxPiece.neighbors[i].Tile != null && auxPiece.neighbors[i].Tile is BlockerTile)
                {
                    // A blocker neighbour is destroyed only if the hit piece holds no blocker
                    // itself and that neighbour has hasColateralHits.
                    if(auxPiece.Tile == null || !(auxPiece.Tile is BlockerTile)){
                        if (((BlockerTile)auxPiece.neighbors[i].Tile).hasColateralHits)
                        {
                            auxPiece.neighbors[i].Tile.Destroy(true, true, true, true);
                        }
                    }
                }
            }
        }
    }

    private bool IsValidTarget(AbstractTile tile, int destroyColor)
    {
        AbstractTile t = tile;
        // The destroyColor parameter shadows the field; callers pass the field.
        return (t != null && t.isDestructible && t.tileColor == destroyColor && !t.isDestroying && !t.isBroken && !t.cantBeTarget);
    }
    
    private void LaunchWaitForEffectFinish()
    {
        StartCoroutine(WaitForAllTilesDestroyedToDestroyEffect());
    }

    private IEnumerator WaitForAllTilesDestroyedToDestroyEffect()
    {
        // Waiting for colliderScaleDuration first lets every tile reached during the growth be
        // counted before the zero check.
        yield return new WaitForSeconds(colliderScaleDuration);
        while (tilesToDestroyCount > 0)
        {
            yield return null;
        }
        if (OnEffectFinished != null)
        {
            OnEffectFinished(this);
        }
    }
}
