/*
 * Describes one board controller for the level editor and turns it into a configured game object.
 * The Id string both selects the controller kind and names the prefab to instantiate. ToGameObject
 * compares Id with the tokens and calls one private builder. Each builder instantiates the prefab
 * under _parent, gets the controller component and copies the subset of fields that kind uses. The
 * three spawner builders also scan the board pieces to decide which spawners to ignore and add
 * despawner components. Builders backed by a list return null when that list is empty, and an
 * unrecognised Id also yields null.
 */
using System.Collections.Generic;
using JsonFx.Json;

namespace LevelLayoutEditor.Data
{
	using ObnoNex.Game.Match3Engine.Tiles.RenneZoTiles.Controllers;

	[System.Serializable]
	public sealed class ControllerInfo
	{
		/// <summary>
		/// ToGameObject compares Id against these tokens to choose a builder; PANEL_CREATOR_TOKEN
		/// and PANEL_CREATOR_ALT_TOKEN both lead to the same square-panel builder.
		/// </summary>
		public const string BATTLE_TOKEN  				  = "SWBattleController";
		public const string CONNECTIONSPAWNER_TOKEN       = "SWConnectionSpawnerController";
		public const string DROPPERSPAWNER_TOKEN          = "SWDropperSpawnerController";
		public const string IRREGULAR_PANEL_CREATOR_TOKEN = "SWPanelCreator_IrregularController";
		public const string PANEL_CREATOR_TOKEN           = "SWPanelCreatorController";
		public const string PANEL_CREATOR_ALT_TOKEN       = "SWPanelCreator_AltController";
		public const string REGENERATOR_TOKEN             = "SWRegeneratorController";
		public const string REPLICATOR_TOKEN              = "SWReplicatorController";
		public const string REPLICATOR_LAYERED_TOKEN      = "SWReplicatorLayeredController";
		public const string SPAWNER_TOKEN                 = "SWSpawnerController";
		public const string PANEL_TUNNELTHROUGH_TOKEN     = "SWTunnelThroughController";

		/// <summary>
		/// Bounds for MaxExtraMoves; the field's default of -1 equals the lower bound. No code in
		/// this class clamps any field to this or the other MIN/MAX pairs below.
		/// </summary>
		public const int MIN_EXTRA_MOVES_TOKEN = -1;
		public const int MAX_EXTRA_MOVES_TOKEN = 15;

		/// <summary>
		/// Bounds for Difficulty, whose default of 100 sits at the upper end.
		/// </summary>
		public const float MIN_DIFFICULTY_TOKEN = 0.0f;
		public const float MAX_DIFFICULTY_TOKEN = 100.0f;

		/// <summary>
		/// Bounds for ChanceToCreateTrigger and ChanceToIncludeTriggers; both fields default to the
		/// lower bound of 0.
		/// </summary>
		public const float MIN_CHANCE_2_CREATE_TRIGGER_TOKEN = 0.0f;
		public const float MAX_CHANCE_2_CREATE_TRIGGER_TOKEN = 100.0f;

		public const float MIN_CHANCE_2_INCLUDE_TRIGGER_TOKEN = 0.0f;
		public const float MAX_CHANCE_2_INCLUDE_TRIGGER_TOKEN = 100.0f;

		#region Battle Info
		public int BattleInitialTurnsDelay = 0; // The initial number of turns that the boss will wait until start using the triggers.
		public float ChanceToCreateTrigger = 0.0f; // The chance that the enemy has to generate a trigger after its turn.
		/// <summary>
		/// Copied unchanged to the battle controller's chanceToIncludeTriggers; nothing else in
		/// this class reads it.
		/// </summary>
		public float ChanceToIncludeTriggers = 0.0f;
		#endregion

		#region PanelCreators Info
		/// <summary>
		/// Only the irregular panel builder reads IrregularPanels, and only the square panel
		/// builder reads Panels. Whichever list the Id selects must be non-null, because its Count
		/// is read before anything else.
		/// </summary>
		public List<IrregularPanelInfo> IrregularPanels = null;
		public List<SquarePanelInfo> Panels = null;
		#endregion

		#region Regenerators Info
		/// <summary>
		/// Read only by the regenerator builder, which checks Count first, so the list must be
		/// non-null when Id is the regenerator token.
		/// </summary>
		public List<RegeneratorGroupInfo> RegenerationGroups = null;
		#endregion

		#region Replicators Info
		public List<ReplicatorGroupInfo> ReplicationGroups = null;
		/// <summary>
		/// CanGrowOnBlankPieces goes to the plain replicator and CanGrowOnBlankPieces_Layered goes
		/// to the layered one. Each builder reads only its own flag and its own group list.
		/// </summary>
		public bool CanGrowOnBlankPieces = false;
		public List<ReplicatorGroupInfo> ReplicationLayeredGroups = null;
		public bool CanGrowOnBlankPieces_Layered = false;
		#endregion

		#region Spawners Info.
		/// <summary>
		/// The dropper, connection and plain spawner builders copy the fields in this region in the
		/// same way. DropperSpawnerInitialTurnsDelay supplies initialTurnsDelay for all three of
		/// them, not just the dropper.
		/// </summary>
		public bool autoCalculeByWinCondition = false;
		public bool IsInfiniteSpawner = false;

		public int DropperSpawnerInitialTurnsDelay = 0;

		public int TurnsDelayAfterDropperDestruction = 0;

		public int MaxTilesToSpawnPerTurn = 0;
		public int MaxTilesOnBoard = 0;

		/// <summary>
		/// Any board piece that has a TileSpawnerBehavior but whose position is not in this list
		/// goes on the controller's ignore list. An empty list therefore causes every spawner piece
		/// on the board to be ignored.
		/// </summary>
		public List<CellPos> Spawners   = null; // Positions were spawners are.
		/// <summary>
		/// Each position is used directly as a [Row, Col] index into the board piece array.
		/// </summary>
		public List<CellPos> DeSpawners = null; // Positions were de-spawners are.
		/// <summary>
		/// Must be non-null for every spawner kind, because each spawner builder calls its
		/// ToGameObject unconditionally.
		/// </summary>
		public SpawnerRuleInfo SpawnRule = null;
		#endregion

		#region TunnelThrough Info
		/// <summary>
		/// The tunnel builder turns these positions into Vector2 values with Row as x and Col as y.
		/// It returns null unless both Entries and Exits hold at least one cell.
		/// </summary>
		public List<CellPos> Entries = null; // The cell positions, in RowxCol format, of every cell that has a tunnel entry.
		public List<CellPos> Exits   = null; // The cell positions, in RowxCol format, of every cell that has a tunnel exit.
		public DirectionToMoveTile Direction;
		#endregion

		public const string DEFAULT_ID_TOKEN   = "";

		/// <summary>
		/// Selects the builder in ToGameObject and is passed as both name arguments to
		/// Utils.GetInstanceForPrefabByNameAsChildOf. Calling Id.Equals requires Id to be non-null.
		/// </summary>
		public string Id;
		/// <summary>
		/// TurnsBeforeActing, DelayBeforeAction, MaxExtraMoves, Difficulty and
		/// ConsecutiveTurnsEnemyCanCreateTriggers are read only by the battle builder.
		/// </summary>
		public int TurnsBeforeActing = 1;
		public float DelayBeforeAction = 1.0f;
		public int MaxExtraMoves = -1;
		public float Difficulty = 100.0f;
		public int ConsecutiveTurnsEnemyCanCreateTriggers = -1;

		/// <summary>
		/// Only the connection spawner builder copies minTilesToDestroy; TotalTilesToSpawn and
		/// TurnsToSpawn go to all three spawner kinds.
		/// </summary>
		public int minTilesToDestroy = 3;
		public bool loadTempSpawnersToIgnore = true;
		public int TotalTilesToSpawn = 1;
		public int TurnsToSpawn = 1;

		/// <summary>
		/// Unlike the list-backed builders, this one always instantiates, with no emptiness check.
		/// It copies the battle fields one to one onto the BattleMatcherController expected on the
		/// prefab named by Id.
		/// </summary>
		private UnityEngine.GameObject ToGameObject_Battle                   (UnityEngine.Transform _parent) {
			UnityEngine.GameObject controllerGO = Utils.GetInstanceForPrefabByNameAsChildOf(this.Id, this.Id, _parent);

			BattleMatcherController battleController = controllerGO.GetComponent<BattleMatcherController>();
			battleController.turnsBeforeActing                    = this.TurnsBeforeActing;
			battleController.initialTurnsDelay                    = this.BattleInitialTurnsDelay;
			battleController.delayBeforeAction                    = this.DelayBeforeAction;
			battleController.maxEnemyExtraMoves                   = this.MaxExtraMoves;
			battleController.difficulty                           = this.Difficulty;
			battleController.chanceToCreateTrigger                = this.ChanceToCreateTrigger;
			battleController.consecutiveTurnsEnemyCanCreateTriggers = this.ConsecutiveTurnsEnemyCanCreateTriggers;
			battleController.chanceToIncludeTriggers              = this.ChanceToIncludeTriggers;
			
			return controllerGO;
		}
		/// <summary>
		/// Configures SWConnectionSpawner from the shared spawner fields plus minTilesToDestroy. It
		/// then takes the same three board steps as the other spawner builders: fill the ignore
		/// list, build the spawn rule, then visit each despawner position.
		/// </summary>
		private UnityEngine.GameObject ToGameObject_ConnectionSpanwer       (UnityEngine.Transform _parent,
																				int _numRows, int _numCols, UnityEngine.GameObject[,] _boardPiecesGOs,
																				Dictionary<string, UnityEngine.GameObject> _tilesPrefabs, int[] _runtimeColors) {
			UnityEngine.GameObject controllerGO = Utils.GetInstanceForPrefabByNameAsChildOf(this.Id, this.Id, _parent);
			SWConnectionSpawner connectionSpawnerController = controllerGO.GetComponent<SWConnectionSpawner>();

			connectionSpawnerController.minTilesToDestroy = minTilesToDestroy;
			connectionSpawnerController.autoCalculeByWinCondition = autoCalculeByWinCondition;
			connectionSpawnerController.isInfiniteSpawner         = this.IsInfiniteSpawner;
			connectionSpawnerController.totalTilesToSpawn         = this.TotalTilesToSpawn;
			connectionSpawnerController.initialTurnsDelay         = this.DropperSpawnerInitialTurnsDelay; 
			connectionSpawnerController.turnsToSpawn              = this.TurnsToSpawn; 
			connectionSpawnerController.maxTilesToSpawnPerTurn    = this.MaxTilesToSpawnPerTurn;
			connectionSpawnerController.maxTilesOnBoard           = this.MaxTilesOnBoard;

			bool isSpawner;
			// Visits every cell of the _numRows x _numCols board. Example: Spawners holds only
			// (0,2), and pieces at (0,1) and (0,2) both carry TileSpawnerBehavior; (0,1) is added
			// to spawnersToIgnore and (0,2) is left active.
			for (int r=0; r<_numRows; r++) {
				for (int c=0; c<_numCols; c++) {
					// Cells without a board piece are holes in the layout and have nothing to
					// inspect.
					if (_boardPiecesGOs[r, c] == null)
						continue;
					TileSpawnerBehavior tileSpawnerScript = _boardPiecesGOs[r, c].GetComponent<TileSpawnerBehavior>();
					if (tileSpawnerScript != null) {
						isSpawner = false;
						// Checks the cell against every entry in Spawners, so the cost is rows ×
						// cols × spawners. A position listed twice still only sets the flag.
						for (int i=0; i<this.Spawners.Count; i++) {
							if (this.Spawners[i].Col == c && this.Spawners[i].Row == r) {
								isSpawner = true;
							}
						}
						if (!isSpawner) {
							connectionSpawnerController.spawnersToIgnore.Add(tileSpawnerScript);
						}
					}
				}
			}

			// Built after the ignore list is filled; SpawnRule converts itself using the tile
			// prefab map and the runtime colour array.
			connectionSpawnerController.spawnRule = this.SpawnRule.ToGameObject(_tilesPrefabs, _runtimeColors);

			// DeSpawners positions are not range-checked, so a position outside the array's bounds
			// throws IndexOutOfRangeException. Positions that have no board piece are skipped.
			foreach (CellPos cellPos in this.DeSpawners) {
				UnityEngine.GameObject boardPieceGO = _boardPiecesGOs[cellPos.Row, cellPos.Col];
				// Add the despawner script to this board piece GO.
				if (boardPieceGO == null)
					continue;
				boardPieceGO.AddComponent<ObnoNex.Game.Match3Engine.Tiles.RenneZoTiles.Controllers.SWConnectionSpawner>();
			}

			return controllerGO;
		}
		/// <summary>
		/// Follows the same steps as the connection spawner builder, but uses
		/// DroppersTileSpawnerController, does not copy minTilesToDestroy, and adds
		/// DropTileDespawnerBehaviour at each despawner position.
		/// </summary>
		private UnityEngine.GameObject ToGameObject_DropperSpanwer          (UnityEngine.Transform _parent,
																				int _numRows, int _numCols, UnityEngine.GameObject[,] _boardPiecesGOs,
																				Dictionary<string, UnityEngine.GameObject> _tilesPrefabs, int[] _runtimeColors) {
			UnityEngine.GameObject controllerGO = Utils.GetInstanceForPrefabByNameAsChildOf(this.Id, this.Id, _parent);
			DroppersTileSpawnerController dropTileSpawnerController = controllerGO.GetComponent<DroppersTileSpawnerController>();

			dropTileSpawnerController.autoCalculeByWinCondition = this.autoCalculeByWinCondition;
			dropTileSpawnerController.isInfiniteSpawner         = this.IsInfiniteSpawner;
			dropTileSpawnerController.totalTilesToSpawn         = this.TotalTilesToSpawn;
			dropTileSpawnerController.initialTurnsDelay         = this.DropperSpawnerInitialTurnsDelay; 
			dropTileSpawnerController.turnsToSpawn              = this.TurnsToSpawn; 
			dropTileSpawnerController.maxTilesToSpawnPerTurn    = this.MaxTilesToSpawnPerTurn;
			dropTileSpawnerController.maxTilesOnBoard           = this.MaxTilesOnBoard;
			
			bool isSpawner;
			for (int r=0; r<_numRows; r++) {
				for (int c=0; c<_numCols; c++) {
					if (_boardPiecesGOs[r, c] == null)
						continue;
					TileSpawnerBehavior tileSpawnerScript = _boardPiecesGOs[r, c].GetComponent<TileSpawnerBehavior>();
					if (tileSpawnerScript != null) {
						isSpawner = false;
						for (int i=0; i<this.Spawners.Count; i++) {
							if (this.Spawners[i].Col == c && this.Spawners[i].Row == r) {
								isSpawner = true;
							}
						}
						if (!isSpawner) {
							dropTileSpawnerController.spawnersToIgnore.Add(tileSpawnerScript);
						}
					}
				}
			}

			dropTileSpawnerController.spawnRule = this.SpawnRule.ToGameObject(_tilesPrefabs, _runtimeColors);
			
			foreach (CellPos cellPos in this.DeSpawners) {
				UnityEngine.GameObject boardPieceGO = _boardPiecesGOs[cellPos.Row, cellPos.Col];
				// Add the despawner script to this board piece GO.
				if (boardPieceGO == null)
					continue;
				// Nothing checks for an existing component, so a position listed twice in
				// DeSpawners gets two DropTileDespawnerBehaviour components.
				boardPieceGO.AddComponent<DropTileDespawnerBehaviour>();
			}
			
			return controllerGO;
		}
		/// <summary>
		/// Returns null without instantiating anything when there are no irregular panels.
		/// Otherwise it replaces the component's cagePanels with a new list sized to the panel
		/// count, adding one configuration per entry, each resolved against _boardPiecesGOs.
		/// </summary>
		private UnityEngine.GameObject ToGameObject_IrregularPanelCreator   (UnityEngine.Transform _parent, UnityEngine.GameObject[,] _boardPiecesGOs) {
			if (this.IrregularPanels.Count == 0)
				return null;
			
			UnityEngine.GameObject controllerGO = Utils.GetInstanceForPrefabByNameAsChildOf(this.Id, this.Id, _parent);
			
			IrregularPanelCreatorController irregularPanelCreationController = controllerGO.GetComponent<IrregularPanelCreatorController>();
			
			irregularPanelCreationController.cagePanels = new System.Collections.Generic.List<IrregularCagePanelConfiguration>(this.IrregularPanels.Count);
			
			foreach ( IrregularPanelInfo info in this.IrregularPanels ) {
				irregularPanelCreationController.cagePanels.Add(info.ToGameOject(_boardPiecesGOs));
			}
			
			return controllerGO;
		}
		/// <summary>
		/// Returns null when Panels is empty. Otherwise it appends to the component's existing
		/// cagePanels instead of replacing the list as the irregular builder does.
		/// </summary>
		private UnityEngine.GameObject ToGameObject_PanelCreator            (UnityEngine.Transform _parent, int _numRows, int _numCols) {
			if (this.Panels.Count == 0)
				return null;

			UnityEngine.GameObject controllerGO = Utils.GetInstanceForPrefabByNameAsChildOf(this.Id, this.Id, _parent);

			PanelCreatorController panelCreationController = controllerGO.GetComponent<PanelCreatorController>();

			foreach (SquarePanelInfo info in this.Panels) {
				CagePanelConfiguration cagePanelConfig = info.ToGameOject();
				// Keeps a panel only if its origin lies inside the board. On a 9x9 board,
				// originRow 8 with originColumn 0 is kept, while originRow 9 or originColumn -1 is
				// logged and dropped, so the rest of the level still builds.
				if (cagePanelConfig.originColumn >= 0 && cagePanelConfig.originColumn < _numCols && cagePanelConfig.originRow >= 0 && cagePanelConfig.originRow < _numRows) {
					panelCreationController.cagePanels.Add(cagePanelConfig);
				} else {
					UnityEngine.Debug.LogError("[ControllerInfo] - ToGameObject_PanelCreator: There is an invalid Panel in the level!");
				}
			}

			return controllerGO;
		}
		/// <summary>
		/// Returns null when RegenerationGroups is empty. Otherwise it appends one
		/// RegenerationGroup per entry, in list order, to the component's existing
		/// regenerationGroups.
		/// </summary>
		private UnityEngine.GameObject ToGameObject_Regenerator             (UnityEngine.Transform _parent) {
			if (this.RegenerationGroups.Count == 0)
				return null;
			
			UnityEngine.GameObject controllerGO = Utils.GetInstanceForPrefabByNameAsChildOf(this.Id, this.Id, _parent);
			
			RegeneratorController regeneratorController = controllerGO.GetComponent<RegeneratorController>();
			
			foreach (RegeneratorGroupInfo info in this.RegenerationGroups) {
				regeneratorController.regenerationGroups.Add(info.ToGameOject());
			}
			
			return controllerGO;
		}
		/// <summary>
		/// Returns null when ReplicationGroups is empty. Otherwise it sets the grow-on-blank flag
		/// and appends one ReplicationGroup per entry, in order, to the existing replicationGroups.
		/// </summary>
		private UnityEngine.GameObject ToGameObject_Replicator              (UnityEngine.Transform _parent) {
			if (this.ReplicationGroups.Count == 0)
				return null;
			
			UnityEngine.GameObject controllerGO = Utils.GetInstanceForPrefabByNameAsChildOf(this.Id, this.Id, _parent);
			
			ReplicatorController replicatorController = controllerGO.GetComponent<ReplicatorController>();

			replicatorController.canGrowOnBlankPieces = this.CanGrowOnBlankPieces;

			foreach (ReplicatorGroupInfo info in this.ReplicationGroups) {
				replicatorController.replicationGroups.Add(info.ToGameOject());
			}
			
			return controllerGO;
		}
		/// <summary>
		/// Mirrors ToGameObject_Replicator but reads the layered list and flag and configures
		/// SWReplicatorLayeredController; both use ReplicatorGroupInfo entries.
		/// </summary>
		private UnityEngine.GameObject ToGameObject_Replicator_Layered      (UnityEngine.Transform _parent) {
			if (this.ReplicationLayeredGroups.Count == 0)
				return null;
			
			UnityEngine.GameObject controllerGO = Utils.GetInstanceForPrefabByNameAsChildOf(this.Id, this.Id, _parent);
			
			SWReplicatorLayeredController replicatorController = controllerGO.GetComponent<SWReplicatorLayeredController>();
			
			replicatorController.canGrowOnBlankPieces = this.CanGrowOnBlankPieces_Layered;

			foreach (ReplicatorGroupInfo info in this.ReplicationLayeredGroups) {
				replicatorController.replicationGroups.Add(info.ToGameOject());
			}
			
			return controllerGO;
		}
		/// <summary>
		/// Same steps as the dropper builder, using SpecificTileSpawnerController and the same
		/// DropTileDespawnerBehaviour at despawner positions.
		/// </summary>
		private UnityEngine.GameObject ToGameObject_Spanwer                 (UnityEngine.Transform _parent,
																				int _numRows, int _numCols, UnityEngine.GameObject[,] _boardPiecesGOs,
																				Dictionary<string, UnityEngine.GameObject> _tilesPrefabs, int[] _runtimeColors) {
			UnityEngine.GameObject controllerGO = Utils.GetInstanceForPrefabByNameAsChildOf(this.Id, this.Id, _parent);
			SpecificTileSpawnerController spawnerController = controllerGO.GetComponent<SpecificTileSpawnerController>();

			spawnerController.autoCalculeByWinCondition = this.autoCalculeByWinCondition;
			spawnerController.isInfiniteSpawner         = this.IsInfiniteSpawner;
			spawnerController.totalTilesToSpawn         = this.TotalTilesToSpawn;
			spawnerController.initialTurnsDelay         = this.DropperSpawnerInitialTurnsDelay; 
			spawnerController.turnsToSpawn              = this.TurnsToSpawn; 
			spawnerController.maxTilesToSpawnPerTurn    = this.MaxTilesToSpawnPerTurn;
			spawnerController.maxTilesOnBoard           = this.MaxTilesOnBoard;

			bool isSpawner;
			for (int r=0; r<_numRows; r++) {
				for (int c=0; c<_numCols; c++) {
					if (_boardPiecesGOs[r, c] == null)
						continue;
					TileSpawnerBehavior tileSpawnerScript = _boardPiecesGOs[r, c].GetComponent<TileSpawnerBehavior>();
					if (tileSpawnerScript != null) {
						isSpawner = false;
						for (int i=0; i<this.Spawners.Count; i++) {
							if (this.Spawners[i].Col == c && this.Spawners[i].Row == r) {
								isSpawner = true;
							}
						}
						if (!isSpawner) {
							spawnerController.spawnersToIgnore.Add(tileSpawnerScript);
						}
					}
				}
			}

			spawnerController.spawnRule = this.SpawnRule.ToGameObject(_tilesPrefabs, _runtimeColors);
			
			foreach (CellPos cellPos in this.DeSpawners) {
				UnityEngine.GameObject boardPieceGO = _boardPiecesGOs[cellPos.Row, cellPos.Col];
				// Add the despawner script to this board piece GO.
				if (boardPieceGO == null)
					continue;
				boardPieceGO.AddComponent<DropTileDespawnerBehaviour>();
			}

			return controllerGO;
		}
		/// <summary>
		/// A single entry with no exit builds nothing. Positions are appended to the controller's
		/// existing entry and exit lists; for example, row 3, column 5 becomes Vector2(3, 5).
		/// </summary>
		private UnityEngine.GameObject ToGameObject_TunnelThrough           (UnityEngine.Transform _parent) {			
			if (this.Entries.Count == 0 || this.Exits.Count == 0)
				return null;
			
			UnityEngine.GameObject controllerGO = Utils.GetInstanceForPrefabByNameAsChildOf(this.Id, this.Id, _parent);
			
			TunnelThroughConfiguratorController boardController = controllerGO.GetComponent<TunnelThroughConfiguratorController>();

			foreach (CellPos cellPos in this.Entries)
					boardController.entryBoardPieces.Add(new UnityEngine.Vector2(cellPos.Row, cellPos.Col));
			foreach (CellPos cellPos in this.Exits)
					boardController.exitBoardPieces.Add(new UnityEngine.Vector2(cellPos.Row, cellPos.Col));

			boardController.direction = this.Direction;

			return controllerGO;
		}
		
		/**
		 * Create a new game object for this controller configuration.
		 * @param  _parent The parent of this GO, can be null.
		 * @param  _boardPiecesGOs This is the map of board pieces game objects. This must be a reference and should be filled with the board pieces representation.
		 * @return The game object that contains all the controllers configured here.
		 */
		public UnityEngine.GameObject ToGameObject (UnityEngine.Transform _parent,
													int _numRows, int _numCols, UnityEngine.GameObject[,] _boardPiecesGOs,
													Dictionary<string, UnityEngine.GameObject> _tilesPrefabs, int[] _runtimeColors) {
			// Stays null when Id matches no token, so callers get null both for unknown Ids and
			// for list-backed kinds whose list is empty.
			UnityEngine.GameObject controllerGO = null;
			UnityEngine.Debug.Log("Entra como: " + this.Id);
			// string.Equals compares ordinally and is case-sensitive, so Id must match a token
			// exactly.
			if ( this.Id.Equals(IRREGULAR_PANEL_CREATOR_TOKEN) ) {
				UnityEngine.Debug.Log("Sale como: SWPanelCreator_IrregularController");
				controllerGO = this.ToGameObject_IrregularPanelCreator(_parent, _boardPiecesGOs);
			} else if ( this.Id.Equals(PANEL_CREATOR_TOKEN) ) {
				UnityEngine.Debug.Log("Sale como: SWPanelCreatorController");
				controllerGO = this.ToGameObject_PanelCreator(_parent, _numRows, _numCols);
			} else if ( this.Id.Equals(PANEL_CREATOR_ALT_TOKEN) ) {
				UnityEngine.Debug.Log("Sale como: SWPanelCreator_AltController");
				// The alternate panel token reuses the square panel builder, so its prefab is
				// configured through PanelCreatorController as well.
				controllerGO = this.ToGameObject_PanelCreator(_parent, _numRows, _numCols);
			} else if ( this.Id.Equals(REPLICATOR_TOKEN) ) {
				UnityEngine.Debug.Log("Sale como: SWReplicatorController");
				controllerGO = this.ToGameObject_Replicator(_parent);
			} else if ( this.Id.Equals(REPLICATOR_LAYERED_TOKEN) ) {
				UnityEngine.Debug.Log("Sale como: SWReplicatorLayeredController");
				controllerGO = this.ToGameObject_Replicator_Layered(_parent);
			} else if ( this.Id.Equals(REGENERATOR_TOKEN) ) {
				UnityEngine.Debug.Log("Sale como: SWRegeneratorController");
				controllerGO = this.ToGameObject_Regenerator(_parent);
			} else if ( this.Id.Equals(DROPPERSPAWNER_TOKEN) ) {
				UnityEngine.Debug.Log("Sale como: SWDropperSpawnerController");
				controllerGO = this.ToGameObject_DropperSpanwer(_parent, _numRows, _numCols, _boardPiecesGOs, _tilesPrefabs, _runtimeColors);
			} else if (this.Id.Equals(CONNECTIONSPAWNER_TOKEN)) {
						UnityEngine.Debug.Log("Sale como: SWConnectionSpawnerController");
						controllerGO = this.ToGameObject_ConnectionSpanwer(_parent, _numRows, _numCols, _boardPiecesGOs, _tilesPrefabs, _runtimeColors);
			} else if ( this.Id.Equals(SPAWNER_TOKEN) ) {
						UnityEngine.Debug.Log("Sale como: SWSpawnerController");
						controllerGO = this.ToGameObject_Spanwer(_parent, _numRows, _numCols, _boardPiecesGOs, _tilesPrefabs, _runtimeColors);
			} else if ( this.Id.Equals(BATTLE_TOKEN) ) {
				UnityEngine.Debug.Log("Sale como: SWBattleController");
				controllerGO = this.ToGameObject_Battle(_parent);
			} else if (this.Id.Equals(PANEL_TUNNELTHROUGH_TOKEN)) {
				UnityEngine.Debug.Log("Sale como: SWTunnelThroughController");
				controllerGO = this.ToGameObject_TunnelThrough(_parent);
			}

			return controllerGO;
		}
	}
}
