/*
 * Splits the board's blockers of one tile type into islands of neighboring tiles, and regrows one
 * layer on one tile of each island that has gone long enough without a hit. InitComponent
 * flood-fills the islands from the board, then subscribes to game events only if some island tile
 * can regenerate. Each new move sets needsRegen inside a locked move turn, and the next stable
 * board runs Regeneration once. Hits restart an island's countdown, and destroyed tiles leave
 * their island. One turn before regrowth, the chosen tile is announced through
 * OnBlockerIsOneTurnToRegen.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ElmeNex.Core.Utils;

public class BlockersRegeneratorController : AbstractBoardController {

    /// <summary>
    /// The threshold used is regenAfterTurns - 1. With 1, every island regrows on each pass. With
    /// 3, a tile is picked on the second pass and regrown on the third.
    /// </summary>
    public int regenAfterTurns = 1;
    [TileType]
    public int tileTypeToRegen;
    public bool findIslandsAutomatically;
    public List<BlockerTilesIsland> blockerIslands;



    /// <summary>
    /// Raised only for tiles picked a pass ahead, not for tiles chosen and regrown in the same
    /// pass.
    /// </summary>
    public static event Action<BlockerTile> OnBlockerIsOneTurnToRegen;



    /// <summary>
    /// Blockers already placed in an island, so the scan and the fill never add a tile twice.
    /// </summary>
    List<BlockerTile> checkedTiles;
    /// <summary>
    /// Set by each move and consumed by the next stable board, so Regeneration runs once per move.
    /// </summary>
    bool needsRegen;

	void Awake()
	{
        checkedTiles = new List<BlockerTile>();
        needsRegen = false;
	}

    void OnDestroy()
    {
        Desubscribe();
		base.StopAllCoroutines();
    }

    /// <summary>
    /// Removing a handler that is not attached has no effect, so this can run at board end, on
    /// destroy, or after InitComponent returned before subscribing.
    /// </summary>
    void Desubscribe()
    {
        BlockerTile.OnWasBlockerHit -= HandleOnWasBlockerHit;
        Match3TurnDirector.OnNewMove -= HandleOnNewMove;
        Match3Logic.OnStableBoard -= HandleOnStableBoard;
        Match3Logic.OnEndBoard -= HandleOnEndBoard;
        Match3TurnDirector.OnAnyTileDestroyed -= HandleOnAnyTileDestroyed;
    }

    public override void InitComponent()
    {
        // The inspector value is overwritten, so islands are always rebuilt from the board and any
        // set in the inspector are cleared.
        findIslandsAutomatically = true;
        if (findIslandsAutomatically)
        {
            FindQuickSandsAndFillIslands();
        }
        // With no island tile marked canRegen, no handler is attached and the controller stays
        // idle.
        if (!CheckIfRegenWillBeUsed())
        {
            Debug.Log("Regen of this Blocker Tiles is imposible", Color.white, Debug.Priority.High);
            return;
        }
        BlockerTile.OnWasBlockerHit += HandleOnWasBlockerHit;
        Match3TurnDirector.OnNewMove += HandleOnNewMove;
        Match3Logic.OnStableBoard += HandleOnStableBoard;
        Match3Logic.OnEndBoard += HandleOnEndBoard;
        Match3TurnDirector.OnAnyTileDestroyed += HandleOnAnyTileDestroyed;
    }

    void HandleOnWasBlockerHit(BlockerTile tile)
    {
        // Zeroing the counter and setting the flag makes the next pass skip its increment, so the
        // countdown restarts.
        foreach (BlockerTilesIsland qs in blockerIslands)
        {
            if (qs.blockerTiles.Contains(tile))
            {
                qs.turnsSinceLastHit = 0;
                qs.wasHitLastTurn = true;
                break;
            }
        }
    }

    void HandleOnNewMove(AbstractTile arg1, AbstractTile arg2)
    {
        // NewMove releases this move-turn lock with UnlockMoveTurn, so the two calls must stay
        // paired.
        ElmeNex.Core.Utils.Singleton<Match3Manager>.Instance.match3TurnDirector.LockMoveTurn(this, Match3TurnDirector.TurnStates.Basic, 0,delegate
        {
            NewMove(arg1, arg2);
        });
    }

    void HandleOnStableBoard()
    {
        if (needsRegen)
        {
            Regeneration();
            needsRegen = false;
        }
    }

    void HandleOnEndBoard()
    {
        Desubscribe();
    }
    void HandleOnAnyTileDestroyed(AbstractTile tile)
    {
        ElmeNex.Core.Utils.Singleton<Match3Manager>.Instance.match3TurnDirector.LockDestroyTurn(this, Match3TurnDirector.TurnStates.Basic, 0, delegate 
        {
            TileDestroyed(tile);
        });
    }

    void TileDestroyed(AbstractTile tile)
    {

        foreach (BlockerTilesIsland qs in blockerIslands)
        {
            foreach (BlockerTile t in qs.blockerTiles)
            {
                if (tile == t)
                {
                    // Return right after removal: continuing either foreach over a changed list
                    // would throw InvalidOperationException. Removal also shifts later tiles under
                    // a stored island index.
                    qs.blockerTiles.Remove(tile as BlockerTile);
                    if (qs.blockerTiles.Count == 0)
                    {
                        blockerIslands.Remove(qs);
                    }
                    return;
                }
            }
        }
    }

    void NewMove(AbstractTile arg1, AbstractTile arg2)
    {
        if (!needsRegen)
            needsRegen = true;
        ElmeNex.Core.Utils.Singleton<Match3Manager>.Instance.match3TurnDirector.UnlockMoveTurn(this, Match3TurnDirector.TurnStates.Basic);
    }

    /// <summary>
    /// Each island either regrows a tile once its counter reaches regenAfterTurns - 1, or advances
    /// the counter and, on reaching that value, picks the tile for the next pass.
    /// </summary>
    void Regeneration()
    {
        List<BlockerTile> possibleTilesToRegen = new List<BlockerTile>();
        foreach (BlockerTilesIsland qs in blockerIslands)
        {
            if (qs.turnsSinceLastHit >= this.regenAfterTurns - 1) //this piece will be regenerated 
            {
                possibleTilesToRegen.Clear();
                // Index -1 means nothing was picked ahead, as with regenAfterTurns of 1 or no
                // candidate at pick time, so one is chosen at random now.
                if (qs.index == -1)
                {
                    foreach (BlockerTile t in qs.blockerTiles)
                    {
                        if (t.NumLayers > 0 && t.canRegen)
                        {
                            if (t.canStopRegen)
                            {
                                // A tile with layers is eligible below maxRegenLayers, or below
                                // maxRegenLayers + finishRegenAt when canStopRegen. With max 2 and
                                // finish 1, a tile at 2 layers qualifies and one at 3 does not.
                                if (t.NumLayers < t.maxRegenLayers + t.finishRegenAt)
                                {
                                    possibleTilesToRegen.Add(t);
                                }
                            }
                            else
                            {
                                if (t.NumLayers < t.maxRegenLayers)
                                    possibleTilesToRegen.Add(t);
                            }
                        }
                    }
                    if (possibleTilesToRegen.Count > 0)
                    {
                        // Int Random.Range excludes its upper bound, so i runs from 0 to Count -
                        // 1.
                        int i = UnityEngine.Random.Range(0, possibleTilesToRegen.Count);
                        possibleTilesToRegen[i].RegenTile();
                    }
                }
                else if (qs.index < qs.blockerTiles.Count)
                {
                    // The index was stored the previous turn, so a removal from blockerTiles since
                    // then may move it to another tile, or past the last one (nothing regrows).
                    qs.blockerTiles[qs.index].RegenTile();
                }
                qs.index = -1;
                qs.turnsSinceLastHit = 0;
            }
            else
            {
                // A hit island skips this increment once, since the hit already zeroed its
                // counter.
                if (qs.wasHitLastTurn)
                {
                    qs.wasHitLastTurn = false;
                    continue;
                }
                qs.turnsSinceLastHit++;
                if (qs.turnsSinceLastHit == this.regenAfterTurns - 1) //this is the choose of which piece will be regenerated next turn
                {
                    possibleTilesToRegen.Clear();
                    foreach (BlockerTile t in qs.blockerTiles)
                    {
                        if (t.NumLayers > 0 && t.canRegen)
                        {
                            if (t.canStopRegen)
                            {
                                // Unlike the immediate pick, picking ahead also requires more
                                // layers than finishRegenAt.
                                if (t.NumLayers > t.finishRegenAt && t.NumLayers < t.maxRegenLayers + t.finishRegenAt)
                                {
                                    possibleTilesToRegen.Add(t);
                                }
                            }
                            else
                            {
                                if (t.NumLayers < t.maxRegenLayers)
                                    possibleTilesToRegen.Add(t);
                            }
                        }
                    }
                    if (possibleTilesToRegen.Count > 0)
                    {
                        int i = UnityEngine.Random.Range(0, possibleTilesToRegen.Count);
                        // Only the position is stored, so the chosen tile is found by reference.
                        // Tiles are unique in an island, so at most one k matches.
                        for (int k = 0; k < qs.blockerTiles.Count; k++)
                        {
                            if (qs.blockerTiles[k] == possibleTilesToRegen[i])
                            {
                                qs.index = k;
                            }
                        }
                        if(OnBlockerIsOneTurnToRegen != null)
                        {
                            OnBlockerIsOneTurnToRegen(qs.blockerTiles[qs.index]);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// blockerIslands is cleared first, so missing board data leaves no islands and InitComponent
    /// then subscribes to nothing.
    /// </summary>
    void FindQuickSandsAndFillIslands()
    {
        //find all quicks sands
        BoardData bd = null;
        if (Singleton<Match3Manager>.IsInstanceValid)
            bd = Singleton<Match3Manager>.Instance.boardData;
        
		blockerIslands.Clear ();
        if (bd == null)
        {
            Debug.LogError("Couldn't load BoardData, expect bad logic");
        }
        else
        {
            for (int r = 0; r < bd.numRows; r++)
            {
                for (int c = 0; c < bd.numColumns; c++)
                {
                    if (bd[r, c] != null && bd[r, c].Tile != null)
                    {
                        if (bd[r, c].Tile is BlockerTile && bd[r, c].Tile.tileType == tileTypeToRegen && !checkedTiles.Contains(bd[r, c].Tile as BlockerTile))
                        {
                            BlockerTilesIsland qs = new BlockerTilesIsland(FindFullIsland(bd[r, c].Tile as BlockerTile));
                            blockerIslands.Add(qs);
                        }

                            
                        
                    }
                }
            }
        }
    }

    List<BlockerTile> FindFullIsland(BlockerTile originalBlocker)
    {
        List<BlockerTile> myQuicksands = new List<BlockerTile>();
        checkedTiles.Add(originalBlocker);
        myQuicksands.Add(originalBlocker);
        RecursiveIslandFiller((originalBlocker.BoardPiece as Match3BoardPiece), ref myQuicksands);
        
        return myQuicksands;
    }

    void RecursiveIslandFiller(Match3BoardPiece piece, ref List<BlockerTile> list)
    {
        // Visits neighbor slots 0, 2, 4 and 6 only. Each match is marked visited before recursing,
        // so the fill ends, but recursion can go as deep as the island is large.
        for (int n = 0; n < 7; n += 2)
        {
            Match3BoardPiece p = piece.neighbors[n];
            if (p != null)
            {
                if (p.Tile != null)
                {
                    if (!checkedTiles.Contains(p.Tile as BlockerTile) && p.Tile.tileType == tileTypeToRegen)
                    {
                        checkedTiles.Add(p.Tile as BlockerTile);

                        list.Add(p.Tile as BlockerTile);
                        RecursiveIslandFiller(p, ref list);
                    }
                }
            }
        }
    }

    /// <summary>
    /// False for no islands or no tile with canRegen.
    /// </summary>
    bool CheckIfRegenWillBeUsed()
    {
        bool willBeUsed = false;
        foreach (BlockerTilesIsland qs in blockerIslands)
        {
            foreach (BlockerTile bt in qs.blockerTiles)
            {
                if (bt.canRegen)
                {
                    willBeUsed = true;
                    return willBeUsed;
                }
            }
        }
        return willBeUsed;
    }

}

/// <summary>
/// Per-island state: member tiles, passes since the last hit or regrowth, the tile picked ahead,
/// and a one-pass skip after a hit.
/// </summary>
[Serializable]
public class BlockerTilesIsland
{
    public List<BlockerTile> blockerTiles;
    [HideInInspector]
    public int turnsSinceLastHit = 0;
    /// <summary>
    /// -1 when no tile is picked. Otherwise it is a position in blockerTiles, set one pass before
    /// regrowth.
    /// </summary>
    [HideInInspector]
    public int index = -1;
	[HideInInspector]
    public bool wasHitLastTurn = false;

    public BlockerTilesIsland(List<BlockerTile> _quicksands)
    {
        blockerTiles = _quicksands;
        turnsSinceLastHit = 0;
    }
}
