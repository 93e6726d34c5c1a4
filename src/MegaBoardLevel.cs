/*
 * Moves a board between set positions and limits which tiles can be matched, using a small state
 * machine. Awake builds the FSM with an idle state. Entering that state turns tile-swap input back
 * on and asks the match logic to check for a stable board. Start subscribes to the static
 * tile-moving event and OnDestroy removes that subscription. Subclasses override the handler and
 * use DisableTilesInRange and WaitForStableBoardCoroutine to react to board changes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using ElmeNex.StatesMachine;

[System.Serializable]
public class LevelStep
{
	/// <summary>
	/// Target that movingObject is moved to when this step becomes current.
	/// </summary>
	public Transform positionReference;
	public LevelStepCondition levelStepCondition;
	/// <summary>
	/// Row and column bounds are inclusive. They are clamped to the board size when applied, so
	/// values past the edge stop at the board edge.
	/// </summary>
	public int minMatcheableRow;
	public int maxMatcheableRow;
	public int minMatcheableCol;
	public int maxMatcheableCol;
}

[System.Serializable]
public class LevelStepCondition
{
	/// <summary>
	/// Score the player must reach before the board advances to this step.
	/// </summary>
	public int score;
}

public class MegaBoardLevel : MonoBehaviour 
{
	public List<LevelStep> levelSteps;

	protected DropTile[] dropTiles;
	public DropTile[] DropTiles {
		get {
			// Scans the scene on every access, so the stored array is only as fresh as the last
			// read.
			dropTiles = FindObjectsOfType<DropTile>();
			return dropTiles;
		}
	}

    [Header("References")]
	public Transform movingObject;

	#region FSM
	[Space(5)]
	[Header("FSM")]
	public IdleState idleState;

	[System.Serializable]
	public class IdleState : FSM.FSMState
	{
		public override void Init()
		{
			base.Init();
		}

		public override void Enter(Hashtable _parameters)
		{
			base.Enter(_parameters);	

            // We want to enable the matches behaviour every time that the board is in idle state.
            Singleton<Match3Manager>.Instance.tileSwitchInput.EnableInput(this);
            Singleton<Match3Manager>.Instance.logic.TryCheckStableBoard();
        }
	}

	public FSM fsm;
	#endregion

    [Header("General Settings")]
    [Range(0, 2)]
    public float movementSpeed = 1;

	protected virtual void Awake()
	{
		// The FSM is created here so that subclasses overriding Awake can add their own states
		// after calling the base.
		fsm = FSM.CreateFSM(this);
		fsm.fsmName = "MoveBoard FSM";

        fsm.AddFSMState(idleState);
    }

	protected virtual void Start()
	{
        // Subscribed in Start and removed in OnDestroy, so a destroyed level no longer receives
        // the static event.
        AbstractTile.OnTileMovingChanged += HandleOnTileMovingChanged;
    }

	protected virtual void OnDestroy()
	{
        AbstractTile.OnTileMovingChanged -= HandleOnTileMovingChanged;
    }

    protected virtual void HandleOnTileMovingChanged(AbstractTile tile)
	{
    }

	/// <summary>
	/// Scratch fields reused across calls. They hold the last tile visited, not any lasting state.
	/// </summary>
	AbstractTile tempTile;
	bool isInRange = false;
	protected void DisableTilesInRange(int minRow, int maxRow, int minCol, int maxCol)
	{
		BoardData boardData = Singleton<Match3Manager>.Instance.boardData;

		// Example: with 9 rows, a minRow of -2 becomes 0 and a maxRow of 12 becomes 8.
		minRow = Mathf.FloorToInt(Mathf.Clamp(minRow, 0, boardData.numRows - 1));
		maxRow = Mathf.FloorToInt(Mathf.Clamp(maxRow, 0, boardData.numRows - 1));
        minCol = Mathf.FloorToInt(Mathf.Clamp(minCol, 0, boardData.numColumns - 1));
        maxCol = Mathf.FloorToInt(Mathf.Clamp(maxCol, 0, boardData.numColumns - 1));

        // Every cell is visited. Tiles inside the range get both flags cleared and tiles outside
        // get both set. Empty cells and cells without a tile are skipped.
        for (int row = 0; row < boardData.numRows; row++)
        {
            for (int col = 0; col < boardData.numColumns; col++)
            {
                if (boardData[row, col] != null && boardData[row, col].Tile != null)
                {
					tempTile = boardData[row, col].Tile;

					isInRange = row >= minRow && row <= maxRow && col >= minCol && col <= maxCol;
					tempTile.outOfCamera = !isInRange;
					tempTile.cantBeTarget = !isInRange;
                }
            }
        }
	}

    protected IEnumerator WaitForStableBoardCoroutine(System.Action onDone)
    {
        // Polls once per frame until the match logic reports a stable board, then runs the
        // callback.
        while (!Singleton<Match3Manager>.Instance.logic.IsBoardStable)
        {
            yield return null;
        }

        onDone();
    }
    public void ChangeStateToIdle(Hashtable hashtable = null)
    {
        fsm.ChangeState(idleState, hashtable);
    }
}
