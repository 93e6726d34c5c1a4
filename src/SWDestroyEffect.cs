/*
 * Keeps one list of tiles already claimed by a destroy effect, shared by every subclass instance
 * and every effect type because it is static. Subclasses add tiles to the list. Each instance
 * removes a tile from it when the turn director reports the tile destroyed or when the tile's game
 * object is destroyed. Subclasses raise the static scale-punch event through a helper, because a
 * C# event can only be invoked from the class that declares it.
 */
using System;
using System.Collections.Generic;
using ObnoNex.Utils;
using UnityEngine;
using ElmeNex;
using ElmeNex.Core.Utils;
using DG.Tweening;
using ObnoNex.Game.Match3Engine.GameFlow;
using ObnoNex.Game.Match3Engine;
using DebugG;


public abstract class SWDestroyEffect : DestroyEffect 
{
    [Header("SWDestroyEffect parameters")]
    public bool canHitPanels;
		
    /// <summary>
    /// Entries come from subclasses and leave through the two handlers below, so a tile is dropped
    /// once it is gone from the board.
    /// </summary>
    protected static List<AbstractTile> alreadyHitByEffectTile = new List<AbstractTile>(); //guarda qualquer tile que tenha sido destruida pelo efeito para evitar que uma tile tenha referencia a 2 efeitos diferentes

    public static event Action<AbstractTile> OnTileScalePunchDisable;

    protected override void Awake()
    {
        base.Awake();

        // Every live effect subscribes, so one destroyed tile reaches each instance's handler.
        // After the first removal, the Contains check makes the later calls do nothing.
        Match3TurnDirector.OnAnyTileDestroyed += HandleOnAnyTileDestroyed;
        AbstractTile.OnAnyTileGameObjDestroyed += HandleOnAnyTileGameObjDestroyed;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Unsubscribing here stops the static events from keeping a reference to, and calling
        // into, a destroyed effect.
        Match3TurnDirector.OnAnyTileDestroyed -= HandleOnAnyTileDestroyed;
        AbstractTile.OnAnyTileGameObjDestroyed -= HandleOnAnyTileGameObjDestroyed;
    }

    private void HandleOnAnyTileDestroyed(AbstractTile tile)
    {
        if (alreadyHitByEffectTile.Contains(tile))
        {
            alreadyHitByEffectTile.Remove(tile);
        }
    }

    private void HandleOnAnyTileGameObjDestroyed(AbstractTile tile)
    {
        if (alreadyHitByEffectTile.Contains(tile))
        {
            alreadyHitByEffectTile.Remove(tile);
        }
    }

    /// <summary>
    /// Subclasses call this to raise the static event, which they cannot invoke directly.
    /// </summary>
    protected void TriggerOnTileScalePunchDisable(AbstractTile tile)
    {
        if (OnTileScalePunchDisable != null)
        {
            OnTileScalePunchDisable(tile);
        }
    }
}
