/*
 * Adds a collapse effect to trigger-tile spawning. When a match creates a trigger, the matched
 * tiles' board pieces stop letting tiles fall, and copies of each matched tile's model fly to the
 * spawn point and are destroyed on arrival. SpawnTile raises the board's UnstableLock and freezes
 * the new tile. A coroutine then waits for fakeTilesCounter to return to zero before restoring
 * gravity, movement and falling on the recorded pieces, and releasing the lock.
 */
using ElmeNex.Core.Utils;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class SWTriggerTilesSpawner : TriggerTilesSpawner
{
	/// <summary>
	/// Incremented per instantiated copy and decremented in each tween's completion callback;
	/// WaitForAnimationToStartMovingSpawnedTile waits for zero.
	/// </summary>
	int fakeTilesCounter = 0;	// Lo usamos para aquellos que son las versiones falsas del tile que viaja a infinite table
	public float tileAnimDuration = 0.3f;
	public float tileAnimScaleMultiplier = 1f;
	public Ease tileAnimEaseCurve = Ease.Linear;

	/// <summary>
	/// Pieces whose falling was disabled, kept so they can be re-enabled and then cleared after the
	/// fly-in.
	/// </summary>
	List<Match3BoardPiece> affectedPieces = new List<Match3BoardPiece>();

	#region metodos
	protected override void PrepareTilesForTriggerCreation( List<AbstractTile> match)
	{
		base.PrepareTilesForTriggerCreation( match);

		foreach( AbstractTile t in match)
		{
			t.tileGraphicController.NullifyDestroyRendererPrefab(); // NullifyDestroyRendererPrefab() porq queremos que todos los tilesInvolved se instancien en infinite table
			if( t != null && t.BoardPiece != null)
			{
				// Recorded so ResetAllowTileFallingToAffectedTiles can re-enable falling on
				// exactly these pieces.
				affectedPieces.Add( t.BoardPiece as Match3BoardPiece);
				( t.BoardPiece as Match3BoardPiece).AllowTileFalling = false;
			}
		}
	}

	protected override void SpawnFakeTilesAndAnimate( SpawnAction spawnAction)
	{
		base.SpawnFakeTilesAndAnimate( spawnAction);

		foreach( AbstractTile tile in spawnAction.tile.matchedWithTiles)
		{
			if( tile == null)
				continue;

			GameObject fakeTile = Instantiate( tile.tileModelTransform.gameObject);
			fakeTile.transform.position = tile.tileModelTransform.position;
			fakeTile.transform.SetParent( Singleton<Match3Manager>.Instance.fxPool);
			fakeTilesCounter++;

			SetOrderByProximity( fakeTile, spawnAction.tile);
			// Scales only when the multiplier differs from 1; for example, 1.5 grows the copy to
			// 150% over tileAnimDuration.
			if( tileAnimScaleMultiplier != 1)
			{
				fakeTile.transform.DOScale( fakeTile.transform.localScale * tileAnimScaleMultiplier, tileAnimDuration).SetEase( tileAnimEaseCurve);
			}

			// Destroying the copy and decrementing the counter together keeps the counter equal to
			// the number of copies still flying.
			fakeTile.transform.DOMove( spawnAction.tile.transform.position, tileAnimDuration).SetEase( tileAnimEaseCurve).OnComplete( () => 
			{
					Destroy( fakeTile);
					fakeTilesCounter--;
			});
		}
	}

	protected override void SpawnTile( SpawnAction spawnAction)
	{
		#region Paramos el tablero hasta que los tiles involucrados aparezcan y se ordenen para querer caer
        // Raised before the base spawn and lowered only in the coroutine once every copy has
        // landed.
        Singleton<Match3Manager>.Instance.logic.UnstableLock++;
		#endregion

		base.SpawnTile( spawnAction);

		#region aca evitamos que el tile hiper spawneado se mueva antes de tiempo, ya que queremos que este quieto un ratito
		// The newly spawned tile is read back from the board piece after the base spawn has placed
		// it.
		AbstractTile tile = spawnAction.tile.BoardPiece.Tile;

		tile.gravity.AffectsGravity = false;
		tile.IsUserMoveable = false;

		#region Esperamos a la animacion y luego la despausamos
		StartCoroutine( WaitForAnimationToStartMovingSpawnedTile( tile));
		#endregion
		#endregion
	}

	IEnumerator WaitForAnimationToStartMovingSpawnedTile( AbstractTile spawnedTile)
	{
		// Esperamos que todos los tiles fantasmas se mueran, asi permitimos que el tile hiper caiga
		while( fakeTilesCounter != 0)
			yield return null;
		
		spawnedTile.gravity.AffectsGravity = true;
		spawnedTile.IsUserMoveable = true;

		#region Despausamos el tablero
		ResetAllowTileFallingToAffectedTiles();
        Singleton<Match3Manager>.Instance.logic.UnstableLock--;
		#endregion
	}

	void SetOrderByProximity( GameObject fakeTile, AbstractTile originalTile)
	{
		#region Aqui hacemos que los tiles volando se ordenen segun distancia de su tile original
		SpriteRenderer[] spriteRenderers = fakeTile.GetComponentsInChildren<SpriteRenderer>();
		// Distance is rounded to whole units. The sort offset is 5 minus it: distance 2 adds 3 and
		// distance 7 subtracts 2, so nearer copies draw above farther ones.
		int distanceToOriginalTile = Mathf.RoundToInt( Vector3.Distance( fakeTile.transform.position, originalTile.transform.position));

		foreach( SpriteRenderer sr in spriteRenderers)
		{
			sr.sortingLayerName = "TileFront";
			sr.sortingOrder += 5 - distanceToOriginalTile;
		}
		#endregion
	}

	void ResetAllowTileFallingToAffectedTiles()
	{
		for( int i = 0; i < affectedPieces.Count; i++)
		{
			affectedPieces[i].AllowTileFalling = true;
		}
		affectedPieces.Clear();
	}
	#endregion
}
