/*
 * Picks one tile on the board, stores its position in temporal data under keyForManageData and
 * marks the tile so it is not targeted again, then finishes at once. FindValidTiles builds the
 * candidate list through a chain of fallbacks. When priorizePossibleMatches is set,
 * FindByPosibbleMatches narrows each list to tiles that sit in a possible match. FindTiles then
 * prefers a trigger tile for colour searches and otherwise picks at random. The nested data class
 * holds the search settings and converts them to and from dictionaries for level data.
 */
using System.Collections.Generic;
using UnityEngine;
using ObnoNex;
using ElmeNex.Core.Utils;
using ObnoNex.Utils;
using System.Linq;

public class FindTileAction : AbstractAction
{
	[System.Serializable()]
	public class FindTileActionData : AbstractAction.AbstractActionData
	{
		public AbstractAction.AbstractActionData.TileSpawnInfo tileInfo = new AbstractAction.AbstractActionData.TileSpawnInfo();
		public List<BoardZone> excludeZones = new List<BoardZone>();
		public int number;
		public bool priorizePossibleMatches;
		public bool findTileTypeByWinConditionIfNotExist;
		public bool findNormalTilesIfNotExist;

		public FindTileActionData()
		{
			number = 1;
			priorizePossibleMatches = true;
			findTileTypeByWinConditionIfNotExist = true;
			findNormalTilesIfNotExist = true;
		}

		public FindTileActionData(FindTileActionData other) 
			: base(other)
		{
			tileInfo = other.tileInfo;
			// The copy shares the same excludeZones list object as editorData, so changes to its
			// contents show in both.
			excludeZones = other.excludeZones;
			number = other.number;
			priorizePossibleMatches = other.priorizePossibleMatches;
			findTileTypeByWinConditionIfNotExist = other.findTileTypeByWinConditionIfNotExist;
			findNormalTilesIfNotExist = other.findNormalTilesIfNotExist;
		}

		public override Dictionary<string, object> Serialize()
		{
			// A null or empty zone list is replaced by a single BoardZone(0, 0, 0, 8) before
			// writing; this changes the field itself, not only the output.
			if (excludeZones == null || excludeZones.Count == 0)
			{
				excludeZones = new List<BoardZone>();
				excludeZones.Add(new BoardZone(0, 0, 0, 8));
			}
			var actionSerializer = base.Serialize();
			actionSerializer.Add("tileInfo", tileInfo.Serialize());
			// Stored as the List<BoardZone> itself rather than as dictionaries; Deserialize reads
			// both this form and the parsed JSON form.
			actionSerializer.Add("excludeZones", excludeZones);
			actionSerializer.Add("number", number);
			actionSerializer.Add("priorizePossibleMatches", priorizePossibleMatches);
			actionSerializer.Add("findTileTypeByWinConditionIfNotExist", findTileTypeByWinConditionIfNotExist);
			actionSerializer.Add("findNormalTilesIfNotExist", findNormalTilesIfNotExist);

			return actionSerializer;
		}

		public override void InitFlags()
		{
			base.InitFlags();
			showInLevelEditor = true;
		}

		public override void Deserialize(object actionSerializer)
		{
			base.Deserialize(actionSerializer);

			var jsonData = (Dictionary<string, object>)actionSerializer;
			// tileInfo has no default: the dictionary indexer throws if the key is absent.
			tileInfo.Deserialize(jsonData["tileInfo"]);
			number = RenneZoUtils.TryGetValue<int>(jsonData, "number", 1);
			priorizePossibleMatches = RenneZoUtils.TryGetValue<bool>(jsonData, "priorizePossibleMatches", true);
			findTileTypeByWinConditionIfNotExist = RenneZoUtils.TryGetValue<bool>(jsonData, "findTileTypeByWinConditionIfNotExist", true);
			findNormalTilesIfNotExist = RenneZoUtils.TryGetValue<bool>(jsonData, "findNormalTilesIfNotExist", true);
			
			
			// Zones are appended to excludeZones; on a fresh instance, such as the one the
			// action's Deserialize makes, that list starts empty.
			if (jsonData.ContainsKey("excludeZones"))
			{
				var aux = jsonData["excludeZones"] as object[];
				if (aux != null && aux.Length > 0)
				{
					//is json to data
					var arrayZones = aux.OfType<Dictionary<string, object>>().ToArray();
					if (arrayZones != null)
					{
						foreach (var zoneDic in arrayZones)
						{
							// Each missing coordinate falls back to -1.
							int rangeOriginRow = RenneZoUtils.TryGetValue<int>(zoneDic, "rangeOriginRow", -1);
							int rangeOriginCol = RenneZoUtils.TryGetValue<int>(zoneDic, "rangeOriginCol", -1);
							int rangeEndRow = RenneZoUtils.TryGetValue<int>(zoneDic, "rangeEndRow", -1);
							int rangeEndCol = RenneZoUtils.TryGetValue<int>(zoneDic, "rangeEndCol", -1);
							excludeZones.Add(new BoardZone(rangeOriginRow, rangeOriginCol, rangeEndRow,
								rangeEndCol));
						}
					}
				}
				else
				{
					//is data
					var excludeZonesAux = (List<BoardZone>)jsonData["excludeZones"];
					if (excludeZonesAux != null)
					{
						foreach (var zone in excludeZonesAux)
						{
							excludeZones.Add(new BoardZone(zone.rangeOriginRow, zone.rangeOriginCol, zone.rangeEndRow,
								zone.rangeEndCol));
						}
					}
				}
			}
		}
	}

	public FindTileActionData editorData;

	protected FindTileActionData Data { get { return (FindTileActionData)data; } }
	
	public override void InitData()
	{
		data = new FindTileActionData(editorData);
	}

	public override void OnEnter()
	{
		base.OnEnter();
		FindTiles();
		RaiseOnFinishAction();
	}

	private void FindTiles()
	{
		// Clearing the key first means a failed search leaves null rather than an earlier
		// position.
		SetTemporalData(Data.keyForManageData, null);
		var candidateTiles = FindValidTiles(Data.tileInfo);
		
		// Nothing is stored when keyForManageData is empty, even if tiles were found.
		if (candidateTiles != null && candidateTiles.Count > 0 && !string.IsNullOrEmpty(Data.keyForManageData))
		{
			AbstractTile selectedTile = null;
			if (Data.tileInfo.isByColor && Data.tileInfo.findTriggersIfColor)
			{
				//found at least one trigger (TriggerSourceTile or TriggeredTile)
				foreach (var candidate in candidateTiles)
				{
					// The candidates are already shuffled, so the first TriggerTile met is a
					// random one among them.
					if (candidate is TriggerTile)
					{
						selectedTile = candidate;
						break;
					}
				}
			}
			
			if (selectedTile == null)
			{
				//selected a random tile
				var random = Random.Range(0,candidateTiles.Count);
				selectedTile = candidateTiles[random];
			}
			
			var boardPiecetile = selectedTile.BoardPiece.BoardPosition;
			// Stored as (col, row), so x is the column and y the row.
			var tilePos = new Vector2(boardPiecetile.col, boardPiecetile.row);
			// IncrementValueTileAction skips tiles with this flag set, so the found tile is kept
			// out of its targets.
			selectedTile.cantBeTarget = true;
			SetTemporalData(Data.keyForManageData, tilePos);
		}
		else
		{
			Debug.Log("FIND TILES ACTION - TILE NOT FOUND");
		}
	}
	

	/// <summary>
	/// Fallback order: the user-defined tile, then the first win-condition tile type found on the
	/// board, then any normal tile, each fallback only when its flag is set; the result is shuffled
	/// in every case.
	/// </summary>
	private List<AbstractTile> FindValidTiles(AbstractActionData.TileSpawnInfo tileInfo)
	{
		var foundTiles = FindByUserDefine(tileInfo);
		
		if (foundTiles == null || foundTiles.Count == 0)
		{
			if (Data.findTileTypeByWinConditionIfNotExist)
			{
				// The ?? keeps the earlier list when no win-condition tile is found, so the
				// normal-tile fallback below can still run.
				foundTiles = FindByWinCondition(tileInfo) ?? foundTiles;
			}
			if ((foundTiles == null || foundTiles.Count == 0) && Data.findNormalTilesIfNotExist)
			{
				foundTiles = FindOtherNormal(tileInfo);
			}
		}

		foundTiles = Singleton<RenneZoUtils>.Instance.ShuffleList(foundTiles);
		return foundTiles;
	}

	private List<AbstractTile> FindByUserDefine(AbstractActionData.TileSpawnInfo tileInfo)
	{
		// Reads Data.tileInfo, which is the same object that FindTiles passes in through
		// FindValidTiles.
		var foundTiles = Singleton<RenneZoUtils>.Instance.GetTilesOnBoard(Data.tileInfo, Data.excludeZones);
		if (foundTiles != null && foundTiles.Count > 0 && Data.priorizePossibleMatches)
		{
			foundTiles = FindByPosibbleMatches(foundTiles);
		}

		return foundTiles;
	}

	private List<AbstractTile> FindByWinCondition(AbstractActionData.TileSpawnInfo tileInfo)
	{
		var gameWincondition = Singleton<Match3Manager>.Instance.WinConditions;
		var multipleWinCondition = gameWincondition as MultipleWinConditions;
		// Only a MultipleWinConditions holder is searched; any other kind yields null.
		if (multipleWinCondition != null)
		{
			foreach (var winCondition in multipleWinCondition.winConditionsList)
			{
				var conditionDestroyTiles = winCondition as WinCollectTiles;
				if (conditionDestroyTiles != null)
				{
					foreach (var destroyTilesPair in conditionDestroyTiles.destroyTiles)
					{
						// Type and colour come from the win-condition pair, while the blocked,
						// empty and trigger flags come from the action's tileInfo; e.g. a pair for
						// red tiles yields every red tile outside excludeZones.
						var tilesOfACondition = Singleton<RenneZoUtils>.Instance.GetTilesOnBoard(
							new AbstractActionData.TileSpawnInfo(destroyTilesPair.tileType,
								destroyTilesPair.isByColor,
								destroyTilesPair.tileColor,
								tileInfo.excludeBlocked, tileInfo.excludeEmpty, tileInfo.findTriggersIfColor),Data.excludeZones);

						if (tilesOfACondition != null && tilesOfACondition.Count > 0)
						{
							if (Data.priorizePossibleMatches)
							{
								tilesOfACondition = FindByPosibbleMatches(tilesOfACondition);
							}

							// The first pair with any tiles on the board wins; later pairs and
							// conditions are not looked at.
							return tilesOfACondition;
						}
					}
				}
			}
		}

		return null;
	}

	private List<AbstractTile> FindOtherNormal(AbstractActionData.TileSpawnInfo spawnInfo)
	{
		// Looks for normal tiles of any colour, keeping the action's exclusion flags and zones.
		var foundTiles = Singleton<RenneZoUtils>.Instance.GetTilesOnBoard(new AbstractActionData.TileSpawnInfo(
			TypeOfTile.normalTile, false, TypeOfTileColor.none, spawnInfo.excludeBlocked, spawnInfo.excludeEmpty, spawnInfo.findTriggersIfColor),Data.excludeZones);
		if (Data.priorizePossibleMatches)
		{
			foundTiles = FindByPosibbleMatches(foundTiles);
		}
		return foundTiles;
	}

	/// <summary>
	/// Moves each tile that takes part in some possible match out of defaultList into a new list
	/// and returns that list; when none does, defaultList comes back whole. E.g. defaultList [A, B,
	/// C] with only B in a possible match returns [B] and leaves [A, C] in defaultList.
	/// </summary>
	private List<AbstractTile> FindByPosibbleMatches(List<AbstractTile> defaultList)
	{
		List<AbstractTile> matcheableList = new List<AbstractTile>();
		if (defaultList != null && defaultList.Count > 0)
		{
			// The match list is borrowed from a pool and handed back after the scan.
			var possibleMatches = GenericListPool<PossibleMatch>.GetList();
			Singleton<Match3Manager>.Instance.matchesController.FindPossibleMatches(ref possibleMatches, true);
			foreach (var match in possibleMatches)
			{
				// Walking backwards keeps RemoveAt from skipping the next element, and a tile
				// already removed cannot be added again by a later match.
				for (int i = defaultList.Count - 1; i >= 0; i--)
				{
					if (defaultList[i] != null && match.matcheableTiles.Contains(defaultList[i]))
					{
						matcheableList.Add(defaultList[i]);
						defaultList.RemoveAt(i);
					}
				}
			}

			GenericListPool<PossibleMatch>.RecycleList(possibleMatches);
		}
		else
		{
			matcheableList = defaultList;
		}

		return matcheableList == null || matcheableList.Count == 0 ? defaultList : matcheableList;
	}

	public override Dictionary<string, object> Serialize()
	{
		return new Dictionary<string, object> { { GetType().Name, data.Serialize() } };
	}

	public override void Deserialize(object jsonData)
	{
		editorData = new FindTileActionData();
		editorData.Deserialize(jsonData);
	}
}
