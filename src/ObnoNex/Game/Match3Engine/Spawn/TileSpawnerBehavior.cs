using System;
using System.Collections.Generic;
using UnityEngine;
using Extensions.Match3Engine.Match3Code.Spawn;

/// <summary>
/// Makes its board piece a spawner: when the piece is free and nothing can fall into it from
/// above, a new tile is made one cell before it (against gravity) and falls in through the piece's
/// SpawnerQueue. The tile is chosen by the rules, in this order: a rule shared by the tile spawner
/// controller that this spawner may give, the special rule while isSpecialSpawn, the first-time
/// rules, the tile spawn rules; with none of them, a normal tile of a random board colour.
/// </summary>
public class TileSpawnerBehavior : MonoBehaviour
{
	#region Static
	public static event Action<AbstractTile> OnSpawnedTile;
	public static bool isSpecialSpawn;
	public static List<TileSpawnerBehavior> allTileSpawners = new List<TileSpawnerBehavior>();
	#endregion

	#region Inspector Fields
	[Header("Spawn rules")]
	public List<TileSpawnRule> firstTimeSpawnRules = new List<TileSpawnRule>();
	public List<TileSpawnRule> tileSpawnRules = new List<TileSpawnRule>();
	public TileSpawnRule specialSpawnRule = new TileSpawnRule();
	public bool canSpawnMissionTiles = true;
	#endregion

	#region Fields
	[NonSerialized] public Match3BoardPiece boardPiece;
	SpawnerQueue spawnerQueue;
	#endregion

	#region Properties
	public bool isSpawning
	{
		get { return spawnerQueue != null && (spawnerQueue.IsSpawningTile() || spawnerQueue.IsQueueFull()); }
	}
	#endregion

	#region Unity Methods
	void Awake()
	{
		allTileSpawners.Add(this);
		InitComponent();
	}

	void OnDestroy()
	{
		allTileSpawners.Remove(this);
		if (spawnerQueue != null)
		{
			spawnerQueue.OnEndTileProcessed -= HandleOnEndTileProcessed;
		}
	}

	void Update()
	{
		if (boardPiece == null || boardPiece.Board == null || !boardPiece.CanReceiveTile())
		{
			return;
		}
		Match3BoardPiece above = boardPiece.TopLink;
		if (above != null && (above.Tile != null ? above.CanTileLeave() : above.CanReceiveTile() && above.CanBeFilledFromAbove()))
		{
			// A tile can still come from above.
			return;
		}
		if (Match3Manager.IsInstanceValid && Match3Manager.Instance.logic != null && !Match3Manager.Instance.logic.isMatch3EngineInitialized)
		{
			return;
		}
		SpawnTile();
	}
	#endregion

	#region Public Methods
	public void InitComponent()
	{
		// A copy made by CloneComponent (a spawner moved to a neighbouring piece) holds the
		// original's piece and queue; it takes the ones of its own object.
		if (boardPiece == null || boardPiece.gameObject != gameObject)
		{
			boardPiece = GetComponent<Match3BoardPiece>();
		}
		if ((spawnerQueue == null || spawnerQueue.gameObject != gameObject) && boardPiece != null)
		{
			spawnerQueue = boardPiece.GetComponent<SpawnerQueue>();
			if (spawnerQueue == null)
			{
				spawnerQueue = boardPiece.gameObject.AddComponent<SpawnerQueue>();
			}
			spawnerQueue.OnEndTileProcessed += HandleOnEndTileProcessed;
		}
		if (specialSpawnRule == null)
		{
			specialSpawnRule = new TileSpawnRule();
		}
	}

	/// <summary>
	/// Makes the next tile and puts it on the piece; it enters the piece from one cell before it.
	/// </summary>
	public AbstractTile SpawnTile()
	{
		Match3BoardRenderer boardRenderer = boardPiece.boardRenderer as Match3BoardRenderer;
		if (boardRenderer == null)
		{
			return null;
		}

		int tileColor;
		GameObject prefab = ChooseTile(boardRenderer, out tileColor);
		if (prefab == null)
		{
			return null;
		}

		AbstractTile tile = boardRenderer.CreateTile(prefab, boardPiece, tileColor, GetSpawnPosition());
		tile.gravity.isWaitingInSpawnQueue = true;
		boardPiece.Tile = tile;
		tile.InitComponent();

		spawnerQueue.spawnQueue.AddFirst(tile);
		spawnerQueue.InitProcess(0f);

		if (OnSpawnedTile != null)
		{
			OnSpawnedTile(tile);
		}
		Match3TurnDirector.RaiseOnTileCreated(tile);
		return tile;
	}
	#endregion

	#region Private Methods
	GameObject ChooseTile(Match3BoardRenderer boardRenderer, out int tileColor)
	{
		RuleEntry entry = null;

		TileSpawnerController spawnerController = Match3Manager.IsInstanceValid ? Match3Manager.Instance.tileSpawnerController : null;
		TileSpawnRule commonRule = spawnerController != null ? spawnerController.GetFirstTileSpawnRule() : null;
		if (commonRule != null && IsRuleAllowedHere(commonRule))
		{
			entry = commonRule.ruleEntries[UnityEngine.Random.Range(0, commonRule.ruleEntries.Count)];
			spawnerController.RemoveFirstTileSpawnRule();
		}
		if (entry == null && isSpecialSpawn && specialSpawnRule != null && specialSpawnRule.CanBeExecuted)
		{
			entry = specialSpawnRule.Execute();
		}
		if (entry == null)
		{
			entry = ExecuteFirstRule(firstTimeSpawnRules);
		}
		if (entry == null)
		{
			entry = ExecuteFirstRule(tileSpawnRules);
		}

		if (entry == null)
		{
			tileColor = 0;
			return boardRenderer.GetTilePrefab(TileType.Normal);
		}

		tileColor = entry.RuleTileColor;
		if (entry.tileToSpawn != null)
		{
			return entry.tileToSpawn.gameObject;
		}
		return boardRenderer.GetTilePrefab(entry.RuleTileType);
	}

	/// <summary>
	/// A shared rule is given only by the spawners whose special rule holds its entries.
	/// </summary>
	bool IsRuleAllowedHere(TileSpawnRule rule)
	{
		if (rule.ruleEntries == null || rule.ruleEntries.Count == 0 || specialSpawnRule == null)
		{
			return false;
		}
		foreach (RuleEntry ruleEntry in rule.ruleEntries)
		{
			if (specialSpawnRule.ruleEntries.Contains(ruleEntry))
			{
				return true;
			}
		}
		return false;
	}

	static RuleEntry ExecuteFirstRule(List<TileSpawnRule> rules)
	{
		if (rules == null)
		{
			return null;
		}
		foreach (TileSpawnRule rule in rules)
		{
			if (rule != null && rule.CanBeExecuted)
			{
				return rule.Execute();
			}
		}
		return null;
	}

	/// <summary>
	/// One cell before the piece, against its gravity.
	/// </summary>
	Vector3 GetSpawnPosition()
	{
		Vector3 position = boardPiece.LocalPosition;
		switch (boardPiece.gravityDirection)
		{
			case Match3BoardPiece.TileGravityDirection.Bottom:
			case Match3BoardPiece.TileGravityDirection.Top:
				position.y += Match3BoardRenderer.vertTileDistance * boardPiece.GravitySign;
				break;
			case Match3BoardPiece.TileGravityDirection.Left:
			case Match3BoardPiece.TileGravityDirection.Right:
				position.x += Match3BoardRenderer.horizTileDistance * boardPiece.GravitySign;
				break;
		}
		return position;
	}

	void HandleOnEndTileProcessed(AbstractTile tile)
	{
		if (tile != null && tile.gravity != null)
		{
			tile.gravity.isWaitingInSpawnQueue = false;
		}
	}
	#endregion
}
