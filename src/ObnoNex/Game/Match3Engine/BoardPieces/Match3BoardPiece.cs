using System;
using UnityEngine;
using ElmeNex.Core.Utils;

/// <summary>
/// A board piece of the match-3 grid. neighbors holds the eight pieces around it, clockwise from
/// the top (Top, TopRight, Right, BottomRight, Bottom, BottomLeft, Left, TopLeft). The links are
/// the same cells seen along the piece's gravity: BottomLink is where its tile falls to, TopLink
/// where tiles come from. Controllers (tunnels) may set links by hand after UpdateLinks.
/// </summary>
public class Match3BoardPiece : AbstractBoardPiece
{
	#region Enums
	public enum TileGravityDirection
	{
		Bottom = 0,
		Top = 1,
		Left = 2,
		Right = 3,
	}

	public enum LinkType
	{
		Top = 0,
		TopRight = 1,
		Right = 2,
		BottomRight = 3,
		Bottom = 4,
		BottomLeft = 5,
		Left = 6,
		TopLeft = 7,
		Count = 8,
	}
	#endregion

	#region Inspector Fields
	[Header("Match3 board piece")]
	public TileGravityDirection gravityDirection = TileGravityDirection.Bottom;
	[SerializeField]
	bool allowTileFalling = true;
	[SerializeField]
	bool isBlocked;
	public bool isTunnelPiece;
	public bool cantBeTarget;
	[Tooltip("Points scored when a layer of this piece is hit.")]
	public int layerPoints = 50;
	#endregion

	#region Fields
	[NonSerialized] public Match3BoardPiece[] neighbors = new Match3BoardPiece[8];
	[NonSerialized] public PieceRenderer pieceRenderer;
	[NonSerialized] public AbstractBoardRenderer boardRenderer;

	Match3BoardPiece[] links = new Match3BoardPiece[8];
	bool initialIsEmpty;
	bool initialIsBlocked;
	bool initialAllowTileFalling;
	bool isDisabled;
	#endregion

	#region Properties
	public virtual bool AllowTileFalling
	{
		get { return allowTileFalling; }
		set { allowTileFalling = value; }
	}

	/// <summary>
	/// A blocked piece keeps its tile: the tile does not fall out and nothing falls in.
	/// </summary>
	public virtual bool IsBlocked
	{
		get { return isBlocked; }
		set { isBlocked = value; }
	}

	public bool IsTileSpawner
	{
		get
		{
			TileSpawnerBehavior spawner = GetComponent<TileSpawnerBehavior>();
			return spawner != null && spawner.enabled;
		}
	}

	/// <summary>
	/// +1 when tiles come from the positive side of the axis (gravity to the bottom or to the left),
	/// -1 otherwise.
	/// </summary>
	public int GravitySign
	{
		get
		{
			return (gravityDirection == TileGravityDirection.Bottom || gravityDirection == TileGravityDirection.Left) ? 1 : -1;
		}
	}

	public Vector3 LocalPosition
	{
		get { return transform.localPosition; }
	}

	public PieceRenderer PieceBackgroundRenderer
	{
		get
		{
			foreach (PieceRenderer pieceRendererFound in GetComponentsInChildren<PieceRenderer>(true))
			{
				if (pieceRendererFound is BoardPieceRenderer)
				{
					return pieceRendererFound;
				}
			}
			return null;
		}
	}

	public Match3BoardPiece Top { get { return neighbors[(int)LinkType.Top]; } }
	public Match3BoardPiece TopRight { get { return neighbors[(int)LinkType.TopRight]; } }
	public Match3BoardPiece Right { get { return neighbors[(int)LinkType.Right]; } }
	public Match3BoardPiece BottomRight { get { return neighbors[(int)LinkType.BottomRight]; } }
	public Match3BoardPiece Bottom { get { return neighbors[(int)LinkType.Bottom]; } }
	public Match3BoardPiece BottomLeft { get { return neighbors[(int)LinkType.BottomLeft]; } }
	public Match3BoardPiece Left { get { return neighbors[(int)LinkType.Left]; } }
	public Match3BoardPiece TopLeft { get { return neighbors[(int)LinkType.TopLeft]; } }

	public Match3BoardPiece TopLink { get { return links[(int)LinkType.Top]; } set { links[(int)LinkType.Top] = value; } }
	public Match3BoardPiece TopRightLink { get { return links[(int)LinkType.TopRight]; } set { links[(int)LinkType.TopRight] = value; } }
	public Match3BoardPiece RightLink { get { return links[(int)LinkType.Right]; } set { links[(int)LinkType.Right] = value; } }
	public Match3BoardPiece BottomRightLink { get { return links[(int)LinkType.BottomRight]; } set { links[(int)LinkType.BottomRight] = value; } }
	public Match3BoardPiece BottomLink { get { return links[(int)LinkType.Bottom]; } set { links[(int)LinkType.Bottom] = value; } }
	public Match3BoardPiece BottomLeftLink { get { return links[(int)LinkType.BottomLeft]; } set { links[(int)LinkType.BottomLeft] = value; } }
	public Match3BoardPiece LeftLink { get { return links[(int)LinkType.Left]; } set { links[(int)LinkType.Left] = value; } }
	public Match3BoardPiece TopLeftLink { get { return links[(int)LinkType.TopLeft]; } set { links[(int)LinkType.TopLeft] = value; } }
	#endregion

	#region Unity Methods
	public override void Awake()
	{
		base.Awake();
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
	}
	#endregion

	#region Public Methods
	/// <summary>
	/// Called by the board renderer once the piece is in the grid: keeps the renderer, keeps the
	/// initial flags for ResetToInitialCachedData and starts the piece renderer.
	/// </summary>
	public virtual void InitComponent(AbstractBoardRenderer _boardRenderer)
	{
		boardRenderer = _boardRenderer;

		initialIsEmpty = IsEmpty;
		initialIsBlocked = IsBlocked;
		initialAllowTileFalling = AllowTileFalling;

		pieceRenderer = GetComponentInChildren<PieceRenderer>();
		if (pieceRenderer != null)
		{
			pieceRenderer.InitComponent();
		}
	}

	/// <summary>
	/// Reads the eight neighbours from the board grid and sets the links along gravity.
	/// </summary>
	public virtual void UpdateLinks()
	{
		BoardData boardData = GetBoardData();
		if (boardData == null)
		{
			return;
		}

		int row = BoardPosition.row;
		int col = BoardPosition.col;
		int[] rowOffsets = { -1, -1, 0, 1, 1, 1, 0, -1 };
		int[] colOffsets = { 0, 1, 1, 1, 0, -1, -1, -1 };

		for (int i = 0; i < neighbors.Length; i++)
		{
			neighbors[i] = boardData[row + rowOffsets[i], col + colOffsets[i]] as Match3BoardPiece;
		}

		// Turning the board so that the gravity points down: bottom gravity keeps the geometry,
		// top gravity turns it half round, left and right a quarter.
		int turn = 0;
		switch (gravityDirection)
		{
			case TileGravityDirection.Bottom:
				turn = 0;
				break;
			case TileGravityDirection.Left:
				turn = 2;
				break;
			case TileGravityDirection.Top:
				turn = 4;
				break;
			case TileGravityDirection.Right:
				turn = 6;
				break;
		}
		for (int i = 0; i < links.Length; i++)
		{
			links[i] = neighbors[(i + turn) % 8];
		}
	}

	public Match3BoardPiece GetLink(LinkType linkType)
	{
		if (linkType == LinkType.Count)
		{
			return null;
		}
		return links[(int)linkType];
	}

	/// <summary>
	/// True when a falling tile may enter this piece now.
	/// </summary>
	public bool CanReceiveTile()
	{
		return Tile == null && !IsEmpty && AllowTileFalling && !IsBlocked && !isDisabled && gameObject.activeInHierarchy;
	}

	/// <summary>
	/// True when the tile on this piece may fall out of it.
	/// </summary>
	public bool CanTileLeave()
	{
		return Tile != null && !IsBlocked && !isDisabled && Tile.gravity != null && Tile.gravity.AffectsGravity
			&& !Tile.isDestroying && !Tile.isTileSwitching;
	}

	/// <summary>
	/// True when this piece can still be filled from above: by the piece above (a tile there, or one
	/// coming to it) or by its own spawner. A tunnel piece, closed or not, is a way through: its
	/// column opens to the pieces below it.
	/// </summary>
	public bool CanBeFilledFromAbove()
	{
		if (IsTileSpawner)
		{
			return true;
		}

		Match3BoardPiece above = TopLink;
		int guard = 0;
		while (above != null && guard++ < 64)
		{
			if (above.IsEmpty || above.isDisabled || (above.IsBlocked && !above.isTunnelPiece))
			{
				return false;
			}
			if (above.Tile != null)
			{
				return above.CanTileLeave();
			}
			if (above.IsTileSpawner)
			{
				return true;
			}
			above = above.TopLink;
		}
		return false;
	}

	/// <summary>
	/// The piece the tile of this piece falls to: straight down when that piece can take it, else
	/// diagonally down when the diagonal piece has nothing to wait for from above. Null when the
	/// tile stays.
	/// </summary>
	public Match3BoardPiece GetNextPieceToFallTo()
	{
		if (!CanTileLeave())
		{
			return null;
		}

		Match3BoardPiece below = BottomLink;
		if (below != null && below.CanReceiveTile())
		{
			return below;
		}

		if (below != null && (below.Tile == null || below.Tile.IsMoving))
		{
			// The straight way down is only busy: the tile waits for it.
			if (!below.IsEmpty && !below.IsBlocked && below.AllowTileFalling)
			{
				return null;
			}
		}

		Match3BoardPiece diagonal = BottomLeftLink;
		if (diagonal != null && diagonal.CanReceiveTile() && !diagonal.CanBeFilledFromAbove())
		{
			return diagonal;
		}
		diagonal = BottomRightLink;
		if (diagonal != null && diagonal.CanReceiveTile() && !diagonal.CanBeFilledFromAbove())
		{
			return diagonal;
		}
		return null;
	}

	/// <summary>
	/// A hit on the piece itself (a layered piece loses a layer): scores its points.
	/// </summary>
	public virtual void HitPiece()
	{
		LaunchAddScore();
	}

	public virtual bool HasLayers()
	{
		return false;
	}

	public virtual int GetLayersLeft()
	{
		return 0;
	}

	/// <summary>
	/// Takes the piece out of play: nothing falls in or out and the renderer is hidden. With
	/// disableGameObject the whole piece object is switched off as well.
	/// </summary>
	public void DisableBoardPiece(bool disableGameObject = false)
	{
		isDisabled = true;
		IsBlocked = true;
		AllowTileFalling = false;

		if (pieceRenderer != null)
		{
			pieceRenderer.gameObject.SetActive(false);
		}
		if (disableGameObject)
		{
			gameObject.SetActive(false);
		}
		if (Match3Manager.IsInstanceValid && Match3Manager.Instance.logic != null)
		{
			Match3Manager.Instance.logic.TryCheckStableBoard();
		}
	}

	public void ReEnableBoardPiece()
	{
		isDisabled = false;
		gameObject.SetActive(true);
		IsBlocked = initialIsBlocked;
		AllowTileFalling = initialAllowTileFalling;

		if (pieceRenderer != null)
		{
			pieceRenderer.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Puts back the flags the piece had when the board was set up; each flag only when asked.
	/// </summary>
	public void ResetToInitialCachedData(bool resetIsEmpty, bool resetIsBlocked, bool resetAllowTileFalling)
	{
		if (resetIsEmpty)
		{
			IsEmpty = initialIsEmpty;
		}
		if (resetIsBlocked)
		{
			IsBlocked = initialIsBlocked;
		}
		if (resetAllowTileFalling)
		{
			AllowTileFalling = initialAllowTileFalling;
		}
		if (Match3Manager.IsInstanceValid && Match3Manager.Instance.logic != null)
		{
			Match3Manager.Instance.logic.TryCheckStableBoard();
		}
	}
	#endregion

	#region Protected Methods
	protected virtual void LaunchAddScore()
	{
		if (Match3Manager.IsInstanceValid && Match3Manager.Instance.scoreSystem != null)
		{
			Match3Manager.Instance.scoreSystem.AddPoints(layerPoints);
		}
	}

	BoardData GetBoardData()
	{
		Match3BoardRenderer renderer = boardRenderer as Match3BoardRenderer;
		if (renderer != null && renderer.boardData != null)
		{
			return renderer.boardData;
		}
		return Match3Manager.IsInstanceValid ? Match3Manager.Instance.boardData : null;
	}
	#endregion
}
