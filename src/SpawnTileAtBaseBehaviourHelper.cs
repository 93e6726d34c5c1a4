/*
 * Replaces the tile on a requested board piece with a new tile of the prefab's type and color,
 * spawned by the active board renderer. Unless already assigned, the prefab is loaded from
 * Resources by nameTileToSpawn. The previous tile is either caged inside a spawned
 * MetalGemBlockerTile or destroyed.
 */
using UnityEngine;
using ElmeNex;
using ElmeNex.Core.Utils;

[RequireComponent(typeof(BaseBehaviour))]
[RequireComponent(typeof(SelectTargetsBaseBehaviourActor))]
public class SpawnTileAtBaseBehaviourHelper:AbstractBaseBehaviourHelper
{
	public string nameTileToSpawn;

	[HideInInspector]
	public AbstractTile prefab;

	protected override void Awake ()
	{
		base.Awake ();

		if(prefab == null )
		{
			LoadTilePrefab();
		}

		BaseBehaviour.OnTileSpawnNeeded+=HandleOnTileSpawnNeeded;

	}

	void OnDestroy ()
	{
		BaseBehaviour.OnTileSpawnNeeded-=HandleOnTileSpawnNeeded;
	}

	void HandleOnTileSpawnNeeded (BaseBehaviour _baseBehaviour, AbstractBoardPiece targetPiece)
	{
		if( baseBehaviour==_baseBehaviour )
		{
			SpawnTileOnBoard( targetPiece );
		}
	}

	/// <summary>
	/// Loads lazily, so callers that run before this component's Awake still get the prefab.
	/// </summary>
	public  AbstractTile GetTilePrefab()
	{  
		if(prefab == null )
		{
			LoadTilePrefab();
		}
		return prefab;
	}

	void LoadTilePrefab ()
	{
		GameObject tileToSpawn = Resources.Load(nameTileToSpawn) as GameObject;
		// If the resource is missing or not a GameObject, prefab stays null.
		if(tileToSpawn != null)
		{
			prefab = tileToSpawn.GetComponent<AbstractTile>();
		}
	}

	void SpawnTileOnBoard( AbstractBoardPiece targetPiece  )
	{
		AbstractTile toDestroy = null;
		AbstractTile toSpawn = null;
		if( targetPiece.Tile != null )
		{
			// The old tile is held before spawning so it can still be reached after the new tile
			// is placed.
			toDestroy = targetPiece.Tile;
		}
		toSpawn = Singleton<Match3Manager>.Instance.ActiveBoard.boardRenderer.SpawnSpecificTileAt(targetPiece.BoardPosition,
														prefab.tileType,
														prefab.tileColor);
		if( toDestroy != null && toDestroy.gameObject != null )
		{
			if( toSpawn is MetalGemBlockerTile )
			{
				(toSpawn as MetalGemBlockerTile).ForceInnerTileToCage(toDestroy);
			}
			else
			{
				GameObject.Destroy(toDestroy.gameObject);
			}
		}

	}

}
