/*
 * Offers the tile on this object as a manual target to crystal bombs. When the board is shown, it
 * finds its tile, either on this object or through its board piece. When a bomb seeks manual
 * targets, it adds that tile if the tile is of the auxiliary panel type or is on the bomb's board.
 * Once a bomb chooses the tile, the tile is withdrawn, unless UseTileLayer is on and the tile is a
 * blocker with more than one layer.
 */
using ElmeNex.Core.Utils;
using UnityEngine;

public class ManualTargetForMagnet : MonoBehaviour
{
    public  bool UseTileLayer;

    private AbstractTile ownerTile;

    private void Awake()
    {
        // Static events are subscribed here and the same handlers are removed in OnDestroy, so a
        // destroyed object is no longer called.
        Match3Logic.OnShowBoard += HandleOnShowBoard;
        CrystalBombTile.OnCrystalBombSeeksManualTargets += HandleOnCrystalBombSeeksManualTargets;
        CrystalBombTile.OnCrystalBombChooseManualTarget += HandleOnCrystalBombChooseManualTarget;
    }

    private void OnDestroy()
    {
        Match3Logic.OnShowBoard -= HandleOnShowBoard;
        CrystalBombTile.OnCrystalBombSeeksManualTargets -= HandleOnCrystalBombSeeksManualTargets;
        CrystalBombTile.OnCrystalBombChooseManualTarget -= HandleOnCrystalBombChooseManualTarget;
    }

    private void HandleOnCrystalBombSeeksManualTargets(CrystalBombTile tile)
    {
        // Before the board is shown, or after the tile has been chosen, ownerTile is null and
        // nothing is offered.
        if (ownerTile != null)
        {
            if (ownerTile.tileType == Singleton<Match3Manager>.Instance.tileTypeAsset.GetTileByName("AuxiliarPanelTile") || tile.BoardPiece.Board == ownerTile.BoardPiece.Board)
                tile.manualTargetsForCryB.Add(ownerTile);
        }
    }

    private void HandleOnShowBoard(float arg1, float arg2)
    {
        LoadOwnerTile();
    }

    void HandleOnCrystalBombChooseManualTarget(CrystalBombTile arg1, AbstractTile arg2)
    {
        if (arg2 == ownerTile)
        {
            if(UseTileLayer)
            {
                BlockerTile blocker = ownerTile as BlockerTile;
                // A multi-layer blocker stays a target for later bombs; for example, NumLayers 3
                // keeps it, while 1 drops it.
                if (blocker != null && blocker.NumLayers > 1)
                {
                    return;
                }
                    
            }
            ownerTile = null;
        }
    }

    private void LoadOwnerTile()
    {
        // The tile on this object takes precedence; otherwise the tile held by this object's board
        // piece is used.
        ownerTile = GetComponent<AbstractTile>();

        if (ownerTile == null)
        {
            AbstractBoardPiece piece = GetComponent<AbstractBoardPiece>();
            if (piece != null)
                ownerTile = piece.Tile;
        }
    }
}
