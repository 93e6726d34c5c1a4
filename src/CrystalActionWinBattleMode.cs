/*
 * Chooses crystal bomb targets in battle mode, preferring tiles on battle pieces owned by the side
 * not currently playing. GetGoalTargets scans the board once, sorting valid targets into trigger
 * and normal tiles and collecting battle pieces, then groups those pieces' tiles by owner.
 * IsEnemyTurn picks which owner group to prefer. FilterForBattleMode narrows each target list
 * toward that group, with unowned pieces as a fallback. The two narrowed lists are appended to
 * candidates, triggers first, and when the preferred owner has pieces the base class is told to
 * target pieces through GetPiecesForTileList.
 */
using System.Collections.Generic;
using ElmeNex.Core.Utils;

public class CrystalActionWinBattleMode : AbstractActionForCrystalBomb
{
    public CrystalActionWinBattleMode()
    {

    }
    /// <summary>
    /// candidates must already exist, because this method appends to it and does not create it.
    /// Nothing is added when the Match3Manager instance is not valid.
    /// </summary>
    public override void GetGoalTargets(object condition, AbstractTile ownerTile, ref List<List<AbstractTile>> candidates)
    {
        if (!Singleton<Match3Manager>.IsInstanceValid)
            return;
        BoardData boardData = Singleton<Match3Manager>.Instance.boardData;
        List<AbstractTile> playerPieces = new List<AbstractTile>();
        List<AbstractTile> secondargetChoice = new List<AbstractTile>();
        List<AbstractTile> backupTargetChoice = new List<AbstractTile>();
        List<AbstractTile> triggerPieces = new List<AbstractTile>();
        List<AbstractTile> normalPieces = new List<AbstractTile>();
        AbstractTile trigger = null;
        List<AbstractBoardPiece> pieces = new List<AbstractBoardPiece>();
        for (int col = 0; col < boardData.numColumns; col++)
        {
            for (int row = 0; row < boardData.numRows; row++)
            {
                if (boardData[row, col] != null && boardData[row, col].Tile != null)
                {
                    if (boardData[row, col] is BattleBoardPiece)
                    {
                        pieces.Add(boardData[row, col]);
                    }
                }

                // Each valid cell lands in at most one list: a trigger is checked first, and the
                // continue skips the normal check.
                if (IsValidTarget(boardData[row, col]))
                {
                    trigger = GetTrigger(boardData[row, col], false);
                    if (trigger != null)
                    {
                        triggerPieces.Add(trigger);
                        continue;
                    }
                    trigger = GetNormal(boardData[row, col]);
                    if (trigger != null)
                    {
                        normalPieces.Add(trigger);
                        continue;
                    }

                }
            }
        }
        // pieces only ever receives BattleBoardPiece instances, so the cast in this foreach holds.
        // Each piece's tile goes into one of the three owner lists, and a piece with any other
        // ownedBy value is skipped.
        foreach (BattleBoardPiece piece in pieces)
        {
            if (piece.ownedBy == BattleBoardPiece.PieceOwnedBy.enemy)
            {
                playerPieces.Add(piece.Tile);
                continue;
            }
            if (piece.ownedBy == BattleBoardPiece.PieceOwnedBy.player)
            {
                secondargetChoice.Add(piece.Tile);
                continue;
            }
            if (piece.ownedBy == BattleBoardPiece.PieceOwnedBy.none)
            {
                backupTargetChoice.Add(piece.Tile);
                continue;
            }
        }

        // On the enemy turn it aims at player-owned pieces, on the player turn at enemy-owned
        // ones; pieces owned by neither side are the fallback in either case.
        if (IsEnemyTurn())
        {

            triggerPieces = FilterForBattleMode(triggerPieces, secondargetChoice, backupTargetChoice);
            normalPieces = FilterForBattleMode(normalPieces, secondargetChoice, backupTargetChoice);
            candidates.Add(triggerPieces);
            candidates.Add(normalPieces);
            // The piece-targeting call depends on whether the preferred owner has any pieces, not
            // on whether the filter matched them. It can therefore also run on lists that fell
            // back to unowned pieces or to the unfiltered list. Triggers take precedence over
            // normals.
            if (secondargetChoice.Count > 0)
            {
                if (triggerPieces.Count > 0)
                {
                    TriggerOnTargettingPiecesAndNotTiles(GetPiecesForTileList(triggerPieces), ownerTile);
                }
                else if (normalPieces.Count > 0)
                {
                    TriggerOnTargettingPiecesAndNotTiles(GetPiecesForTileList(normalPieces), ownerTile);
                }
            }
        }
        else
        {
            triggerPieces = FilterForBattleMode(triggerPieces, playerPieces, backupTargetChoice);
            normalPieces = FilterForBattleMode(normalPieces, playerPieces, backupTargetChoice);
            candidates.Add(triggerPieces);
            candidates.Add(normalPieces);
            if (playerPieces.Count > 0)
            {
                if (triggerPieces.Count > 0)
                {
                    TriggerOnTargettingPiecesAndNotTiles(GetPiecesForTileList(triggerPieces), ownerTile);
                }
                else if (normalPieces.Count > 0)
                {
                    TriggerOnTargettingPiecesAndNotTiles(GetPiecesForTileList(normalPieces), ownerTile);
                }
            }
        }
    }

    /// <summary>
    /// Returns true as soon as any BattleController on the active board is in its enemy turn. With
    /// no BattleController at all it returns false, and the player-turn branch runs.
    /// </summary>
    bool IsEnemyTurn()
    {
        foreach (AbstractBoardController controller in Singleton<Match3Manager>.Instance.ActiveBoard.abstractBoardControllers)
        {
            if (controller is BattleController && (controller as BattleController).turn == BattleController.TurnStates.enemyTurn)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Three-step narrowing that never empties a non-empty list. Example: list [A, B, C] with B in
    /// filterList gives [B]; with nothing in filterList and C in secondFilterList it gives [C];
    /// with neither it returns list itself, the same instance. An empty list is also returned as
    /// the same instance.
    /// </summary>
    List<AbstractTile> FilterForBattleMode(List<AbstractTile> list, List<AbstractTile> filterList, List<AbstractTile> secondFilterList)
    {
        if (list.Count == 0)
        {
            return list;
        }
        List<AbstractTile> sameCorner = new List<AbstractTile>();
        foreach (AbstractTile tile in list)
        {
            if (filterList.Contains(tile))
            {
                sameCorner.Add(tile);
            }
        }
        if (sameCorner.Count == 0)
        {
            foreach (AbstractTile tile in list)
            {
                if (secondFilterList.Contains(tile))
                {
                    sameCorner.Add(tile);
                }
            }
        }
        if (sameCorner.Count == 0)
        {
            sameCorner = list;
        }
        return sameCorner;
    }

    /// <summary>
    /// Maps tiles to their board pieces in order, skipping tiles that have no piece.
    /// </summary>
    List<AbstractBoardPiece> GetPiecesForTileList(List<AbstractTile> list)
    {
        List<AbstractBoardPiece> listReturn = new List<AbstractBoardPiece>();
        foreach (AbstractTile tile in list)
        {
            if (tile.BoardPiece != null)
            {
                listReturn.Add(tile.BoardPiece);
            }
        }
        return listReturn;
    }
}
