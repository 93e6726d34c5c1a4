/*
 * Spawns mission tiles through the probability spawner, shows the collected count in an on-screen
 * indicator, and reports that count once to the missions manager. InitData must be called first.
 * It sets the limits, builds a one-entry spawn rule around the loaded mission tile prefab, and
 * adds that prefab to every board renderer. It then creates the indicator, either at once or when
 * the game UI finishes loading, and finally calls InitComponent to subscribe to board events. Each
 * destroyed mission tile flies to the indicator before it is counted, and the first free-fall
 * finish sends the running count.
 */
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.Game.Match3Engine.GameFlow;
using ObnoNex.UI;
using ObnoNex.Utils;
using ObnoNex.Missions.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ObnoNex.Game.Match3Engine.Tiles.RenneZoTiles.Controllers
{
	/// <summary>
	/// Progress record for a mission tile goal; color stays 0 unless passed, and rendererName stays
	/// null unless the five-argument constructor is used.
	/// </summary>
	public class MissionTileData
	{
		[TileType] public int tileType;
		[Colors] public int color;
		public int current;
		public int total;

		public string rendererName;

		public MissionTileData(int tileType, int current, int total)
		{
			this.tileType = tileType;
			this.current = current;
			this.total = total;
			color = 0;
		}

		public MissionTileData(int tileType, int current, int total, int color) 
			: this(tileType, current, total)
		{
			this.color = color;
		}

		public MissionTileData(int tileType, int current, int total, int color, string rendererName) : this(tileType, current, total, color)
		{
			this.rendererName = rendererName;
		}
	}

	public class MissionSpawnerController : ProbabilitySpawnerController
	{
		MissionTile tilePrefab;
		public int maxTilesToSpawnInLevel = 7;
		MissionTileData missionTileData = null;

		int MissionTileType { get { return Singleton<Match3Manager>.Instance.tileTypeAsset.GetTileByName("MissionTile"); } }

		private ObnoNex.UI.MissionTileIndicator missionIndicator = null;
		/// <summary>
		/// Counts only tiles whose fly-to-indicator animation has completed, not tiles merely
		/// destroyed.
		/// </summary>
		public int CollectedTiles { get { return deletedTiles; } }
		private LoseMoves loseCondition = null;
		int deletedTiles = 0;

		public MissionTileIndicator MissionTileIndicator { get { return missionIndicator; } }

		/// <summary>
		/// Ceiling for the computed spawn chance; a forced attempt bypasses it by using 100.
		/// </summary>
		int maxProbability;
		int acumulatedTotal = 0;
		bool collected = false;

		public MissionSpawnerController() : base() { }

		public override void InitComponent()
		{
			base.InitComponent();
			MissionTile.OnWillDestroy += OnDestroyTile;
			Match3Logic.OnFreeFallFinished += Match3Logic_OnFreeFallFinished;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			MissionTile.OnWillDestroy -= OnDestroyTile;
			Match3Logic.OnFreeFallFinished -= Match3Logic_OnFreeFallFinished;
		}

		public void InitData(MissionTileData _missionTileData)
		{
			missionTileData = _missionTileData;

			// Example: total 10 and current 2 leave 8 to collect, which the clamp reduces to 7;
			// current above total gives a negative value that clamps to 0, so nothing spawns.
			acumulatedTotal = missionTileData.total - missionTileData.current;
			totalTilesToSpawn = Mathf.Clamp(acumulatedTotal, 0, maxTilesToSpawnInLevel);
			this.maxTilesOnBoard = 3;

			maxTilesToSpawnPerTurn = 1;

			probability = 0;
			maxProbability = 60;
			forceTrySpanwnOnNextMove = true;
			loseCondition = Singleton<Match3Manager>.Instance.LoseCondition as LoseMoves;

			tilePrefab = Resources.Load<MissionTile>("SWTile_MissionTile");
			tilePrefab.rendererName = missionTileData.rendererName;

			var boardRends = UnityEngine.Object.FindObjectsOfType<Match3BoardRenderer>().ToList();
			foreach (var boardRend in boardRends)
			{
				boardRend.tilesPrefabs = boardRend.tilesPrefabs.AddItemToArray(tilePrefab.gameObject);
			}

			// The rule holds a single entry, so the base class tracks exactly one tile type.
			RuleEntry entry = new RuleEntry();
			entry.tileToSpawn = tilePrefab;
			spawnRule = new TileSpawnRule();
			spawnRule.ruleEntries.Add(entry);

			// If the UI is already up, the indicator is built at once; otherwise the handler waits
			// for the load event and unsubscribes itself, so it runs a single time.
			if (Singleton<SWGame>.Instance.UI != null && Singleton<SWGame>.Instance.UI.IsInitialized)
			{
				GameUiController_OnGameUiLoaded();
			}
			else
			{
				GameUiController.OnGameUiLoaded += GameUiController_OnGameUiLoaded;
			}

			// Must come after spawnRule is assigned, because the base InitComponent reads its
			// entries to build the list of tile types it counts on the board.
			InitComponent();
		}

		private void GameUiController_OnGameUiLoaded()
		{
			Debug.Log("MissionSpawnerController -> GameUiController_OnGameUiLoaded");
			GameUiController.OnGameUiLoaded -= GameUiController_OnGameUiLoaded;

			Transform container;

			ObnoNex.UI.MissionTileIndicator prefab = Resources.Load<MissionTileIndicator>("MissionTileIndicatorVersus");

			container = Singleton<SWGame>.Instance.UI.transform.FindChild("MainCanvas").FindChild("RightContainer"); //Versus.


			// The prefab's local position and scale are captured before parenting and reapplied
			// after, so the indicator keeps its authored layout inside the container.
			Vector3 localPos = prefab.transform.localPosition;
			Vector3 localScale = prefab.transform.localScale;

			GameObject go = GameObject.Instantiate(prefab.gameObject);
			go.transform.SetParent(container.transform);

			go.transform.localScale = localScale;
			go.transform.localRotation = Quaternion.identity;
			go.transform.localPosition = localPos;
			 
			
			Sprite missionTileSprite = Singleton<DordaTo>.Instance.atlasLoader.GetGameSpriteFromAtlas(this.tilePrefab.rendererName + ".png");

			missionIndicator = go.GetComponent<MissionTileIndicator>();
			missionIndicator.Init(missionTileSprite, missionTileData.current, missionTileData.total);
		}

		bool IsBattleMode(AbstractWinCondition winCondition)
		{
			if (winCondition as SWBattleModeWinCondition != null)
				return true;

			var multipleWinCondition = winCondition as MultipleWinConditions;
			if (multipleWinCondition != null)
			{
				foreach (var condition in multipleWinCondition.winConditionsList)
				{
					if (condition as SWBattleModeWinCondition != null)
						return true;
				}
			}

			return false;
		}

		protected override bool CanSpawnByProbability()
		{
			// A forced attempt uses 100, which passes the base roll every time because that roll
			// never exceeds 99.
			probability = forceTrySpanwnOnNextMove ? 100 : CalculeProbability();
			return base.CanSpawnByProbability();
		}

		protected virtual int CalculeProbability()
		{
			// Example: 20 starting moves with 15 left gives 0.25; with objective progress 0.4 the
			// larger value yields 40, while 0.9 would be capped at maxProbability 60.
			float movePercent = loseCondition != null ? 1f - ((float)(loseCondition.RemainingMoves) / (float)loseCondition.StartMoves) : 1f;
			float objectivePercent = Singleton<Match3Manager>.Instance.WinConditions.CalculateObjectiveProgress();

			float f = (100f * Mathf.Max(objectivePercent, movePercent));

			return Mathf.Clamp((int)f, 0, maxProbability);
		}

		/// <summary>
		/// Unlike the base version, only spawners flagged to spawn mission tiles receive the rule,
		/// and spawnersToIgnore is not consulted; entries already present are not added twice.
		/// </summary>
		protected override void CheckSpawners()
		{
			List<TileSpawnerBehavior> spawnersToUse = new List<TileSpawnerBehavior>();
			foreach (var spawner in spawners)
			{
				if (spawner.canSpawnMissionTiles)
				{
					spawnersToUse.Add(spawner);
				}
			}

			foreach (var spawner in spawnersToUse)
			{
				foreach (var entry in spawnRule.ruleEntries)
				{
					if (!spawner.specialSpawnRule.ruleEntries.Contains(entry))
						spawner.specialSpawnRule.ruleEntries.Add(entry);
				}
			}
		}

		private void Match3Logic_OnFreeFallFinished()
		{
			// Reports the count as it stands at the first free-fall finish; later collections are
			// not sent.
			if (!collected)
			{
				var tilesCollected = new List<CollectTileData>();
				tilesCollected.Add(new CollectTileData(MissionTileType, deletedTiles));

				Singleton<DordaTo>.Instance.missionsManager.CollectTiles(tilesCollected);
				collected = true;
			}
		}

		void OnDestroyTile(MissionTile tile)
		{
			if (missionIndicator == null)
			{
				Debug.Log("<color=red>MISSION TILE INDICATOR NULL</color>");
				return;
			}

			Singleton<RenneZoUtils>.Instance.CreateFakeTileAndMoveBetweenCameras(tile, missionIndicator.image.transform, new RenneZoUtils.TweenMoveProperties(), null,
				(go) =>
				{
					// Counting happens in the completion callback, after the fake tile reaches the
					// indicator image.
					deletedTiles++;
					missionIndicator.SetCount(deletedTiles);
				});
		}
	}
}
