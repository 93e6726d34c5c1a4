/*
 * Snapshots a tile's match, destruction, movement, targeting, shuffle, gravity and collateral-hit
 * flags at construction and writes them back in ResetTile. ResetTile also removes the tile from
 * the static registry that the constructor adds it to.
 */
using System.Collections.Generic;
using UnityEngine;

public class CachedTileProperties {
	/// <summary>
	/// Shared by all instances. A tile snapshotted twice is listed twice, and each ResetTile
	/// removes one entry.
	/// </summary>
	public static List<AbstractTile> allCachedTiles= new List<AbstractTile> ();
	public AbstractTile tile;
	public bool canBeMatched;
	public bool isDestructible;
	public bool isUserMoveable;
	public bool cantBeTarget;
	public bool canBeShuffled;
	public bool affectsGravity;
	public bool hasColateralHits;

	public CachedTileProperties( AbstractTile _tile ){
		allCachedTiles.Add (_tile);
		tile = _tile;
		canBeMatched = tile.canBeTileMatched;
		isDestructible = tile.isDestructible;
		isUserMoveable = tile.IsUserMoveable;
		cantBeTarget = tile.cantBeTarget;
		canBeShuffled = tile.canBeShuffled;
		affectsGravity = tile.gravity.AffectsGravity;
		if ( tile is BlockerTile)
			hasColateralHits = ( tile as BlockerTile ).hasColateralHits;
		else
			hasColateralHits = false;
	}

	public void ResetTile (){
		// A destroyed or missing tile has nothing to restore, so it also stays listed.
		if( tile == null )
			return;

		tile.CanBeMatched = canBeMatched;
		tile.isDestructible = isDestructible;
		tile.IsUserMoveable = isUserMoveable;
		tile.cantBeTarget = cantBeTarget;
		tile.canBeShuffled = canBeShuffled;
		if( tile.gravity != null )
			tile.gravity.AffectsGravity = affectsGravity;
		if ( tile is BlockerTile )
			( tile as BlockerTile ).hasColateralHits = hasColateralHits;

		allCachedTiles.Remove (tile);
	}
}
