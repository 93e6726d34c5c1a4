using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using JsonFx.Json;


/// <summary>
/// Component CachedTileProperties:
/// class is used to cache a tile that is behind another tile
/// Method List
/// public override void InitComponent(AbstractBoardRenderer _boardRenderer)
/// public override void OnDestroy()
/// private void HandleOnTileChanged(AbstractBoardPiece sender, AbstractTile _tile, AbstractTile oldTile)
/// public void AwakeBoardPiece()
/// private void LockTileUnder()
/// private void UnlockTileUnder()
/// </summary>


public class ExpandableBoardPiece : Match3BoardPiece
{

    /// <summary>
    /// Set only by AwakeBoardPiece; stays false from InitComponent until the piece is opened.
    /// </summary>
    [HideInInspector]
    public bool isAwaken;

    CachedTileProperties cachedTileData;


    public override void InitComponent(AbstractBoardRenderer _boardRenderer)
    {
        isAwaken = false;

        // Blocking happens before base.InitComponent runs, so the piece is closed from its first
        // frame when falling is off.
        if (!AllowTileFalling)       //temporarily Lock the tile,  so they are not spawned in too soon, 
        {							//  preventing them being launched into tiles
            IsBlocked = true;
        }

        if (Tile != null)
        {
            if (!Tile.gameObject.activeSelf)
            {
                Tile.gameObject.SetActive(true);
            }

            // Hides and freezes a tile placed under the hidden piece so it cannot be matched,
            // moved, shuffled or targeted until the piece opens.
            LockTileUnder();
        }

        // Re-locks any tile that lands on this piece while it is still hidden; AwakeBoardPiece
        // unsubscribes this handler.
        OnTileChanged += HandleOnTileChanged;

        base.InitComponent(_boardRenderer);

    }

    public override void OnDestroy()
    {
        base.OnDestroy();

        OnTileChanged -= HandleOnTileChanged;
    }

    void HandleOnTileChanged(AbstractBoardPiece sender, AbstractTile _tile, AbstractTile oldTile)
    {
        if (sender == this && _tile == Tile)
        {
            LockTileUnder();
        }
    }

    public void AwakeBoardPiece()
    {
        if (Tile != null)
        {
            Tile.tileModelTransform.gameObject.SetActive(true);

            if (Tile is MetalGemBlockerTile)
            {
                Tile.tileGraphicController.GetRendererComponent().gameObject.SetActive(true);
            }

            // A blocker tile keeps the piece blocked after opening; any other tile, or no tile,
            // unblocks it.
            if (!(tile is BlockerTile))
            {
                IsBlocked = false;
            }
        }
        else
        {
            IsBlocked = false;
        }

        OnTileChanged -= HandleOnTileChanged;
        AllowTileFalling = true;
        // Hiding the piece renderer removes the cover graphic once the piece is open.
        pieceRenderer.gameObject.SetActive(false);

        // Restores the flags saved in LockTileUnder; does nothing if no tile was ever locked.
        UnlockTileUnder();

        isAwaken = true;
    }

    void LockTileUnder()
    {
        // A tile already in the shared cache is skipped, so its saved properties are not
        // overwritten by the locked values.
        if (Tile != null && !CachedTileProperties.allCachedTiles.Contains(Tile))
        {
            // Snapshot is taken before the flags change, so ResetTile can put back the tile's own
            // values.
            cachedTileData = new CachedTileProperties(Tile);

            Tile.CanBeMatched = false;
            Tile.isDestructible = false;
            Tile.IsUserMoveable = false;
            Tile.cantBeTarget = true;
            Tile.canBeShuffled = false;

            if (tile.gravity != null)
            {
                Tile.gravity.AffectsGravity = false;
            }

            if (Tile is BlockerTile)
            {
                (Tile as BlockerTile).hasColateralHits = false;
            }

            Tile.tileModelTransform.gameObject.SetActive(false);

        }
    }

    void UnlockTileUnder()
    {
        if (cachedTileData != null)
        {
            cachedTileData.ResetTile();
        }
    }
}
