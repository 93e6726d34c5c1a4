/*
 * Chooses crystal bomb targets in a drop mode, narrowing every candidate list to one tile: the
 * first eligible tile below the lowest dropper on the board. GetGoalTargets scans the board once
 * to collect dropper pieces and trigger tiles. GetDropPieceNearestToBottom picks one dropper and
 * GetBottomTileToDropper finds the tile under it. FilterForDropMode then intersects the generic
 * target lists and the trigger list with that tile. The candidate list passed in is replaced by a
 * new one.
 */
using System.Collections.Generic;
using ElmeNex.Core.Utils;

public class CrystalActionSWWinDropTiles : AbstractActionForCrystalBomb
{
    public CrystalActionSWWinDropTiles()
    {

    }

    /// <summary>
    /// The result holds one filtered list for each generic target list, then the filtered trigger
    /// list last. Every list is either empty or holds only the single tile found below the dropper,
    /// so when there is no dropper or no eligible tile all lists come back empty.
    /// </summary>
    public override void GetGoalTargets(object condition, AbstractTile ownerTile, ref List<List<AbstractTile>> candidates)
    {
        candidates = new List<List<AbstractTile>>();

        BoardData boardData = Singleton<Match3Manager>.Instance.boardData;

        List<AbstractTile> firstargetChoice = GenericListPool<AbstractTile>.GetList();
        List<AbstractBoardPiece> pieces = GenericListPool<AbstractBoardPiece>.GetList();
        List<AbstractTile> triggerPieces = GenericListPool<AbstractTile>.GetList();


        AbstractTile trigger = null;
        // The scan goes column by column, with rows from 0 upward inside each column, so later
        // steps that keep the first match favour the leftmost column.
        for (int col = 0; col < boardData.numColumns; col++)
        {
            for (int row = 0; row < boardData.numRows; row++)
            {
                if (boardData[row, col] != null && boardData[row, col].Tile != null)
                {
                    // Droppers are found by the tile family string from the tile type asset, not
                    // by the C# type of the tile or piece.
                    if (Singleton<Match3Manager>.Instance.tileTypeAsset.GetTileFamily(boardData[row, col].Tile.tileType) == "Dropper")
                    {
                        pieces.Add(boardData[row, col]);
                    }
                }
                if (IsValidTarget(boardData[row, col]))
                {
                    // The true argument goes through to the base class's GetTrigger, and only
                    // non-null results are kept.
                    trigger = GetTrigger(boardData[row, col], true);
                    if (trigger != null)
                    {
                        triggerPieces.Add(trigger);
                    }
                }

            }
        }
        // get the last tile
        firstargetChoice = GetBottomTileToDropper(GetDropPieceNearestToBottom(pieces));

        //get the second step choice
        List<List<AbstractTile>> secondStepChoice = new List<List<AbstractTile>>();
        GetGenericTargets(ref secondStepChoice);
        foreach (List<AbstractTile> tiles in secondStepChoice)
        {
            candidates.Add(FilterForDropMode(tiles, firstargetChoice));
        }
        candidates.Add(FilterForDropMode(triggerPieces, firstargetChoice));

        GenericListPool<AbstractTile>.RecycleList(firstargetChoice);
        GenericListPool<AbstractBoardPiece>.RecycleList(pieces);
        GenericListPool<AbstractTile>.RecycleList(triggerPieces);
    }

    /// <summary>
    /// Returns a list of at most one piece, the one with the largest row index. Strict &gt; keeps
    /// the first piece found on ties, and starting at -1 lets a piece in row 0 win. Empty input
    /// gives an empty list.
    /// </summary>
    private List<AbstractBoardPiece> GetDropPieceNearestToBottom(List<AbstractBoardPiece> dropTilesPieces)
    {
        List<AbstractBoardPiece> dropPieces = new List<AbstractBoardPiece>(dropTilesPieces);
        int lowestRow = -1;
        AbstractBoardPiece dropPieceLowerPositioned = null;
        foreach (AbstractBoardPiece piece in dropPieces)
        {
            if (piece.BoardPosition.row > lowestRow)
            {
                dropPieceLowerPositioned = piece;
                lowestRow = piece.BoardPosition.row;
            }
        }
        if (dropPieceLowerPositioned == null)
        {
            return new List<AbstractBoardPiece>();
        }
        return new List<AbstractBoardPiece>() { dropPieceLowerPositioned };
    }

    /// <summary>
    /// For each piece whose tile is a DropTile affected by gravity, walks the same column from the
    /// next row to the last row. It keeps the first tile that can be targeted, is destructible, is
    /// not destroying or moving and is not in the last found matches. Example: a dropper at row 3
    /// with numRows 8 checks rows 4 to 7; if row 4 is moving and row 5 qualifies, row 5's tile is
    /// returned.
    /// </summary>
    private List<AbstractTile> GetBottomTileToDropper(List<AbstractBoardPiece> bottomPiecesToDropper)
    {
        BoardData bd = Singleton<Match3Manager>.Instance.boardData;
        int col;
        List<AbstractTile> tilesToEnequeue = new List<AbstractTile>();
        for (int i = 0; i < bottomPiecesToDropper.Count; i++)
        {
            if (bottomPiecesToDropper[i].Tile == null || !(bottomPiecesToDropper[i].Tile as DropTile).gravity.AffectsGravity)
            {
                continue;
            }
            col = bottomPiecesToDropper[i].BoardPosition.col;
            for (int row = bottomPiecesToDropper[i].BoardPosition.row + 1; row < bd.numRows; row++)
            {
                if (bd[row, col] != null && bd[row, col].Tile != null && !bd[row, col].Tile.cantBeTarget && !bd[row, col].Tile.isDestroying && bd[row, col].Tile.isDestructible && !bd[row, col].Tile.IsMoving && !Singleton<Match3Manager>.Instance.logic.matchesFinder.lastFoundMatches.Contains(bd[row, col].Tile))
                {
                    tilesToEnequeue.Add(bd[row, bottomPiecesToDropper[i].BoardPosition.col].Tile);
                    break;
                }
            }

        }
        return tilesToEnequeue;
    }

    /// <summary>
    /// Keeps the tiles of list that also appear in filterList, in list order and with duplicates
    /// kept. filterList is only read.
    /// </summary>
    private List<AbstractTile> FilterForDropMode(List<AbstractTile> list, List<AbstractTile> filterList)
    {
        List<AbstractTile> selfDest = new List<AbstractTile>();
        foreach (AbstractTile tile in list)
        {
            if (filterList.Contains(tile))
            {
                selfDest.Add(tile);
            }
        }
        return selfDest;
    }

}
