using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of every tile on the board. A tile stands on one board piece (BoardPiece), falls with its
/// TileGravityController, is drawn by its TileGraphicController, and is destroyed through Destroy
/// (checked) or ForceTileDestroy (unchecked), which both end in the virtual TileDestroy.
/// </summary>
public abstract partial class AbstractTile : MonoBehaviour
{
	#region Nested types
	/// <summary>
	/// Names of the five basic colours, by colour index 1..5.
	/// </summary>
	public enum TileType
	{
		None = 0,
		Circles = 1,
		Cube = 2,
		Dimonds = 3,
		Donuts = 4,
		Cross = 5,
	}

	/// <summary>
	/// Tile type indices of the special gems.
	/// </summary>
	public static class GemType
	{
		public const int Normal = 0;
		public const int Bomb = 1;
		public const int ColorBomb = 2;
		public const int ArrowLeft = 3;
		public const int ArrowRight = 4;
		public const int CrystalBomb = 5;
		public const int TimeBomb = 6;
	}
	#endregion

	#region Events
	public static event Action<AbstractTile> OnAnyTileGameObjDestroyed;
	public static event Action<AbstractTile> OnTileMovingChanged;
	public static event Action<AbstractTile, AbstractTile> OnTileSwitchAnimBegan;
	public static event Action<AbstractTile> OnBoardPieceWillChange;
	public static event Action<AbstractTile> OnGlobalBoardPieceWillChange;
	public static event Action<AbstractTile> OnGlobalBoardPieceChanged;
	public static event Action<AbstractTile> OnBreakGemEvent;
	#endregion

	#region Inspector Fields
	[Header("Tile")]
	[TileType]
	public int tileType;
	[Colors]
	public int tileColor;
	[Tooltip("Child that holds the tile graphics; the tile's own transform when empty.")]
	public Transform tileModelTransform;
	public int numPoints = 20;
	public bool isDestructible = true;
	public bool cantBeTarget;
	public bool canHaveColor = true;
	public bool canBeShuffled = true;
	public bool canBeTileMatched = true;
	public bool canInteractWithTriggerTiles = true;
	public bool useDestroyEffect = true;
	public float immunityTime = 0.5f;
	#endregion

	#region Runtime State
	[NonSerialized] public bool isDestroying;
	[NonSerialized] public bool isTrigger;
	[NonSerialized] public bool isBroken;
	[NonSerialized] public bool isTileSwitching;
	[NonSerialized] public bool isCreatedByPlayer;
	[NonSerialized] public bool wasTappedFirst;
	[NonSerialized] public bool canSwitchBackOnMatchFail = true;
	[NonSerialized] public bool outOfCamera;
	[NonSerialized] public bool isBehindMaskSpawner;
	[NonSerialized] public AbstractTile theOtherTileSwitched;
	[NonSerialized] public List<AbstractTile> matchedWithTiles = new List<AbstractTile>();
	[NonSerialized] public TileGravityController gravity;
	[NonSerialized] public TileGraphicController tileGraphicController;
	[NonSerialized] public AbstractBoardRenderer boardRenderer;
	[NonSerialized] public BoardData board;
	[NonSerialized] public Collider cachedCollider;
	[NonSerialized] public NeighbourMatchesListener cachedNeighboursListener;

	AbstractBoardPiece boardPiece;
	bool isUserMoveable = true;
	bool isMoving;
	bool isMatched;
	bool hasPendingAction;
	bool isBehindMask;
	int tileValue = 1;
	#endregion

	#region Properties
	/// <summary>
	/// The piece this tile stands on (or falls to). Changing it raises the board-piece events.
	/// </summary>
	public AbstractBoardPiece BoardPiece
	{
		get { return boardPiece; }
		set
		{
			if (boardPiece == value)
			{
				return;
			}

			if (OnBoardPieceWillChange != null)
			{
				OnBoardPieceWillChange(this);
			}
			if (OnGlobalBoardPieceWillChange != null)
			{
				OnGlobalBoardPieceWillChange(this);
			}

			boardPiece = value;

			if (boardPiece != null && boardPiece.Tile != this)
			{
				boardPiece.Tile = this;
			}

			if (OnGlobalBoardPieceChanged != null)
			{
				OnGlobalBoardPieceChanged(this);
			}
		}
	}

	public bool IsUserMoveable
	{
		get { return isUserMoveable; }
		set { isUserMoveable = value; }
	}

	public bool IsMoving
	{
		get { return isMoving; }
		set
		{
			if (isMoving == value)
			{
				return;
			}
			isMoving = value;
			if (OnTileMovingChanged != null)
			{
				OnTileMovingChanged(this);
			}
		}
	}

	/// <summary>
	/// Same flag as canBeTileMatched.
	/// </summary>
	public bool CanBeMatched
	{
		get { return canBeTileMatched; }
		set { canBeTileMatched = value; }
	}

	public bool IsMatched
	{
		get { return isMatched; }
		set { isMatched = value; }
	}

	/// <summary>
	/// How much this tile counts for goals that count destroyed tiles.
	/// </summary>
	public int TileValue
	{
		get { return tileValue; }
		set { tileValue = value; }
	}

	public bool hasNeighboursListeners
	{
		get { return cachedNeighboursListener != null; }
	}

	/// <summary>
	/// True while some outside action (a fake tile flying, a character collecting it) holds this tile.
	/// </summary>
	public bool HasPendingAction
	{
		get { return hasPendingAction; }
	}

	public bool IsBehindMask
	{
		get { return isBehindMask; }
	}
	#endregion

	#region Unity Methods
	protected virtual void Awake()
	{
		if (tileModelTransform == null)
		{
			tileModelTransform = transform;
		}

		gravity = GetComponent<TileGravityController>();
		if (gravity == null)
		{
			gravity = gameObject.AddComponent<TileGravityController>();
		}
		gravity.tile = this;

		tileGraphicController = GetComponent<TileGraphicController>();
		if (tileGraphicController == null)
		{
			tileGraphicController = gameObject.AddComponent<TileGraphicController>();
		}

		cachedCollider = GetComponentInChildren<Collider>();
		if (matchedWithTiles == null)
		{
			matchedWithTiles = new List<AbstractTile>();
		}
	}

	protected virtual void Start()
	{
	}

	protected virtual void OnDestroy()
	{
		StopAllCoroutines();
		if (OnAnyTileGameObjDestroyed != null)
		{
			OnAnyTileGameObjDestroyed(this);
		}
	}
	#endregion

	#region Public Methods
	/// <summary>
	/// Called by the board renderer once the tile is placed on its piece.
	/// </summary>
	public virtual void InitComponent()
	{
		tileGraphicController.InitComponent(this);
		isDestroying = false;
		isBroken = false;
		IsMatched = false;
	}

	public int GetTileType()
	{
		return tileType;
	}

	/// <summary>
	/// The type this tile will count as once it has gone (a blocker holding a surprise reports the
	/// surprise).
	/// </summary>
	public virtual int GetFinalTileType()
	{
		return tileType;
	}

	/// <summary>
	/// Destroys the tile when it can be destroyed: a tile that is not destructible or already being
	/// destroyed is left alone, and BreakGem decides whether this hit breaks it.
	/// </summary>
	public void Destroy(bool useEffect = true, bool usePoints = true, bool useSound = true, bool useBulkFxSound = true)
	{
		if (!isDestructible || isDestroying)
		{
			return;
		}

		if (!BreakGem(true))
		{
			return;
		}

		TileDestroy(useEffect, usePoints, useSound, useBulkFxSound);
	}

	/// <summary>
	/// Destroys the tile without checking whether it may be destroyed.
	/// </summary>
	public void ForceTileDestroy(bool useEffect, bool usePoints = true, bool useSound = true, bool useBulkFxSound = true)
	{
		isBroken = true;
		TileDestroy(useEffect, usePoints, useSound, useBulkFxSound);
	}

	/// <summary>
	/// Applies a hit: true when this hit breaks the tile, which is then to be destroyed. The tile is
	/// marked broken (OnBreakGemEvent) but not destroyed. A broken tile answers true again.
	/// </summary>
	public virtual bool BreakGem(bool isForceBreak)
	{
		if (isBroken)
		{
			return true;
		}

		if (!isForceBreak && (!isDestructible || isDestroying))
		{
			return false;
		}

		isBroken = true;
		if (tileGraphicController != null)
		{
			tileGraphicController.SpawnHitByTriggerRenderer();
		}
		if (OnBreakGemEvent != null)
		{
			OnBreakGemEvent(this);
		}
		return true;
	}

	/// <summary>
	/// Removes the game object at once, without points, effects or the destroyed event. The piece
	/// forgets the tile if it still holds it.
	/// </summary>
	public virtual void DestroyGameObject()
	{
		isDestroying = true;
		if (BoardPiece != null && BoardPiece.Tile == this)
		{
			BoardPiece.Tile = null;
		}
		UnityEngine.Object.Destroy(gameObject);
	}

	public virtual void RaiseEventTileSwitchAnimBegan(AbstractTile neighborTile)
	{
		theOtherTileSwitched = neighborTile;
		isTileSwitching = true;

		if (OnTileSwitchAnimBegan != null)
		{
			OnTileSwitchAnimBegan(this, neighborTile);
		}
	}

	public virtual void RaiseEventTileSwitchAnimEnded(AbstractTile neighborTile)
	{
		isTileSwitching = false;
	}

	/// <summary>
	/// The tile cannot be destroyed for immunityTime seconds (a tile spawned by the blast that is
	/// going on survives it).
	/// </summary>
	public void MakeTemporallyImmune()
	{
		StartCoroutine(TemporalImmunity());
	}

	public void SetPendingAction(bool pending)
	{
		hasPendingAction = pending;
	}

	public void PutBehindMask()
	{
		if (isBehindMask)
		{
			return;
		}
		isBehindMask = true;
		SetSortingLayer("TileBehindMask");
	}

	public void PutAheadOfMask()
	{
		if (!isBehindMask)
		{
			return;
		}
		isBehindMask = false;
		isBehindMaskSpawner = false;
		SetSortingLayer("Tile");
	}

	public void ActivateCollider()
	{
		if (cachedCollider != null)
		{
			cachedCollider.enabled = true;
		}
	}

	public void DeactivateCollider()
	{
		if (cachedCollider != null)
		{
			cachedCollider.enabled = false;
		}
	}
	#endregion

	#region Protected Methods
	/// <summary>
	/// Destroys the tile: scores its points, spawns its destroy graphics, raises
	/// Match3TurnDirector.OnAnyTileDestroyed while it still stands on its piece, frees the piece and
	/// removes the game object.
	/// </summary>
	protected virtual void TileDestroy(bool useEffect, bool usePoints = true, bool useSound = true, bool useBulkFxSound = true)
	{
		isDestroying = true;
		isBroken = true;

		if (usePoints && numPoints > 0 && Match3Manager.IsInstanceValid && Match3Manager.Instance.scoreSystem != null)
		{
			Match3Manager.Instance.scoreSystem.AddPoints(numPoints);
		}

		if (useSound)
		{
			ReproduceDestroyedAudio();
		}

		if (useEffect && useDestroyEffect && tileGraphicController != null)
		{
			tileGraphicController.SpawnDestroyRenderer();
		}

		Match3TurnDirector.RaiseOnAnyTileDestroyed(this);

		if (BoardPiece != null && BoardPiece.Tile == this)
		{
			BoardPiece.Tile = null;
		}

		UnityEngine.Object.Destroy(gameObject);
	}

	/// <summary>
	/// Plays the destroyed audio of the tile's audio library (AbstractTile.Audio.cs).
	/// </summary>
	partial void ReproduceDestroyedAudio();

	IEnumerator TemporalImmunity()
	{
		bool wasDestructible = isDestructible;
		isDestructible = false;
		yield return new WaitForSeconds(immunityTime);
		isDestructible = wasDestructible;
	}

	void SetSortingLayer(string layerName)
	{
		foreach (SpriteRenderer spriteRenderer in GetComponentsInChildren<SpriteRenderer>(true))
		{
			spriteRenderer.sortingLayerName = layerName;
		}
	}
	#endregion
}
