using System;
using UnityEngine;

/// <summary>
/// A cell of the board that can hold one tile. Setting Tile links the tile back to this piece and
/// raises OnTileChanged (sender, new tile, old tile).
/// </summary>
public abstract class AbstractBoardPiece : MonoBehaviour
{
	#region Events
	public static event Action<AbstractBoardPiece, AbstractTile, AbstractTile> OnTileChanged;
	#endregion

	#region Fields
	[Header("Board piece")]
	[SerializeField]
	protected bool isEmpty;

	protected AbstractTile tile;
	protected BoardCoord boardPosition = BoardCoord.None;
	protected BoardData board;

	protected string editorModeIconName = "BoardPiece";
	protected string editorModeIconExtension = "png";
	#endregion

	#region Properties
	public virtual AbstractTile Tile
	{
		get { return tile; }
		set
		{
			AbstractTile oldTile = tile;
			tile = value;

			if (tile != null && tile.BoardPiece != this)
			{
				tile.BoardPiece = this;
			}

			if (oldTile != tile && OnTileChanged != null)
			{
				OnTileChanged(this, tile, oldTile);
			}
		}
	}

	public BoardCoord BoardPosition
	{
		get { return boardPosition; }
		set { boardPosition = value; }
	}

	/// <summary>
	/// An empty piece is a hole of the board: no tile stands or falls on it.
	/// </summary>
	public bool IsEmpty
	{
		get { return isEmpty; }
		set { isEmpty = value; }
	}

	/// <summary>
	/// The grid this piece belongs to.
	/// </summary>
	public BoardData Board
	{
		get
		{
			if (board == null)
			{
				board = GetComponentInParent<BoardData>();
			}
			return board;
		}
		set { board = value; }
	}
	#endregion

	#region Unity Methods
	public virtual void Awake()
	{
	}

	public virtual void Start()
	{
	}

	public virtual void OnDestroy()
	{
	}

	protected virtual void OnDrawGizmos()
	{
	}
	#endregion

	#region Public Methods
	/// <summary>
	/// Takes the tile off this piece; the tile keeps existing and forgets the piece.
	/// </summary>
	public virtual void RemoveTile()
	{
		AbstractTile oldTile = tile;
		tile = null;

		if (oldTile != null && oldTile.BoardPiece == this)
		{
			oldTile.BoardPiece = null;
		}

		if (oldTile != null && OnTileChanged != null)
		{
			OnTileChanged(this, null, oldTile);
		}
	}
	#endregion
}
