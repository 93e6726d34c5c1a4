/*
 * Decides when, and how many, of a rule's tile types are added to the board's spawners, tracking
 * how many are on the board, queued and destroyed. InitComponent resets state and subscribes to
 * static board and turn events. The show-board event loads the spawners, snapshots the on-board
 * count and can derive the spawn total from a collect-tiles win condition. Each new move, run
 * under a move-turn lock, advances the turn counters and can arm spawning. Each destroyed tile,
 * run under a destroy-turn lock, counts destroyed rule tiles. When spawning is armed and the
 * number and board limits allow it, it attaches the rule to spawners and queues spawns with the
 * shared tile spawner controller.
 */
using System.Collections.Generic;
using Extensions.Match3Engine.Match3Code.Spawn;
using ElmeNex.Core.Utils;
using System;
using System.Linq;
using ObnoNex.Utils;

namespace ObnoNex.Game.Match3Engine.Tiles.RenneZoTiles.Controllers
{
    using UnityRandom = UnityEngine.Random;
    using UnityEngine;

	public class SpecificTileSpawnerController : AbstractBoardController
	{
		/// <summary>
		/// Armed by NewMove or by a forced attempt, and cleared after each spawn decision in
		/// TileDestroyed.
		/// </summary>
		[SerializeField]
		private bool canSpawn = false;
		private int tilesSpawnedThisTurn = 0;
		private int tileTypeCount = 0;
		/// <summary>
		/// Rule tiles counted on the board when it is shown; this count is part of both the spawn
		/// goal and the numeric limit.
		/// </summary>
		private int initialTilesTypeCount = 0;
		protected int totalTilesDestroyed = 0;

		[Space(5), Tooltip("Paranolla de clase, poner el size a N y arrastrar los tiles deseado a la casilla correspondiente, NO TOCAR NADA MAS")]
		public TileSpawnRule spawnRule;

		[Tooltip("Si es marcado se auto calcularan segun el objetivo de la wincondition")]
		public bool autoCalculeByWinCondition = false;

		[Tooltip("Si es marcado no hay limite de CANTIDAD TOTAL de tiles a spawnear")]
		public bool isInfiniteSpawner = false;

		[Tooltip("Si isInfiniteSpawner no esta marcado, entonces es el limite de la CANTIDAD TOTAL de tiles a spawnear")]
		public int totalTilesToSpawn;

		[Tooltip("Turnos con la logica bloqueada desde el INICIO del tablero hasta que transcurran los turnos especificados (No se aplica si no queda ningun dropper en tablero)")]
		public int initialTurnsDelay = 0;

		[Tooltip("La cantidad de turnos que tienen que transcurrir para que la logica haga un INTENTO DE SPAWNEO")]
		public int turnsToSpawn = 1;

		[Tooltip("Numero MAXIMO de tiles a spawnear por cada INTENTO DE SPAWNEO")]
		public int maxTilesToSpawnPerTurn;

		[Tooltip("Si la cantidad de tiles en tablero es mayor o igual a este valor, los INTENTOS DE SPAWNEO seran FALLIDOS")]
		public int maxTilesOnBoard;

		[Tooltip("Lista de spawners donde NO SE SPAWNEARAN tiles especificos")]
		public List<TileSpawnerBehavior> spawnersToIgnore;

		/// <summary>
		/// While true, the next destroyed tile arms spawning regardless of the turn counters; it is
		/// cleared once a spawn request is made.
		/// </summary>
		public bool forceTrySpanwnOnNextMove = true;
		private List<int> tileTypes = new List<int>();
		private List<int> toIgnoreTypes = new List<int>();
		protected List<TileSpawnerBehavior> spawners = new List<TileSpawnerBehavior>();

		protected TileSpawnerController tileSpawnerController;
		protected int generalTurnCounter = 0;
		protected int localTurnCounter = 0;

		public SpecificTileSpawnerController() : base() { }

		private void OnDisable()
		{
			TileSpawnerBehavior.OnSpawnedTile -= HandleOnSpawnedTile;
			Match3TurnDirector.OnAnyTileDestroyed -= HandleOnAnyTileDestroyed;
			Match3Logic.OnTileSpawnersMoved -= HandleOnTileSpawnersMoved;
			Match3Logic.OnFreeFall -= HandleOnFreeFall;
			BoardAnimations.OnUserStartedTilesSwitch -= HandleOnUserStartedTilesSwitch;
			Match3TurnDirector.OnNewMove -= HandleOnNewMove;
			Match3Logic.OnShowBoard -= HandleOnShowBoard;
		}

		protected virtual void OnDestroy()
		{
		}

		public override void InitComponent()
		{
			TileSpawnerBehavior.OnSpawnedTile += HandleOnSpawnedTile;
			Match3TurnDirector.OnAnyTileDestroyed += HandleOnAnyTileDestroyed;
			Match3Logic.OnTileSpawnersMoved += HandleOnTileSpawnersMoved;
			Match3Logic.OnFreeFall += HandleOnFreeFall;
			BoardAnimations.OnUserStartedTilesSwitch += HandleOnUserStartedTilesSwitch;
			Match3TurnDirector.OnNewMove += HandleOnNewMove;
			Match3Logic.OnShowBoard += HandleOnShowBoard;

			tileTypes = new List<int>();
			spawners = new List<TileSpawnerBehavior>();

			canSpawn = false;
			tilesSpawnedThisTurn = 0;
			tileTypeCount = 0;
			totalTilesDestroyed = 0;

			toIgnoreTypes = new List<int>();

			generalTurnCounter = 0;
			localTurnCounter = 0;

			tileSpawnerController = Singleton<Match3Manager>.Instance.tileSpawnerController;

			// spawnRule must be assigned before this call, because its entries become the tile
			// types counted on the board.
			foreach (RuleEntry entry in spawnRule.ruleEntries)
			{
				tileTypes.Add(entry.tileToSpawn.tileType);
			}
		}

		void HandleOnSpawnedTile(AbstractTile tile)
		{
			for (int i = 0; i < spawnRule.ruleEntries.Count; i++)
			{
				if (tile.tileType == spawnRule.ruleEntries[i].tileToSpawn.tileType)
				{
					tilesSpawnedThisTurn++;
					break;
				}
			}
		}

		void HandleOnShowBoard(float arg1, float arg2)
		{
			LoadAllSpawners();
			tileTypeCount = TileTypeCount();
			initialTilesTypeCount = tileTypeCount;

			// Example: a collect-tiles goal of 20 for a rule type with 5 already on the board sets
			// totalTilesToSpawn to 15; the first matching pair wins.
			if (autoCalculeByWinCondition)
			{
				bool calculed = false;
				var multipleWinCondition = Singleton<Match3Manager>.Instance.WinConditions as MultipleWinConditions;

				if (multipleWinCondition != null)
				{
					foreach (var condition in multipleWinCondition.winConditionsList)
					{
						var collectTilesCondition = condition as WinCollectTiles;

						if (collectTilesCondition != null)
						{
							foreach (var pair in collectTilesCondition.destroyTiles)
							{
								foreach (var entry in spawnRule.ruleEntries)
								{
									if (pair.tileType.Equals(entry.RuleTileType))
									{
										float number = pair.number;

										totalTilesToSpawn = (int)(number - initialTilesTypeCount);
										calculed = true;
										break;
									}
								}

								if (calculed)
									break;
							}
						}

						if (calculed)
							break;
					}
				}

				// With no matching goal the flag turns off, and a total of 0 then makes the
				// spawner unlimited.
				if (!calculed)
				{
					autoCalculeByWinCondition = false;

					if (totalTilesToSpawn == 0)
					{
						isInfiniteSpawner = true;
					}
				}
			}
		}

		void HandleOnUserStartedTilesSwitch(AbstractTile arg1, AbstractTile arg2)
		{
			tileTypeCount = TileTypeCount();
		}

		void HandleOnNewMove(AbstractTile arg1, AbstractTile arg2)
		{
			// The lock holds the turn until NewMove runs and calls UnlockMoveTurn, which every
			// path through NewMove reaches.
			Match3Manager.Instance.match3TurnDirector.LockMoveTurn(this, Match3TurnDirector.TurnStates.Basic, 0,
				() => { NewMove(arg1, arg2); });
		}

		private void NewMove(AbstractTile arg1, AbstractTile arg2)
		{
			generalTurnCounter++; localTurnCounter++;
			tilesSpawnedThisTurn = 0;

			// Example: with a delay of 3 and turnsToSpawn of 2, spawning is armed on moves 3 and
			// 5. Move 2 is skipped because the delay still holds, though the local counter keeps
			// growing. With no rule tiles on the board, the delay is skipped.
			if (generalTurnCounter >= initialTurnsDelay || tileTypeCount == 0)
			{
				if (localTurnCounter >= turnsToSpawn)
				{
					canSpawn = true;
					localTurnCounter = 0;
				}
			}

			Match3Manager.Instance.match3TurnDirector.UnlockMoveTurn(this, Match3TurnDirector.TurnStates.Basic);
		}

		void HandleOnAnyTileDestroyed(AbstractTile tile)
		{
			Match3Manager.Instance.match3TurnDirector.LockDestroyTurn(this, Match3TurnDirector.TurnStates.Basic, 0,
				() => { TileDestroyed(tile); });
		}

		void HandleOnTileSpawnersMoved()
		{
			//ReLoad all the spawners in the scene
			LoadAllSpawners();
		}

		void HandleOnFreeFall()
		{
			// Disabling the component makes Unity call OnDisable, which unsubscribes every event,
			// so this controller stops reacting once a free fall starts.
			this.enabled = false;
		}

		private void TileDestroyed(AbstractTile tile)
		{
			if (ContainsSpawnTileType(tile.tileType))
			{
				totalTilesDestroyed++;
			}

			if (forceTrySpanwnOnNextMove)
			{
				canSpawn = true;
			}

			if (!canSpawn)
				return;

			foreach (var entry in spawnRule.ruleEntries)
			{
				// If any rule type is ignored, the method returns without clearing canSpawn, so
				// spawning stays armed for the next destroyed tile.
				if (toIgnoreTypes.Contains(entry.tileToSpawn.tileType))
				{
					return;
				}
			}

			CheckSpawners();

			tileTypeCount = TileTypeCount();
			if (CanSpawn())
			{
				forceTrySpanwnOnNextMove = false;

				int commonCount = tileSpawnerController.GetCommonTileSpawnRuleCount(spawnRule);
				// Caps spawns per attempt at maxTilesToSpawnPerTurn, with a minimum of 1; for
				// example, 2 per turn with none queued gives 2.
				int maxSpawn = Mathf.Clamp(maxTilesToSpawnPerTurn, 1, Mathf.Abs(commonCount - maxTilesToSpawnPerTurn));

				if (!isInfiniteSpawner)
				{
					int commonSpawnCount = tileSpawnerController.GetCommonTileSpawnRuleCount(spawnRule);

					// Example: a total of 10 plus 5 initial makes a goal of 15; 4 on board, 1
					// queued and 8 destroyed account for 13, so at most 2 more are queued.
					float totaSpawnGoal = (totalTilesToSpawn + initialTilesTypeCount);
					int tilesSomewhere = (int)Mathf.Abs(tileTypeCount + commonSpawnCount + totalTilesDestroyed);

					maxSpawn = Mathf.Clamp(maxSpawn, 1, (int)(totaSpawnGoal - tilesSomewhere));
				}

				tileSpawnerController.AddCommonTileSpawnRule(spawnRule, maxSpawn);
			}

			// Cleared on every path that reaches this line, so one armed state yields at most one
			// spawn request.
			canSpawn = false;
		}

		private bool ContainsSpawnTileType(int tileType)
		{
			bool destroyed = false;

			foreach (var entry in spawnRule.ruleEntries)
			{
				if (entry.RuleTileType.Equals(tileType))
				{
					destroyed = true;
					break;
				}
			}

			return destroyed;
		}

		protected virtual void CheckSpawners()
		{
			foreach (var spawner in spawners)
			{
				if (!spawnersToIgnore.Contains(spawner))
				{
					AddSpecialSpawnRule(spawner);
				}
			}
		}

		protected void AddSpecialSpawnRule(TileSpawnerBehavior spawner)
		{
			foreach (var entry in spawnRule.ruleEntries)
			{
				if (!spawner.specialSpawnRule.ruleEntries.Contains(entry))
					spawner.specialSpawnRule.ruleEntries.Add(entry);
			}
		}

		/// <summary>
		/// Spawning needs both the total-number limit and the on-board limit; the second is checked
		/// only when the first passes.
		/// </summary>
		protected virtual bool CanSpawn()
		{
			int commonSpawnCount = tileSpawnerController.GetCommonTileSpawnRuleCount(spawnRule);
			bool canByNumber = CanByNumber(commonSpawnCount);

			bool canByMaxOnBoard = canByNumber && CanByMaxOnBoard(commonSpawnCount);

			bool canSpawn = canByNumber && canByMaxOnBoard;

			return canSpawn;
		}

		protected virtual bool CanByNumber(int commonListCount)
		{
			// Example: 4 on board, 1 queued and 8 destroyed give 13, which is below a goal of 15,
			// so spawning is allowed.
			bool can = isInfiniteSpawner ||
					   Mathf.Abs(tileTypeCount + commonListCount + totalTilesDestroyed) < totalTilesToSpawn + initialTilesTypeCount;

			return can;
		}

		protected virtual bool CanByMaxOnBoard(int commonListCount)
		{
			// Example: with maxTilesOnBoard 3, two tiles on board plus one queued reach 3 and
			// block the attempt.
			bool can = Mathf.Abs(tileTypeCount + commonListCount) < maxTilesOnBoard;

			return can;
		}

		/// <summary>
		/// Uses each tile's final type; a type listed twice in the rule counts each matching tile
		/// twice.
		/// </summary>
		private int TileTypeCount()
		{
			BoardData boardData = Match3Manager.Instance.boardData;

			int count = 0;

			for (int row = 0; row < boardData.numRows; row++)
			{
				for (int column = 0; column < boardData.numColumns; column++)
				{
					foreach (int type in tileTypes)
					{
						if (boardData[row, column] != null)
						{
							if (boardData[row, column].Tile != null)
							{
								int tileType = boardData[row, column].Tile.GetFinalTileType();

								if (tileType == type)
								{
									count++;
								}
							}
						}
					}
				}
			}

			return count;
		}

		/// <summary>
		/// Appends without clearing, so repeated loads can list a spawner more than once;
		/// AddSpecialSpawnRule still adds each entry only once per spawner.
		/// </summary>
		private void LoadAllSpawners()
		{
			BoardData boardData = Match3Manager.Instance.boardData;

			TileSpawnerBehavior[] spawnersLoaded = boardData.GetComponentsInChildren<TileSpawnerBehavior>();

			foreach (TileSpawnerBehavior spawner in spawnersLoaded)
			{
				spawners.Add(spawner);
			}
		}

		/// <summary>
		/// While any rule tile type is in this list, destroyed tiles do not trigger spawning.
		/// </summary>
		public void AddToIgnoreTypesList(int tileType)
		{
			if (!toIgnoreTypes.Contains(tileType))
			{
				toIgnoreTypes.Add(tileType);
			}
		}

		public void RemoveFromIgnoreTypesList(int tileType)
		{
			if (toIgnoreTypes.Contains(tileType))
			{
				toIgnoreTypes.Remove(tileType);
			}
		}
	}
}
