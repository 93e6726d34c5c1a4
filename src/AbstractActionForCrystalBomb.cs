/*
 * Sorts the board's targetable tiles into five priority tiers for a crystal bomb, reading the
 * board through the Match3Manager singleton. GetGenericTargets fills the caller's list with these
 * tiers. Tier 0 holds auxiliary tiles, tier 1 holds tiles reported by the custom search before
 * blockers, tier 2 holds blockers, tier 3 holds tiles reported by the custom search before
 * normals, and tier 4 holds normal tiles. The protected helpers filter single board pieces, and
 * subclasses implement GetGoalTargets and can raise the shared static event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ElmeNex.Core.Utils;

/// <summary>
/// Abstract action for crystal bomb.
/// </summary>
public abstract class AbstractActionForCrystalBomb
{
    /// <summary>
    /// Consulted twice for every valid board cell in GetGenericTargets and dereferenced without a
    /// check, so it must be assigned before that call.
    /// </summary>
    public AbstractCustomSearchForCrystalBomb abstractCustomSearchTiles;

    /// <summary>
    /// Static, so a handler added once receives the raise from every subclass instance.
    /// </summary>
    public static event Action<List<AbstractBoardPiece>, AbstractTile> OnTargettingPiecesAndNotTiles;

    /// <summary>
    /// Gets the targets that meet the parameters.
    /// </summary>
    /// <returns>The targets.</returns>
    /// <param name="condition">Condition.</param>
    /// <param name="ownerTile">Owner tile.</param>
    public abstract void GetGoalTargets(System.Object condition, AbstractTile ownerTile,
                                        ref List<List<AbstractTile>> candidates);

    /// <summary>
    /// Gets the generic targets.
    /// </summary>
    public void GetGenericTargets(ref List<List<AbstractTile>> candidates)
    {
        // Cleared first so that the early return below hands back an empty list rather than tiers
        // left over from an earlier call.
        candidates.Clear();
        if (!Singleton<Match3Manager>.IsInstanceValid)
        {
            return;
        }
        BoardData board = Singleton<Match3Manager>.Instance.boardData;

        // Each pooled list becomes one tier; the order they are added to candidates at the end
        // defines tier priority, not the order they are fetched here.
        List<AbstractTile> tilesInfrontOfTiles = GenericListPool<AbstractTile>.GetList();
        List<AbstractTile> normalsTiles = GenericListPool<AbstractTile>.GetList();
        List<AbstractTile> otherTilesWithAuxPriority = GenericListPool<AbstractTile>.GetList();
        List<AbstractTile> tilesInfrontOfOtherTiles = GenericListPool<AbstractTile>.GetList();
        List<AbstractTile> otherTiles = GenericListPool<AbstractTile>.GetList();

        AbstractTile aux = null;
        AbstractTile topMostAuxiliarTile = null;

        // Check for auxiliar tiles
        int auxLayer = 0;
        int auxSortingOrder = 0;
        // Auxiliary tiles under a CagePanel compete for one topmost slot, while the others join
        // tier 0 directly unless flagged cantBeTarget. Example: panels at Layer 1 order 5 and
        // Layer 1 order 7 leave the order-7 tile, but Layer 2 order 0 would beat both.
        foreach (AuxiliarTile auxTile in AuxiliarTile.allAuxiliarTiles)
        {
            CagePanel cPanel = auxTile.gameObject.transform.parent.GetComponent<CagePanel>();
            if (cPanel != null)
            {
                // The null test lets the first caged tile win even when its Layer or SortingOrder
                // is below the starting zeros.
                if (topMostAuxiliarTile == null || cPanel.Layer > auxLayer || (cPanel.Layer == auxLayer && cPanel.SortingOrder > auxSortingOrder))
                {
                    auxLayer = cPanel.Layer;
                    auxSortingOrder = cPanel.SortingOrder;
                    topMostAuxiliarTile = auxTile;
                }
            }
            else if (!auxTile.cantBeTarget)
            {
                otherTilesWithAuxPriority.Add(auxTile);
            }
        }
        otherTilesWithAuxPriority.Add(topMostAuxiliarTile);

        // Columns are the outer loop, so every tier lists its tiles column by column.
        for (int col = 0; col < board.numColumns; col++)
        {
            for (int row = 0; row < board.numRows; row++)
            {
                // A null cell or an invalid tile fails here, so the lookups below never see it.
                if (!IsValidTarget(board[row, col]))
                {
                    continue;
                }
                // The four checks are independent, so one cell can add entries to several tiers.
                aux = abstractCustomSearchTiles.GetTilesBeforeBlockerTiles(board[row, col]);
                if (aux != null)
                {
                    tilesInfrontOfTiles.Add(aux);
                }

                aux = GetBlocker(board[row, col]);
                if (aux != null)
                {
                    tilesInfrontOfOtherTiles.Add(aux);
                }

                aux = abstractCustomSearchTiles.GetTilesBeforeNormalTiles(board[row, col]);
                if (aux != null)
                {
                    normalsTiles.Add(aux);
                }

                aux = GetNormal(board[row, col]);
                if (aux != null)
                {
                    otherTiles.Add(aux);
                }
            }
        }

        // Index 0 is the highest priority and index 4 the lowest.
        candidates.Add(otherTilesWithAuxPriority);
        candidates.Add(tilesInfrontOfTiles);
        candidates.Add(tilesInfrontOfOtherTiles);
        candidates.Add(normalsTiles);
        candidates.Add(otherTiles);
    }

    #region protected methods
    /// <summary>
    /// Determines whether this tile is valid for crystal bomb target.
    /// </summary>
    /// <returns><c>true</c> if this tile is valid target; otherwise, <c>false</c>.</returns>
    /// <param name="piece">Piece.</param>
    protected bool IsValidTarget(AbstractBoardPiece piece)
    {

        // Besides null and state flags, rejects any tile already in the matches finder's most
        // recent match list.
        if (piece == null || piece.Tile == null ||
            piece.Tile.cantBeTarget || piece.Tile.isDestroying ||
            !piece.Tile.isDestructible || piece.Tile.IsMoving ||
            Match3Manager.Instance.logic.matchesFinder.lastFoundMatches.Contains(piece.Tile))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Gets the tile by type.
    /// </summary>
    /// <returns>The tile by type.</returns>
    /// <param name="piece">Piece.</param>
    /// <param name="typeKey">Type key.</param>
    protected AbstractTile GetTileByType(AbstractBoardPiece piece, string typeKey)
    {
        // The tile's type is compared against the type the asset resolves from the name.
        // piece.Tile is read before the validity check, so the piece must hold a tile.
        if (piece.Tile.tileType == Match3Manager.Instance.tileTypeAsset.GetTileByName(typeKey) && IsValidTarget(piece))
        {
            return piece.Tile;
        }
        return null;
    }

    /// <summary>
    /// Gets the blocker tile.
    /// </summary>
    /// <returns>The blocker.</returns>
    /// <param name="piece">Piece.</param>
    protected AbstractTile GetBlocker(AbstractBoardPiece piece)
    {
        // A tile counts as a blocker only when the asset reports its family as "Blocker".
        if (Match3Manager.Instance.tileTypeAsset.GetTileFamily(piece.Tile.tileType) == "Blocker"
            && IsValidTarget(piece))
        {
            return piece.Tile;
        }
        return null;
    }

    /// <summary>
    /// Gets a trigger tile.
    /// </summary>
    /// <returns>The trigger.</returns>
    /// <param name="piece">Piece.</param>
    protected AbstractTile GetTrigger(AbstractBoardPiece piece, bool includeCrystalBomb = false)
    {
        // Trigger tiles of type 5 are left out unless includeCrystalBomb is true.
        if (piece.Tile.isTrigger && (piece.Tile.tileType != 5 || includeCrystalBomb) && IsValidTarget(piece))
            return piece.Tile;
        return null;
    }

    /// <summary>
    /// Gets a normal tile.
    /// </summary>
    /// <returns>The normal.</returns>
    /// <param name="piece">Piece.</param>
    protected AbstractTile GetNormal(AbstractBoardPiece piece)
    {
        // Only tileType 0 qualifies here.
        if (piece.Tile.tileType == 0 && IsValidTarget(piece))
        {
            return piece.Tile;
        }
        return null;
    }

    protected void TriggerOnTargettingPiecesAndNotTiles(List<AbstractBoardPiece> layeredPieces, AbstractTile ownerTile)
    {
        // With no subscribers the raise is skipped.
        if (OnTargettingPiecesAndNotTiles != null)
        {
            OnTargettingPiecesAndNotTiles(layeredPieces, ownerTile);
        }
    }

    #endregion
}
