/*
 * Tracks the on-board tiles of each type named in the spawn rule and turns the shared
 * special-spawn flag on TileSpawnerBehavior on or off. Spawning stops once ammountTilesToSpawn
 * tracked tiles have been spawned or maxTilesOnBoard are present. Awake subscribes to the
 * level-load, spawn and destroy events and builds the type list, and the level-load handler then
 * seeds the dictionary with one board scan. Each destruction is queued through the turn director.
 * When it runs it may re-enable special spawning and hand spawners the rule, then it drops the
 * tile and raises OnTargetTileDestroyed.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using ElmeNex.Core.Utils;



/// <summary>
/// Spawner controller.
/// </summary>
public class BasicSpawnerController : AbstractSpawnerController
{

	/// <summary>
	/// Counts only spawned tiles whose type is in tileTypes. It only grows and is compared with
	/// ammountTilesToSpawn.
	/// </summary>
	int spawnedTiles = 0;
	/// <summary>
	/// Stays null when spawnRule.ruleEntries is null.
	/// </summary>
	List<int> tileTypes;
	/// <summary>
	/// Tracked tiles now on the board, keyed by tile type. GetSpawnedTilesCount sums the lengths of
	/// these lists.
	/// </summary>
	Dictionary<int, List<AbstractTile>> tilesOnBoard;

	/// <summary>
	/// A null or empty list gives every spawner this controller's spawnRule. Otherwise only the
	/// listed pieces get it.
	/// </summary>
	public List<Match3BoardPiece> spawnersAllowed;

	/// <summary>
	/// Set true when a destruction turns special spawning on, and false by the next tracked spawn,
	/// so TileDestroyed re-arms at most once per spawn.
	/// </summary>
	bool canSpawn;

	public event System.Action<int> OnTargetTileDestroyed;


	void Awake ()
	{
		// The board scan waits for the level-load event, and the handler unsubscribes itself, so
		// the scan runs once.
		Match3Logic.OnLevelLoaded += HandleOnLevelLoaded;

		TileSpawnerBehavior.OnSpawnedTile += HandleOnSpawnedTile;
		Match3TurnDirector.OnAnyTileDestroyed += HandleOnAnyTileDestroyed;

		// This must run before HandleOnLevelLoaded, because its board scan iterates tileTypes.
		InitializeTileTypesList ();
	}

	void HandleOnLevelLoaded ()
	{
		Match3Logic.OnLevelLoaded -= HandleOnLevelLoaded;

		InitializeTilesOnBoard ();

		Debug.Log(string.Format("NUMBER OF TILES ON BOARD = {0}", GetSpawnedTilesCount()));
	}

	void InitializeTileTypesList()
	{
		if (spawnRule.ruleEntries != null)
		{
			tileTypes = new List<int> ();

			for (int i = 0; i < spawnRule.ruleEntries.Count; i++) {
				// Entries without a tileToSpawn are skipped, so they are never counted.
				if (spawnRule.ruleEntries [i].tileToSpawn != null) {
					tileTypes.Add (spawnRule.ruleEntries [i].tileToSpawn.tileType);
				}
			}
		}
	}

	void InitializeTilesOnBoard ()
	{
		// The dictionary is rebuilt from scratch, which drops any earlier contents.
		tilesOnBoard = new Dictionary<int, List<AbstractTile>>();

		BoardData boardData = Match3Manager.Instance.boardData;

		for (int row = 0; row < boardData.numRows; row ++) {
			for (int col = 0; col < boardData.numColumns; col ++) {
				if ( boardData[row, col] != null && boardData[row, col].Tile != null) {
					// For example, with tileTypes {3, 5}, a cell holding a type-5 tile is added to
					// the list under key 5.
					foreach (int type in tileTypes) {
						if (type == boardData[row, col].Tile.tileType) {
							
							if (!tilesOnBoard.ContainsKey (type))
							{
								List<AbstractTile> listEntry = new List<AbstractTile>();
								tilesOnBoard.Add(type, listEntry);
							}
							tilesOnBoard[type].Add(boardData[row, col].Tile);
						}
					}
				}
			}
		}
	}

	void Update ()
	{
	
	}

	void OnDestroy ()
	{
		TileSpawnerBehavior.OnSpawnedTile -= HandleOnSpawnedTile;
		Match3TurnDirector.OnAnyTileDestroyed -= HandleOnAnyTileDestroyed;

		// Clears the static flag so it does not stay on after this controller is gone.
		TileSpawnerBehavior.isSpecialSpawn = false;
	}

	void HandleOnSpawnedTile (AbstractTile tile)
	{
		// Tiles of untracked types are ignored entirely.
		if (tileTypes.Contains (tile.tileType)) {
			spawnedTiles ++;
			canSpawn = false;

			Debug.Log ("SPAWNED TILES INCREASE: "+spawnedTiles);

			if (!tilesOnBoard.ContainsKey (tile.tileType))
			{
				tilesOnBoard.Add (tile.tileType, new List<AbstractTile>());
				Debug.Log ("FIRST TILE OF THIS TYPE IS ADDED");
			}
			tilesOnBoard[tile.tileType].Add(tile);
			Debug.Log ("Added to dictionary: " + tilesOnBoard[tile.tileType]);

			// The cap here compares the total over all tracked types, as TileDestroyed does.
			if (ammountTilesToSpawn <= 0 || spawnedTiles >= ammountTilesToSpawn || GetSpawnedTilesCount () >= maxTilesOnBoard) {
				Debug.Log ("> isSpecialSpawn set to FALSE");
				// The designer wants unlimited tiles in board.
				// Disable special spawn.
				TileSpawnerBehavior.isSpecialSpawn = false;
			}
		}
	}

	void HandleOnAnyTileDestroyed (AbstractTile tile)
	{
		// The check is deferred into a locked destroy turn, with the tile captured by the closure.
		Match3Manager.Instance.match3TurnDirector.LockDestroyTurn (this, Match3TurnDirector.TurnStates.Basic, 0, delegate {
			TileDestroyed (tile);
		});
	}

	void TileDestroyed (AbstractTile tile)
	{
		// The count is taken before this tile is removed, so it still counts toward
		// maxTilesOnBoard. For example, with amount 5, spawned 2, max 4 and 3 on board, special
		// spawning turns on. With 4 on board it stays off.
		if (!canSpawn
		    && spawnedTiles < ammountTilesToSpawn
		    && ammountTilesToSpawn > 0
			   	&& GetSpawnedTilesCount () < maxTilesOnBoard) {

			canSpawn = true;

			Debug.Log ("> isSpecialSpawn set to TRUE");

			TileSpawnerBehavior.isSpecialSpawn = true;

			SetAllSpawnersSpecialSpawnRule();
			Debug.Log ("DESTROYED. Count now is: "+GetSpawnedTilesCount()+"\n Max is: "+maxTilesOnBoard + "\n Spawned are: "+spawnedTiles);
		}

		// Only tracked tiles raise the event, so a second destruction of the same tile sends
		// nothing.
		if (tilesOnBoard.ContainsKey (tile.tileType)
		    && tilesOnBoard[tile.tileType].Contains (tile))
		{
			tilesOnBoard[tile.tileType].Remove (tile);
			SendTileDestroyedEvent (tile.tileType);
		}
	}

	void SendTileDestroyedEvent (int type)
	{
		if (OnTargetTileDestroyed != null) {
			OnTargetTileDestroyed (type);
		}
	}

	int GetSpawnedTilesCount()
	{
		int val = 0;

		foreach (int type in tilesOnBoard.Keys)
		{
			val += tilesOnBoard[type].Count;
		}

		return val;
	}

	void SetAllSpawnersSpecialSpawnRule ()
	{
		foreach (Match3BoardPiece piece in Match3Manager.Instance.logic.tileSpawners)
		{
			if (spawnersAllowed == null
					|| spawnersAllowed.Count <= 0
					|| spawnersAllowed.Contains(piece) ){
				piece.GetComponent<TileSpawnerBehavior>().specialSpawnRule = spawnRule;
			}
			else {
				// Unlisted spawners fall back to the first entry of their own tileSpawnRules.
				piece.GetComponent<TileSpawnerBehavior>().specialSpawnRule = piece.GetComponent<TileSpawnerBehavior>().tileSpawnRules[0];
			}
		}
	}
}
