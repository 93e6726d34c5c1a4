/*
 * On entering, places a given tile type and color on up to numberToSpawn board cells and finishes
 * at once. GenerateList picks the candidate cells: the configured positions, or every existing
 * board piece when none are configured. It then shuffles them so the first numberToSpawn form a
 * random pick. Positions are stored as (column, row) vectors, while the board is indexed [row,
 * column]. InitData copies editorData, so lists filled at run time never change the editor's copy.
 */
using System.Collections.Generic;
using ObnoNex.Utils;
using UnityEngine;

public class SpawnTileOnBoardAction : AbstractAction
{
	private BoardData board;

	public SpawnTileOnBoardAction.SpawnTileOnBoardActionData editorData = new SpawnTileOnBoardAction.SpawnTileOnBoardActionData();

	protected SpawnTileOnBoardAction.SpawnTileOnBoardActionData Data
	{
		get
		{
			return (SpawnTileOnBoardAction.SpawnTileOnBoardActionData)this.data;
		}
	}

	public override void InitData()
	{
		this.data = new SpawnTileOnBoardAction.SpawnTileOnBoardActionData(this.editorData);
	}

	public override void InitComponent()
	{
		base.InitComponent();
	}

	public override void DestroyComponent()
	{
		base.DestroyComponent();
	}

	public override void OnEnter()
	{
		base.OnEnter();
		this.SpawnTiles();
		// Done once the tiles are on the board, as the other board actions; otherwise its character stops here.
		base.RaiseOnFinishAction();
	}

	private void SpawnTiles()
	{
		this.GenerateList();
		// Stops at whichever limit comes first: numberToSpawn 3 with only 2 positions spawns 2
		// tiles.
		for (int i = 0; i < this.Data.numberToSpawn && i < this.Data.positionsOnBoard.Count; i++)
		{
			Vector2 vector = this.Data.positionsOnBoard[i];
			// y holds the row and x the column, so the vector is swapped into the board's [row,
			// column] indexer; null pieces are skipped.
			AbstractBoardPiece abstractBoardPiece = this.board[(int)vector.y, (int)vector.x];
			if (abstractBoardPiece != null)
			{
				// The tile the new one takes the place of goes, as in the other spawning actions.
				AbstractTile replaced = abstractBoardPiece.Tile;
				ElmeNex.Core.Utils.Singleton<Match3Manager>.Instance.ActiveBoard.boardRenderer.SpawnSpecificTileAt(abstractBoardPiece.BoardPosition, this.Data.tileToSpawn.tileType, this.Data.tileToSpawn.tileColor, false);
				if (replaced != null)
				{
					replaced.DestroyGameObject();
				}
			}
		}
	}

	private void GenerateList()
	{
		this.board = ElmeNex.Core.Utils.Singleton<Match3Manager>.Instance.boardData;
		// The list is filled only when empty, so the list built on the first entry stays in the
		// running data. Later entries reuse and reshuffle it.
		if (this.Data.positionsOnBoard.Count == 0 && this.board != null)
		{
			for (int i = 0; i < this.board.numRows; i++)
			{
				for (int j = 0; j < this.board.numColumns; j++)
				{
					AbstractBoardPiece abstractBoardPiece = this.board[i, j];
					if (abstractBoardPiece != null)
					{
						// Stored as (col, row) to match the layout of configured positions.
						Vector2 item = new Vector2((float)abstractBoardPiece.BoardPosition.col, (float)abstractBoardPiece.BoardPosition.row);
						this.Data.positionsOnBoard.Add(item);
					}
				}
			}
		}
		// Shuffled on every call, so configured positions are also taken in random order.
		ListExtensions.Shuffle<Vector2>(this.Data.positionsOnBoard);
	}

	public override Dictionary<string, object> Serialize()
	{
		return new Dictionary<string, object>
		{
			{
				base.GetType().Name,
				this.Data.Serialize()
			}
		};
	}

	public override void Deserialize(object jsonData)
	{
		this.editorData = new SpawnTileOnBoardAction.SpawnTileOnBoardActionData();
		this.editorData.Deserialize(jsonData);
	}

	public class SpawnTileOnBoardActionData : AbstractAction.AbstractActionData
	{
		public AbstractAction.AbstractActionData.TileSpawnInfo tileToSpawn;

		public List<Vector2> positionsOnBoard;

		public int numberToSpawn = 1;

		public SpawnTileOnBoardActionData(SpawnTileOnBoardAction.SpawnTileOnBoardActionData other) : base(other)
		{
			this.tileToSpawn = new AbstractAction.AbstractActionData.TileSpawnInfo(other.tileToSpawn);
			// Makes a fresh list, so filling and shuffling in GenerateList leave the source list
			// untouched; a null source gives an empty list.
			this.positionsOnBoard = ((other.positionsOnBoard != null) ? new List<Vector2>(other.positionsOnBoard) : new List<Vector2>());
			this.numberToSpawn = other.numberToSpawn;
		}

		public SpawnTileOnBoardActionData() : base()
		{
			this.tileToSpawn = new AbstractAction.AbstractActionData.TileSpawnInfo();
			this.positionsOnBoard = new List<Vector2>();
			this.numberToSpawn = 1;
		}

		public override Dictionary<string, object> Serialize()
		{
			Dictionary<string, object> dictionary = base.Serialize();
			dictionary.Add("tileToSpawn", this.tileToSpawn.Serialize());
			dictionary.Add("numberToSpawn", this.numberToSpawn);
			// An empty list writes no key. It then loads back empty, and the cells are taken from
			// the board at spawn time.
			if (this.positionsOnBoard.Count > 0)
			{
				List<Vector2SerializeData> list = new List<Vector2SerializeData>();
				foreach (Vector2 v in this.positionsOnBoard)
				{
					list.Add(new Vector2SerializeData(v));
				}
				dictionary.Add("positionsOnBoard", list);
			}
			return dictionary;
		}

		public override void Deserialize(object jsonData)
		{
			base.Deserialize(jsonData);
			Dictionary<string, object> jsonDictionary = (Dictionary<string, object>)jsonData;
			// Read from where Serialize writes it.
			this.tileToSpawn.Deserialize(jsonDictionary["tileToSpawn"]);
			this.numberToSpawn = RenneZoUtils.TryGetValue<int>(jsonDictionary, "numberToSpawn", 1);
			if (jsonDictionary.ContainsKey("positionsOnBoard"))
			{
				object[] array = jsonDictionary["positionsOnBoard"] as object[];
				if (array != null && array.Length > 0)
				{
					Dictionary<string, object>[] array2 = (Dictionary<string, object>[])jsonDictionary["positionsOnBoard"];
					if (array2 != null)
					{
						foreach (Dictionary<string, object> jsonDictionary2 in array2)
						{
							int value = RenneZoUtils.TryGetValue<int>(jsonDictionary2, "x", 1);
							int value2 = RenneZoUtils.TryGetValue<int>(jsonDictionary2, "y", 1);
							this.positionsOnBoard.Add(new Vector2((float)value, (float)value2));
						}
					}
				}
				else
				{
					List<Vector2SerializeData> list = (List<Vector2SerializeData>)jsonDictionary["positionsOnBoard"];
					if (list != null)
					{
						foreach (Vector2SerializeData vector2SerializeData in list)
						{
							this.positionsOnBoard.Add(new Vector2(vector2SerializeData.x, vector2SerializeData.y));
						}
					}
				}
			}
		}
	}
}
