using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds the grid of a match-3 board: every Match3BoardPiece below this object takes the cell of
/// its local position (columns of horizontalTileDistance to the right, rows of
/// verticalTileDistance downwards from the top piece), the BoardData is filled, pieces are linked,
/// tiles already placed on pieces are kept and every other playable piece (not a tunnel piece, which
/// tiles only pass through) gets a normal tile of a random colour that makes no match.
/// </summary>
[RequireComponent(typeof(BoardData))]
public class Match3BoardRenderer : AbstractBoardRenderer
{
	#region Static
	public static float horizTileDistance = 1f;
	public static float vertTileDistance = 1f;

	public static float halfHorizTileDistance
	{
		get { return horizTileDistance * 0.5f; }
	}

	public static float halfVertTileDistance
	{
		get { return vertTileDistance * 0.5f; }
	}

	public static float sqrVertTileDistance
	{
		get { return vertTileDistance * vertTileDistance; }
	}

	public static event Action OnBordersNeedRecalculation;

	public static void LaunchEventBordersNeedRecalculation()
	{
		if (OnBordersNeedRecalculation != null)
		{
			OnBordersNeedRecalculation();
		}
	}
	#endregion

	#region Inspector Fields
	[Header("Board renderer")]
	public float horizontalTileDistance = 1f;
	public float verticalTileDistance = 1f;
	[Tooltip("Every tile prefab the board can spawn; tiles are found by their tileType.")]
	public GameObject[] tilesPrefabs = new GameObject[0];
	[Range(1, 7)]
	public int maximumNumBoardColors = 5;
	public float maxTimeDelayedForTilesToAppear = 0.3f;
	#endregion

	#region Fields
	[NonSerialized] public BoardData boardData;
	bool hasToWaitToDoAppearEffect = true;
	bool isInitialized;
	#endregion

	#region Properties
	/// <summary>
	/// True until the board is shown; tile renderers wait for it before their appear effect.
	/// </summary>
	public bool HasToWaitToDoAppearEffect
	{
		get { return hasToWaitToDoAppearEffect; }
	}
	#endregion

	#region Unity Methods
	void Awake()
	{
		boardData = GetComponent<BoardData>();
		if (boardData == null)
		{
			boardData = gameObject.AddComponent<BoardData>();
		}
		Match3Logic.OnShowBoard += HandleOnShowBoard;
	}

	void OnDestroy()
	{
		Match3Logic.OnShowBoard -= HandleOnShowBoard;
	}
	#endregion

	#region Public Methods
	public override void InitializeBoardRenderer()
	{
		if (isInitialized)
		{
			return;
		}
		isInitialized = true;

		horizTileDistance = horizontalTileDistance;
		vertTileDistance = verticalTileDistance;

		BuildGrid();
		PlaceInitialTiles();

		RaiseOnBoardFinishedSetup();
	}

	/// <summary>
	/// Puts a new tile of the type (and colour; 0 picks a random board colour for tiles that have
	/// one) on the piece at the cell, in place of the tile it held; the old tile is left to the
	/// caller. Raises Match3TurnDirector.OnTileCreated unless raiseCreatedEvent is false.
	/// </summary>
	public AbstractTile SpawnSpecificTileAt(BoardCoord coord, int tileType, int tileColor = 0, bool raiseCreatedEvent = true)
	{
		Match3BoardPiece piece = boardData[coord] as Match3BoardPiece;
		if (piece == null)
		{
			Debug.LogError(string.Format("[Match3BoardRenderer] - SpawnSpecificTileAt: no piece at {0}", coord));
			return null;
		}

		GameObject prefab = GetTilePrefab(tileType);
		if (prefab == null)
		{
			Debug.LogError(string.Format("[Match3BoardRenderer] - SpawnSpecificTileAt: no prefab for tile type {0}", tileType));
			return null;
		}

		AbstractTile tile = CreateTile(prefab, piece, tileColor, piece.LocalPosition);
		piece.Tile = tile;
		tile.InitComponent();

		if (raiseCreatedEvent)
		{
			Match3TurnDirector.RaiseOnTileCreated(tile);
		}
		return tile;
	}

	/// <summary>
	/// A new tile from the prefab, placed at the local position and linked to nothing yet.
	/// </summary>
	public AbstractTile CreateTile(GameObject prefab, Match3BoardPiece piece, int tileColor, Vector3 localPosition)
	{
		GameObject go = Instantiate(prefab);
		go.name = prefab.name;
		go.transform.SetParent(piece.transform.parent, false);
		go.transform.localPosition = localPosition;

		AbstractTile tile = go.GetComponent<AbstractTile>();
		if (tile.canHaveColor)
		{
			tile.tileColor = tileColor > 0 ? tileColor : GetRandomColor();
		}
		tile.boardRenderer = this;
		tile.board = boardData;
		return tile;
	}

	public GameObject GetTilePrefab(int tileType)
	{
		foreach (GameObject prefab in tilesPrefabs)
		{
			if (prefab == null)
			{
				continue;
			}
			AbstractTile tile = prefab.GetComponent<AbstractTile>();
			if (tile != null && tile.tileType == tileType)
			{
				return prefab;
			}
		}
		return null;
	}

	/// <summary>
	/// One of the board's colours, through the level's generic colour table.
	/// </summary>
	public int GetRandomColor()
	{
		int index = UnityEngine.Random.Range(0, maximumNumBoardColors);
		return RuleEntry.genericColors[index % RuleEntry.genericColors.Length];
	}

	/// <summary>
	/// Centre of the grid in world space.
	/// </summary>
	public Vector3 GetBoardCenter()
	{
		Vector3 min = Vector3.positiveInfinity;
		Vector3 max = Vector3.negativeInfinity;
		bool any = false;

		boardData.ApplyActionToAll(piece =>
		{
			min = Vector3.Min(min, piece.transform.position);
			max = Vector3.Max(max, piece.transform.position);
			any = true;
		});
		return any ? (min + max) * 0.5f : transform.position;
	}
	#endregion

	#region Private Methods
	void HandleOnShowBoard(float delay, float duration)
	{
		hasToWaitToDoAppearEffect = false;
	}

	/// <summary>
	/// Gives every piece its cell from its position and fills the grid.
	/// </summary>
	void BuildGrid()
	{
		Match3BoardPiece[] pieces = GetComponentsInChildren<Match3BoardPiece>(true);
		if (pieces.Length == 0)
		{
			boardData.Init(0, 0);
			return;
		}

		float minX = float.MaxValue;
		float maxY = float.MinValue;
		foreach (Match3BoardPiece piece in pieces)
		{
			minX = Mathf.Min(minX, piece.LocalPosition.x);
			maxY = Mathf.Max(maxY, piece.LocalPosition.y);
		}

		int rows = 0;
		int columns = 0;
		BoardCoord[] coords = new BoardCoord[pieces.Length];
		for (int i = 0; i < pieces.Length; i++)
		{
			int col = Mathf.RoundToInt((pieces[i].LocalPosition.x - minX) / horizontalTileDistance);
			int row = Mathf.RoundToInt((maxY - pieces[i].LocalPosition.y) / verticalTileDistance);
			coords[i] = new BoardCoord(row, col);
			rows = Mathf.Max(rows, row + 1);
			columns = Mathf.Max(columns, col + 1);
		}

		boardData.Init(rows, columns);
		for (int i = 0; i < pieces.Length; i++)
		{
			pieces[i].BoardPosition = coords[i];
			pieces[i].Board = boardData;
			boardData[coords[i]] = pieces[i];
		}

		foreach (Match3BoardPiece piece in pieces)
		{
			piece.InitComponent(this);
		}
		foreach (Match3BoardPiece piece in pieces)
		{
			piece.UpdateLinks();
		}
	}

	/// <summary>
	/// Tiles already under a piece stay on it; every other playable piece gets a normal tile whose
	/// colour makes no line of three with the tiles to its left and above.
	/// </summary>
	void PlaceInitialTiles()
	{
		List<AbstractTile> createdTiles = new List<AbstractTile>();

		foreach (AbstractTile placedTile in GetComponentsInChildren<AbstractTile>(true))
		{
			Match3BoardPiece piece = placedTile.GetComponentInParent<Match3BoardPiece>();
			if (piece == null || piece.Tile != null)
			{
				continue;
			}
			placedTile.transform.SetParent(piece.transform.parent, true);
			placedTile.transform.localPosition = piece.LocalPosition;
			placedTile.boardRenderer = this;
			placedTile.board = boardData;
			piece.Tile = placedTile;
			createdTiles.Add(placedTile);
		}

		GameObject normalPrefab = GetTilePrefab(TileType.Normal);
		for (int row = 0; row < boardData.numRows; row++)
		{
			for (int col = 0; col < boardData.numColumns; col++)
			{
				Match3BoardPiece piece = boardData[row, col] as Match3BoardPiece;
				if (piece == null || piece.Tile != null || piece.IsEmpty || piece.isTunnelPiece || normalPrefab == null)
				{
					continue;
				}

				AbstractTile tile = CreateTile(normalPrefab, piece, GetColorWithoutMatch(row, col), piece.LocalPosition);
				piece.Tile = tile;
				createdTiles.Add(tile);
			}
		}

		foreach (AbstractTile tile in createdTiles)
		{
			tile.InitComponent();
		}
	}

	int GetColorWithoutMatch(int row, int col)
	{
		List<int> candidates = new List<int>();
		for (int i = 0; i < maximumNumBoardColors; i++)
		{
			int color = RuleEntry.genericColors[i % RuleEntry.genericColors.Length];
			if (!SameColor(row, col - 1, color) || !SameColor(row, col - 2, color))
			{
				if ((!SameColor(row - 1, col, color) || !SameColor(row - 2, col, color))
					&& (!SameColor(row - 1, col, color) || !SameColor(row, col - 1, color) || !SameColor(row - 1, col - 1, color)))
				{
					candidates.Add(color);
				}
			}
		}
		if (candidates.Count == 0)
		{
			return GetRandomColor();
		}
		return candidates[UnityEngine.Random.Range(0, candidates.Count)];
	}

	bool SameColor(int row, int col, int color)
	{
		AbstractBoardPiece piece = boardData[row, col];
		return piece != null && piece.Tile != null && piece.Tile.canHaveColor && piece.Tile.tileColor == color;
	}
	#endregion
}
