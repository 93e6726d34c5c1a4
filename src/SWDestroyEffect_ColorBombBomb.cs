/*
 * Handles a colour bomb combined with a bomb. Each tile of destroyColor that enters the base
 * class's trigger is shaken and marked. After effectOnTileDelay it is replaced by a time bomb
 * tile, which detonates after a staggered delay. tilesToDestroyCount tracks conversions still
 * running. The finish coroutine waits out the collider scaling, then waits for that count to reach
 * zero before raising OnEffectFinished. The finish handler completes the destruction of the owner
 * and its swapped partner, turns the trigger off and requests sound 1.
 */
using System.Collections;
using UnityEngine;
using ElmeNex.Core.Utils;

public class SWDestroyEffect_ColorBombBomb : AbstractSWDestroyEffect_ColorBomb
{
    public float detonationDelay = 0.4f;
    public float steppedDestructionDelay = 0.15f;

    /// <summary>
    /// Raised for each caught tile and lowered when that tile's coroutine ends. The finish wait
    /// checks it every frame.
    /// </summary>
    int tilesToDestroyCount;

    protected override void OnTileEnteredColorBombTrigger(AbstractTile tile)
    {
        if (tile == ownerTile)
        {
            // The owner becomes destructible as soon as the trigger reaches it.
            ownerTile.isDestructible = true;
        }

        if (IsValidTarget(tile, destroyColor))
        {
            alreadyHitByEffectTile.Add(tile);

            vibrateSequences.Add(VibrateTargetTile(tile));
            SpawnAffectedTileGraphic(tile);
            tilesToDestroyCount += 1;
            tile.cantBeTarget = true;

            // The delay uses the count at the moment of catching. With 0.15 s steps, three quick
            // catches get 0.15, 0.30 and 0.45 s and detonate one after another.
            StartCoroutine(DelayedTileConversionAndDetonation(tile, steppedDestructionDelay * tilesToDestroyCount));
        }
    }

    protected override void OnColorBombDestroyEffectFinished(DestroyEffect sender)
    {
        base.OnColorBombDestroyEffectFinished(sender);

        if (ownerTile is TriggerTile)
        {
            // The owner must be destructible for FinishDestruction. The swapped partner below is
            // treated as a TriggerTile whenever it is set.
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
        // Requiring !cantBeTarget, which is set on catch, stops the same tile from being caught
        // twice.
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
            newTile = Match3Manager.Instance.ActiveBoard.boardRenderer.SpawnSpecificTileAt(tile.BoardPiece.BoardPosition, (int)SerializableMatch3TileType.TimeBomb, destroyColor);
            (newTile as BombTile).spawnTimeBomb = false;
            // The replacement has spawnTimeBomb cleared. It stays indestructible and unaffected by
            // gravity until the detonation step below.
            newTile.isDestructible = false;
            newTile.gravity.AffectsGravity = false;
            RaiseOnTriggerCreatedByDestroyEffect(newTile as TriggerTile);
            tile.DestroyGameObject();

            if (alreadyHitByEffectTile.Contains(tile))
            {
                alreadyHitByEffectTile.Remove(tile);
            }
        }

        // With the defaults, a replacement goes off 0.4 s plus its stepped delay after conversion.
        // If conversion was skipped, newTile stays null and only the count is lowered.
        yield return new WaitForSeconds(detonationDelay + destructionDelay);

        if (newTile != null)
        {
            newTile.isDestructible = true;
            newTile.Destroy(true, true, true, true);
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
