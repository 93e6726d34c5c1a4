/*
 * Destroys, after a delay, every tile of destroyColor that enters the color bomb's trigger. Each
 * valid tile is claimed in the shared list, taken out of gravity, set vibrating, given an
 * affected-tile graphic and counted. A coroutine then destroys it after effectOnTileDelay. The
 * finish wait first lets the trigger's growth time pass, then waits each frame until the count
 * returns to zero before raising OnEffectFinished.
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

public class SWDestroyEffect_BasicColorBomb : AbstractSWDestroyEffect_ColorBomb 
{
    /// <summary>
    /// Incremented before each delayed-destruction coroutine starts and decremented at its end,
    /// even if the tile vanished in the meantime, so the finish wait cannot hang.
    /// </summary>
    private int tilesToDestroyCount;

    protected override void OnTileEnteredColorBombTrigger(AbstractTile tile)
    {
        // The owner entering its own trigger becomes destructible, so it can pass IsValidTarget
        // when its color matches.
        if (tile == ownerTile)
        {
            ownerTile.isDestructible = true;
        }

        if (IsValidTarget(tile, destroyColor))
        {
            // Claiming the tile here makes IsValidTarget reject it on any later trigger entry, so
            // no tile is counted twice.
            alreadyHitByEffectTile.Add(tile);
            if (tile.gravity)
            {
                // cantBeTarget is set only for a tile that was under gravity. Gravity is then
                // switched off so the tile stays put until it is destroyed.
                if (tile.gravity.AffectsGravity)
                    tile.cantBeTarget = true;

                tile.gravity.AffectsGravity = false;
            }

            vibrateSequences.Add(VibrateTargetTile(tile));

            SpawnAffectedTileGraphic(tile);

            tilesToDestroyCount++;
            StartCoroutine(DelayedTileDestruction(tile));
        }
    }

    private IEnumerator DelayedTileDestruction(AbstractTile tile)
    {
        yield return new WaitForSeconds(effectOnTileDelay);

        // The tile may already be gone after the wait. The count is still lowered below.
        if (tile != null)
        {
            if (tile.BoardPiece != null)
            {
                // Blockers on the tile's board piece are hit before the tile itself is destroyed.
                TryToColateralHitBlockers(tile.BoardPiece as Match3BoardPiece);
            }

            tile.Destroy(true, true, true, true);

            //se por algum motivo o efeito já destruiu mas ainda nao teve o callback de removal de onAnyTileDestroyed.
            if (alreadyHitByEffectTile.Contains(tile))
            {
                alreadyHitByEffectTile.Remove(tile);
            }
        }

        tilesToDestroyCount--;
    }

    protected override void OnColorBombDestroyEffectFinished(DestroyEffect sender)
    {
        base.OnColorBombDestroyEffectFinished(sender);

        // A TriggerTile owner is made destructible and then told to finish its own destruction.
        if (ownerTile is TriggerTile)
        {
            ownerTile.isDestructible = true;
            (ownerTile as TriggerTile).FinishDestruction();
        }
        // The tile the owner was swapped with is destroyed along with it.
        if (ownerTile.theOtherTileSwitched != null)
        {
            ownerTile.theOtherTileSwitched.Destroy(true, true, true, true);
        }

        triggerListener.gameObject.SetActive(false);

        RequestSFX(1);
    }

    /// <summary>
    /// A target must be non-null, destructible and of the bomb's color; not already destroying,
    /// broken or marked untargetable; and not claimed by any effect.
    /// </summary>
    protected override bool IsValidTarget(AbstractTile tile, int destroyColor)
    {
        var aux = tile;
        return (aux != null && aux.isDestructible &&
               aux.tileColor == destroyColor &&
               !aux.isDestroying && !aux.isBroken && !aux.cantBeTarget &&
               !alreadyHitByEffectTile.Contains(aux));
    }

    protected override void LaunchWaitForEffectFinish()
    {
        StartCoroutine(WaitForAllTilesDestroyedToDestroyEffect());
    }

    /// <summary>
    /// For example, with colliderScaleDuration 0.5 and colliderScaleDelay 0.2, this waits 0.7 s and
    /// then polls once per frame.
    /// </summary>
    private IEnumerator WaitForAllTilesDestroyedToDestroyEffect()
    {
        yield return new WaitForSeconds(colliderScaleDuration + colliderScaleDelay); //espera ate a area de efeito do trigger acabar

        while (tilesToDestroyCount > 0)//espera ate todas tiles que esse efeito controla serem destruidas
        {
            yield return null;
        }

        if (OnEffectFinished != null)
        {
            OnEffectFinished(this);
        }
    }
}
