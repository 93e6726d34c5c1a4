/*
 * Handles a colour bomb combined with a crystal bomb. Each tile of destroyColor that enters the
 * base class's trigger is shaken and marked. After effectOnTileDelay it is swapped for a crystal
 * bomb tile of the same colour, which detonates after a staggered delay. tilesToDestroyCount
 * counts conversions still running. The finish coroutine waits for collider scaling, then for the
 * count to reach zero before raising OnEffectFinished. The finish handler completes the
 * destruction of the owner and its swapped partner, turns the trigger off and requests sound 1.
 */
using System.Collections;
using UnityEngine;
using ElmeNex.Core.Utils;

public class SWDestroyEffect_ColorBombCrystalBomb : AbstractSWDestroyEffect_ColorBomb
{
    public float detonationDelay = 0.4f;
    public float steppedDestructionDelay = 0.15f;

    /// <summary>
    /// Raised per caught tile and lowered when its coroutine ends. The finish wait polls it each
    /// frame.
    /// </summary>
    int tilesToDestroyCount;

    protected override void OnTileEnteredColorBombTrigger(AbstractTile tile)
    {
        if (tile == ownerTile)
        {
            // The owner is made destructible once the trigger reaches it.
            ownerTile.isDestructible = true;
        }

        if (IsValidTarget(tile, destroyColor))
        {
            alreadyHitByEffectTile.Add(tile);

            vibrateSequences.Add(VibrateTargetTile(tile));
            SpawnAffectedTileGraphic(tile);

            tilesToDestroyCount += 1;
            tile.cantBeTarget = true;

            // The delay grows with the count at catch time. With 0.15 s steps the first three
            // catches get 0.15, 0.30 and 0.45 s, so they detonate in sequence.
            StartCoroutine(DelayedTileConversionAndDetonation(tile, steppedDestructionDelay * tilesToDestroyCount));
        }
    }

    protected override void OnColorBombDestroyEffectFinished(DestroyEffect sender)
    {
        base.OnColorBombDestroyEffectFinished(sender);

        if (ownerTile is TriggerTile)
        {
            ownerTile.isDestructible = true;
            (ownerTile as TriggerTile).FinishDestruction();
        }

        if (ownerTile.theOtherTileSwitched != null)
        {
            (ownerTile.theOtherTileSwitched as TriggerTile).FinishDestruction();
        }

        triggerListener.gameObject.SetActive(false);

        RequestSFX(1);
    }

    protected override bool IsValidTarget(AbstractTile tile, int destroyColor)
    {
        var tileToCheck = tile;
        // cantBeTarget is set on catch, so rejecting it here keeps a tile from being caught twice.
        return tileToCheck != null && tileToCheck.isDestructible && tileToCheck.tileColor == destroyColor && !tileToCheck.isDestroying && !tileToCheck.isBroken && !tileToCheck.cantBeTarget;
    }

    protected override void LaunchWaitForEffectFinish()
    {
        StartCoroutine(WaitForAllTilesDestroyedToDestroyEffect());
    }

    IEnumerator DelayedTileConversionAndDetonation(AbstractTile tile, float destructionDelay)
    {
        AbstractTile newTile = null;
        yield return new WaitForSeconds(effectOnTileDelay);

        if (tile != null && Match3Manager.IsInstanceValid
            && Match3Manager.Instance.ActiveBoard != null
            && Match3Manager.Instance.ActiveBoard.boardRenderer != null
            && tile.BoardPiece != null)
        {
            // The replacement sits at the caught tile's board position. It stays indestructible
            // and unaffected by gravity until the detonation step.
            newTile = Match3Manager.Instance.ActiveBoard.boardRenderer.SpawnSpecificTileAt(tile.BoardPiece.BoardPosition, (int)SerializableMatch3TileType.CrystalBomb, destroyColor);
            newTile.isDestructible = false;
            newTile.gravity.AffectsGravity = false;
            RaiseOnTriggerCreatedByDestroyEffect(newTile as TriggerTile);
            tile.DestroyGameObject();

            if (alreadyHitByEffectTile.Contains(tile))
            {
                alreadyHitByEffectTile.Remove(tile);
            }
        }

        // With the defaults, each crystal bomb goes off 0.4 s plus its stepped delay after
        // conversion.
        yield return new WaitForSeconds(detonationDelay + destructionDelay);

        if (newTile != null)
        {
            newTile.isDestructible = true;
            newTile.Destroy(true, true, true, true);
        }
        else
        {
            // Reached when conversion was skipped because the tile, its board piece or the board
            // was gone. The count below is still lowered.
            Debug.LogError("Alguien ha destruido un tile cuya destruccion tenia que ocurrir por la CB");
        }

        tilesToDestroyCount -= 1;
    }

    IEnumerator WaitForAllTilesDestroyedToDestroyEffect()
    {
        yield return new WaitForSeconds(colliderScaleDuration + colliderScaleDelay);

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
