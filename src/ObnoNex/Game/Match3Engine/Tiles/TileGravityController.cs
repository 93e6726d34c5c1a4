using System;
using UnityEngine;

/// <summary>
/// Makes its tile fall along the gravity direction of the pieces: the tile moves to the position
/// of its board piece, and once there it goes on to the next piece down (BottomLink, or a diagonal
/// link when nothing can come from above) when that piece can take it. Speed grows from
/// tileGravity_initialSpeed by tileGravity_acceleration up to tileGravity_maxSpeed (tiles per second).
/// </summary>
public class TileGravityController : MonoBehaviour
{
	#region Events
	/// <summary>
	/// (piece left, tile) raised when a tile starts falling out of a piece.
	/// </summary>
	public static event Action<AbstractBoardPiece, AbstractTile> OnTileStartedLeavingBoardPiece;
	#endregion

	#region Fields
	[SerializeField]
	bool affectsGravity = true;

	[NonSerialized] public AbstractTile tile;
	[NonSerialized] public float fallingSpeed;
	[NonSerialized] public bool stopAtNextBoardPiece;
	[NonSerialized] public bool justSpawned;
	[NonSerialized] public Match3BoardPiece toSpawnToPiece;
	[NonSerialized] public bool isWaitingInSpawnQueue;

	[NonSerialized] public TileBounceEffect bounce;

	Match3BoardPiece startingBoardPiece;
	#endregion

	#region Properties
	public bool AffectsGravity
	{
		get { return affectsGravity; }
		set { affectsGravity = value; }
	}
	#endregion

	#region Unity Methods
	void Awake()
	{
		if (tile == null)
		{
			tile = GetComponent<AbstractTile>();
		}
		bounce = GetComponent<TileBounceEffect>();
	}

	void Update()
	{
		UpdateFall(Time.deltaTime);
	}
	#endregion

	#region Public Methods
	/// <summary>
	/// One step of the fall. A tile that is switching, being destroyed, waiting in a spawner queue
	/// or out of gravity does not move; one being destroyed while told to stop at its next piece
	/// (a falling bomb going off) still ends its fall there.
	/// </summary>
	public void UpdateFall(float deltaTime)
	{
		if (tile == null || tile.isTileSwitching || (tile.isDestroying && !stopAtNextBoardPiece) || isWaitingInSpawnQueue || !affectsGravity)
		{
			return;
		}

		Match3BoardPiece piece = tile.BoardPiece as Match3BoardPiece;
		if (piece == null)
		{
			return;
		}

		Vector3 target = piece.LocalPosition;
		Vector3 position = transform.localPosition;
		target.z = position.z;
		float distance = Vector3.Distance(position, target);

		if (distance > 0.0001f)
		{
			if (!tile.IsMoving)
			{
				startingBoardPiece = piece;
				tile.IsMoving = true;
			}
			Accelerate(deltaTime);
			float step = fallingSpeed * Match3BoardRenderer.vertTileDistance * deltaTime;

			if (step < distance)
			{
				transform.localPosition = Vector3.MoveTowards(position, target, step);
				return;
			}
			transform.localPosition = target;
		}

		// The tile is on its piece: it goes on falling if the next piece can take it.
		Match3BoardPiece next = stopAtNextBoardPiece ? null : piece.GetNextPieceToFallTo();
		if (next != null && !tile.IsMatched)
		{
			if (!tile.IsMoving)
			{
				startingBoardPiece = piece;
				tile.IsMoving = true;
			}
			if (OnTileStartedLeavingBoardPiece != null)
			{
				OnTileStartedLeavingBoardPiece(piece, tile);
			}
			piece.Tile = null;
			next.Tile = tile;
			return;
		}

		if (tile.IsMoving)
		{
			Land();
		}
	}
	#endregion

	#region Private Methods
	void Accelerate(float deltaTime)
	{
		Match3Configuration configuration = Match3Manager.IsInstanceValid ? Match3Manager.Instance.configuration : null;
		float initialSpeed = configuration != null ? configuration.tileGravity_initialSpeed : 6f;
		float acceleration = configuration != null ? configuration.tileGravity_acceleration : 30f;
		float maxSpeed = configuration != null ? configuration.tileGravity_maxSpeed : 15f;

		if (fallingSpeed < initialSpeed)
		{
			fallingSpeed = initialSpeed;
		}
		fallingSpeed = Mathf.Min(fallingSpeed + acceleration * deltaTime, maxSpeed);
	}

	/// <summary>
	/// The tile stops on its piece: speed and spawn state are cleared and it shows ahead of the
	/// spawner mask again. Having fallen from another piece, it bounces and sounds its fall.
	/// </summary>
	void Land()
	{
		fallingSpeed = 0f;
		justSpawned = false;
		toSpawnToPiece = null;
		stopAtNextBoardPiece = false;
		tile.PutAheadOfMask();
		tile.ActivateCollider();
		tile.IsMoving = false;

		if (startingBoardPiece != tile.BoardPiece)
		{
			if (bounce != null)
			{
				bounce.CallBounceEffect(tile);
			}
			if (tile.audioLibrary != null)
			{
				tile.audioLibrary.ReproduceFallAudio();
			}
		}
		startingBoardPiece = null;

		if (Match3Manager.IsInstanceValid && Match3Manager.Instance.logic != null)
		{
			Match3Manager.Instance.logic.TryCheckStableBoard();
		}
	}
	#endregion
}
