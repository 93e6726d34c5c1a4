using System;
using UnityEngine;

/// <summary>
/// The move limit: every move the player makes takes one of the RemainingMoves (moves made on the
/// enemy's turn do not), and the board is lost when none is left.
/// </summary>
public class LoseMoves : AbstractLoseCondition
{
	public event Action OnMoveSetted;

	[Header("Moves")]
	[SerializeField]
	int startMoves = 20;
	[SerializeField]
	int remainingMoves = 20;

	[NonSerialized]
	public bool isEnemyTurn;

	public int StartMoves
	{
		get { return startMoves; }
		set { startMoves = value; }
	}

	public int RemainingMoves
	{
		get { return remainingMoves; }
		set
		{
			remainingMoves = Mathf.Max(0, value);
			if (OnMoveSetted != null)
			{
				OnMoveSetted();
			}
		}
	}

	void Awake()
	{
		Match3TurnDirector.OnNewMove += HandleOnNewMove;
	}

	void OnDestroy()
	{
		Match3TurnDirector.OnNewMove -= HandleOnNewMove;
	}

	protected override bool IsConditionReached()
	{
		return remainingMoves <= 0;
	}

	/// <summary>
	/// The move is taken after the other move handlers (PosBasic), so they still see the moves
	/// from before it.
	/// </summary>
	void HandleOnNewMove(AbstractTile tileA, AbstractTile tileB)
	{
		if (!isActiveAndEnabled || !Match3Manager.IsInstanceValid || Match3Manager.Instance.LoseCondition != this)
		{
			return;
		}

		Match3Manager.Instance.match3TurnDirector.LockMoveTurn(this, Match3TurnDirector.TurnStates.PosBasic, 0, delegate
		{
			if (!isEnemyTurn)
			{
				RemainingMoves = remainingMoves - 1;
			}
			Match3Manager.Instance.match3TurnDirector.UnlockMoveTurn(this, Match3TurnDirector.TurnStates.PosBasic);
		});
	}
}
