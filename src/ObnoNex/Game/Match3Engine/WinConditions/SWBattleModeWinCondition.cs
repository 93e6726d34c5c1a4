using System;
using UnityEngine;

/// <summary>
/// Battle goal: the player beats the opponent (player02Key) by owning battlePiecesToOwn battle
/// pieces of the board; a piece is owned by the side whose turn destroyed a tile on it, so the
/// opponent can take pieces back. GetCurrentTilesToReach is how many more pieces the player needs.
/// </summary>
public class SWBattleModeWinCondition : AbstractWinCondition
{
	[Space(5)]
	[Header("Battle")]
	public int battlePiecesToOwn = 50;
	public string player01Key;
	public string player02Key;

	int ownedByPlayer;

	#region Unity Methods
	void OnDestroy()
	{
		BattleBoardPiece.OnBattelBoardPieceOwnerChanged -= HandleOnBattleBoardPieceOwnerChanged;
	}
	#endregion

	#region AbstractWinCondition
	public override void InitComponent()
	{
		base.InitComponent();
		ownedByPlayer = CountOwnedByPlayer();
		BattleBoardPiece.OnBattelBoardPieceOwnerChanged -= HandleOnBattleBoardPieceOwnerChanged;
		BattleBoardPiece.OnBattelBoardPieceOwnerChanged += HandleOnBattleBoardPieceOwnerChanged;
	}

	public override bool Check()
	{
		return ownedByPlayer >= battlePiecesToOwn;
	}

	public override float CalculateObjectiveProgress()
	{
		return battlePiecesToOwn > 0 ? Mathf.Clamp01((float)ownedByPlayer / battlePiecesToOwn) : 1f;
	}

	public override int GetObjectivesLeft()
	{
		return GetCurrentTilesToReach();
	}

	protected override void InitializeGoalInfo()
	{
		base.InitializeGoalInfo();
		CreateAndInitializeGoalInfo(goalThumbnail, GetCurrentTilesToReach().ToString(), false, null);
	}
	#endregion

	public int GetCurrentTilesToReach()
	{
		return Mathf.Max(0, battlePiecesToOwn - ownedByPlayer);
	}

	int CountOwnedByPlayer()
	{
		Board board = GetComponentInParent<Board>();
		Component root = board != null ? (Component)board : (Match3Manager.IsInstanceValid ? Match3Manager.Instance.boardData : null);
		int owned = 0;
		if (root != null)
		{
			foreach (BattleBoardPiece piece in root.GetComponentsInChildren<BattleBoardPiece>(true))
			{
				if (piece.ownedBy == BattleBoardPiece.PieceOwnedBy.player)
				{
					owned++;
				}
			}
		}
		return owned;
	}

	void HandleOnBattleBoardPieceOwnerChanged(BattleBoardPiece piece)
	{
		int owned = CountOwnedByPlayer();
		if (owned == ownedByPlayer)
		{
			return;
		}
		string change = string.Format("{0}{1}", owned > ownedByPlayer ? "-" : "+", Math.Abs(owned - ownedByPlayer));
		ownedByPlayer = owned;
		UpdateGoalInfo(this, GetCurrentTilesToReach().ToString(), change, null);
		CheckWin();
	}
}
