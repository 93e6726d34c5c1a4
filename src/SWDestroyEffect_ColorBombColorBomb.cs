/*
 * Handles two combined colour bombs. Every tile that can have a colour and enters the base class's
 * trigger is shaken and marked. After effectOnTileDelay it is destroyed, and
 * TryToColateralHitBlockers is called on its board piece. tilesToDestroyCount holds destructions
 * still pending. The finish coroutine waits for collider scaling, then for that count to reach
 * zero, then raises OnEffectFinished. The finish handler completes the destruction of the owner
 * and its swapped partner, turns the trigger off and requests sound 1.
 */
using ElmeNex.Core.Utils;
using System.Collections;
using UnityEngine;

public class SWDestroyEffect_ColorBombColorBomb : AbstractSWDestroyEffect_ColorBomb
{
    int tilesToDestroyCount;

    public override void InitAndLaunchEffect(AbstractTile owner, params object[] parameters)
    {
        base.InitAndLaunchEffect(owner, parameters);
        //Take all colors
        destroyColor = 0;
    }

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

            // There is no stepped delay in this combination. Every caught tile waits the same
            // effectOnTileDelay, so they are all destroyed at about the same time.
            tilesToDestroyCount += 1;
            tile.cantBeTarget = true;
            StartCoroutine(DelayedTileDestruction(tile));
        }
    }

    protected override void OnColorBombDestroyEffectFinished(DestroyEffect sender)
    {
        base.OnColorBombDestroyEffectFinished(sender);

        if (ownerTile is TriggerTile)
        {
            // The owner must be destructible before FinishDestruction. The swapped partner is then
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

    /// <summary>
    /// The destroyColor argument is not compared here. Targets are picked by canHaveColor, whatever
    /// their colour.
    /// </summary>
    protected override bool IsValidTarget(AbstractTile tile, int destroyColor)
    {
        var tileToCheck = tile;
        return tileToCheck != null && tileToCheck.isDestructible && !tileToCheck.isDestroying && tileToCheck.canHaveColor && !tileToCheck.isBroken && !tileToCheck.cantBeTarget;
    }

    protected override void LaunchWaitForEffectFinish()
    {
        StartCoroutine(WaitForAllTilesDestroyedToDestroyEffect());
    }

    IEnumerator DelayedTileDestruction(AbstractTile tile)
    {
        yield return new WaitForSeconds(effectOnTileDelay);

        if (tile != null)
        {
            if (tile.BoardPiece != null)
            {
                // The collateral hit happens before the tile is destroyed, while its board piece
                // is still known.
                TryToColateralHitBlockers(tile.BoardPiece as Match3BoardPiece);
            }
            tile.Destroy(true, true, true, true);

            if (alreadyHitByEffectTile.Contains(tile))
            {
                alreadyHitByEffectTile.Remove(tile);
            }
        }

        // Lowered even when the tile vanished during the wait, so the finish wait does not stall
        // on it.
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
