/*
 * Resolves the colour table once in GetRuntimeColors and hands that same array to every piece,
 * placed tile, spawner and controller, and to the static RuleEntry.genericColors. Tile names come
 * from three places: the spawnable list, the tiles placed in cells and the spawner rules.
 * GetTilePrefabs reduces them to the renderer's tile prefabs. Cells are placed in list order, and
 * each piece is also kept in a rows-by-columns array that every controller receives. A cell whose
 * prefab name is missing is logged and skipped, leaving a null slot in that array.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LevelLayoutEditor.Data
{
	/// <summary>
	/// One board of a level file: its grid of cells (a board piece prefab each, with the piece's
	/// properties, its first tile and its spawner), its controllers and the colours it plays with.
	/// ToGameObject builds the board the way the board prefabs hold it: a Board with its renderer
	/// and pieces, the tiles on the pieces, the controllers, the goals and the move limit.
	/// </summary>
	[System.Serializable]
	public sealed class BoardInfo
	{
		[System.Serializable]
		public sealed class CellInfo
		{
			public int Row;
			public int Col;
			public string Id = null;
			public PropertiesInfo Properties = null;
			public TileInfo Tile = null;
			public SpawnerInfo Spawner = null;
		}

		#region Public Fields
		public int NumRows;
		public int NumCols;
		public float TileDistance = 1.0f;
		/// <summary>
		/// Used only when RuntimeColors is null or empty, and then the table has at least one
		/// entry.
		/// </summary>
		public int MaxColors = 5;
		/// <summary>
		/// The colour each saved colour 1..n stands for in this board; 1..n when empty.
		/// </summary>
		public int[] RuntimeColors = null;
		/// <summary>
		/// Tiles the board spawns besides those placed (the normal tile at least).
		/// </summary>
		public List<string> SpawnableTiles = null;
		public List<CellInfo> Cells = null;
		public List<ControllerInfo> Controllers = null;
		#endregion

		#region Public Properties
		/// <summary>
		/// One entry per cell in list order, so names repeat and a null Id stays in the list.
		/// </summary>
		public IEnumerable<string> BoardPiecePrefabNames
		{
			get
			{
				List<string> names = new List<string>();
				if (Cells != null)
				{
					foreach (CellInfo cell in Cells)
					{
						names.Add(cell.Id);
					}
				}
				return names;
			}
		}

		public IEnumerable<string> TilePrefabNames
		{
			get
			{
				List<string> names = new List<string>();
				if (SpawnableTiles != null)
				{
					names.AddRange(SpawnableTiles);
				}
				if (Cells == null)
				{
					return names;
				}
				foreach (CellInfo cell in Cells)
				{
					if (cell.Tile != null)
					{
						names.Add(cell.Tile.Id);
					}
					if (cell.Spawner != null)
					{
						// Only the Name that PropertyInfo.TileData reads from each rule's
						// tileToSpawn is kept, for first-time and ongoing rules alike.
						AddRuleTiles(names, cell.Spawner.FirstTimeSpawnRules);
						AddRuleTiles(names, cell.Spawner.TileSpawnRules);
					}
				}
				return names;
			}
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Builds the board, numbered _index, under _parent, from the prefabs by name.
		/// </summary>
		public GameObject ToGameObject(int _index, Transform _parent, Dictionary<string, GameObject> _prefabs)
		{
			GameObject boardGO = new GameObject(string.Format("Board_{0}", _index));
			boardGO.transform.SetParent(_parent, false);
			Board board = boardGO.AddComponent<Board>();
			board.levelPosition = _index;

			int[] runtimeColors = GetRuntimeColors();
			// The field is static, so it is set before any cell, spawner or controller is built,
			// letting rule entries read this board's colours; building another board replaces it.
			RuleEntry.genericColors = runtimeColors;

			GameObject rendererGO = new GameObject("BoardRenderer");
			rendererGO.transform.SetParent(boardGO.transform, false);
			Match3BoardRenderer boardRenderer = rendererGO.AddComponent<Match3BoardRenderer>();
			boardRenderer.horizontalTileDistance = TileDistance;
			boardRenderer.verticalTileDistance = TileDistance;
			boardRenderer.maximumNumBoardColors = MaxColors;
			// The tile prefabs are assigned before any piece or tile is instantiated below.
			boardRenderer.tilesPrefabs = GetTilePrefabs(_prefabs);
			board.boardRenderer = boardRenderer;

			// Indexed [Row, Col]; every cell's Row and Col must lie below NumRows and NumCols, or
			// the store throws.
			GameObject[,] boardPiecesGOs = new GameObject[NumRows, NumCols];
			if (Cells != null)
			{
				foreach (CellInfo cell in Cells)
				{
					GameObject prefab;
					if (string.IsNullOrEmpty(cell.Id) || !_prefabs.TryGetValue(cell.Id, out prefab))
					{
						Debug.LogError(string.Format("[BoardInfo] - ToGameObject: no board piece prefab [{0}] for cell [{1},{2}]", cell.Id, cell.Row, cell.Col));
						continue;
					}

					GameObject pieceGO = Utils.GetInstanceForPrefabAsChildOf(prefab, Utils.GetInstanceName(cell.Row, cell.Col, cell.Id), rendererGO.transform);
					// Columns go right and rows go down: Row 2, Col 3 with TileDistance 1.0 gives
					// (3, -2, 0).
					pieceGO.transform.localPosition = new Vector3(cell.Col * TileDistance, -cell.Row * TileDistance, 0f);
					boardPiecesGOs[cell.Row, cell.Col] = pieceGO;

					if (cell.Properties != null)
					{
						Utils.ApplyProperties<Match3BoardPiece>(pieceGO, cell.Properties, _prefabs, runtimeColors);
					}

					// The default and empty tokens and prefab names that are not in the dictionary
					// put no tile on the piece.
					if (cell.Tile != null && !string.IsNullOrEmpty(cell.Tile.Id) && cell.Tile.Id != TileInfo.DEFAULT_ID_TOKEN
						&& cell.Tile.Id != TileInfo.EMPTY_ID_TOKEN && _prefabs.ContainsKey(cell.Tile.Id))
					{
						GameObject tileGO = cell.Tile.ToGameObject(cell.Row, cell.Col, pieceGO, pieceGO.transform, _prefabs, runtimeColors);
						tileGO.transform.localPosition = Vector3.zero;
					}

					if (cell.Spawner != null)
					{
						// A spawner already on the piece prefab is reused, so the piece never
						// holds two.
						TileSpawnerBehavior spawner = pieceGO.GetComponent<TileSpawnerBehavior>();
						if (spawner == null)
						{
							spawner = pieceGO.AddComponent<TileSpawnerBehavior>();
						}
						cell.Spawner.ToGameObject(spawner, _prefabs, runtimeColors);
					}
				}
			}

			GameObject controllersGO = new GameObject("Controllers");
			controllersGO.transform.SetParent(boardGO.transform, false);
			if (Controllers != null)
			{
				foreach (ControllerInfo controller in Controllers)
				{
					// Controllers run after every cell, so they see the finished pieces array.
					controller.ToGameObject(controllersGO.transform, NumRows, NumCols, boardPiecesGOs, _prefabs, runtimeColors);
				}
			}

			GameObject winConditionsGO = new GameObject("WinConditions");
			winConditionsGO.transform.SetParent(boardGO.transform, false);
			// The goals and the move limit get fresh components; nothing from this board's data is
			// set on them here.
			board.winCondition = winConditionsGO.AddComponent<SWMultipleWinCondition>();

			GameObject loseConditionGO = new GameObject("LoseMoves");
			loseConditionGO.transform.SetParent(boardGO.transform, false);
			board.loseCondition = loseConditionGO.AddComponent<LoseMoves>();

			return boardGO;
		}
		#endregion

		#region Private Methods
		int[] GetRuntimeColors()
		{
			if (RuntimeColors != null && RuntimeColors.Length > 0)
			{
				return RuntimeColors;
			}
			// MaxColors 5 gives {1, 2, 3, 4, 5}; MaxColors 0 or less still gives {1}.
			int[] colors = new int[Mathf.Max(MaxColors, 1)];
			for (int i = 0; i < colors.Length; i++)
			{
				colors[i] = i + 1;
			}
			return colors;
		}

		GameObject[] GetTilePrefabs(Dictionary<string, GameObject> _prefabs)
		{
			List<GameObject> prefabs = new List<GameObject>();
			foreach (string name in TilePrefabNames)
			{
				GameObject prefab;
				// A name is kept only if its prefab exists and carries an AbstractTile. A prefab
				// reached through several names is added once, so the renderer gets each tile
				// prefab a single time.
				if (!string.IsNullOrEmpty(name) && _prefabs.TryGetValue(name, out prefab) && !prefabs.Contains(prefab) && prefab.GetComponent<AbstractTile>() != null)
				{
					prefabs.Add(prefab);
				}
			}
			return prefabs.ToArray();
		}

		static void AddRuleTiles(List<string> names, List<SpawnerRuleInfo> rules)
		{
			if (rules == null)
			{
				return;
			}
			foreach (SpawnerRuleInfo rule in rules)
			{
				// A null rule or a rule without entries adds nothing.
				if (rule == null || rule.ruleEntries == null)
				{
					continue;
				}
				foreach (RuleInfo entry in rule.ruleEntries)
				{
					if (!string.IsNullOrEmpty(entry.tileToSpawn))
					{
						names.Add(new PropertyInfo.TileData(entry.tileToSpawn).Name);
					}
				}
			}
		}
		#endregion
	}
}
