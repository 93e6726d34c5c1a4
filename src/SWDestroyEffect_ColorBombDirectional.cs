/*
 * Handles a colour bomb combined with a directional bomb. Each tile of destroyColor that enters
 * the base class's trigger is shaken and marked. After effectOnTileDelay it is replaced by a
 * horizontal or vertical directional bomb, picked at random, which detonates after a staggered
 * delay. tilesToDestroyCount counts pending conversions. The finish coroutine waits for collider
 * scaling, then for the count to reach zero before raising OnEffectFinished. The finish handler
 * completes the destruction of the owner and its swapped partner, disables the trigger and
 * requests sound 1.
 */
using System.Collections;
using UnityEngine;
using ElmeNex.Core.Utils;

public class SWDestroyEffect_ColorBombDirectional : AbstractSWDestroyEffect_ColorBomb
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
            ownerTile.isDestructible = true;
        }

        if (IsValidTarget(tile, destroyColor))
        {
            alreadyHitByEffectTile.Add(tile);

            vibrateSequences.Add(VibrateTargetTile(tile));
            SpawnAffectedTileGraphic(tile);
            tilesToDestroyCount += 1;
            tile.cantBeTarget = true;

            // The stepped delay uses the count at catch time. The first three catches get 0.15,
            // 0.30 and 0.45 s with the defaults.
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
        // cantBeTarget is set on catch, so a tile is never caught twice.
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
        // Conversion needs the tile, its board piece and an active board. Otherwise newTile stays
        // null, nothing detonates and only the count is lowered.
        if (tile != null && tile.BoardPiece != null && Match3Manager.Instance.ActiveBoard != null)
        {
            int type;
            // The integer overload of Random.Range excludes the upper bound, so this yields 0 or 1
            // with equal odds. 0 gives a horizontal bomb and 1 a vertical one.
            if (Random.Range(0, 2) == 0)
            {
                type = (int)SerializableMatch3TileType.DirectionalHorBomb;
            }
            else
            {
                type = (int)SerializableMatch3TileType.DirectionalvBomb;
            }
            newTile = Match3Manager.Instance.ActiveBoard.boardRenderer.SpawnSpecificTileAt(tile.BoardPiece.BoardPosition, type, destroyColor);
            // The new directional bomb stays indestructible and unaffected by gravity until the
            // detonation step below.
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
