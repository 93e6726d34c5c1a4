/*
 * Counts lit illuminable pieces toward targetIlluminations. Two static piece events feed the same
 * handler, and each event adds one, updates the goal panel and calls CheckWin. With hasToFillAll,
 * UpdateMinimumWinRequirement replaces the configured target with a count of the pieces on the
 * board that still have layers. Unsubscribe is shared by InitComponent and OnDestroy, so the
 * subscriptions never pile up.
 */
using ObnoNex.Game.Match3Engine.BoardPieces;
using UnityEngine;

/// <summary>
/// Illuminable goal: light targetIlluminations illuminable pieces (with hasToFillAll, every one on
/// the board); a piece is lit when its last holo-layer goes.
/// </summary>
public class WinIlluminablesOn : AbstractWinCondition
{
	[Space(5)]
	[Header("Illuminables")]
	public int targetIlluminations;
	public bool hasToFillAll;
	public Sprite thumbnail;

	public int currentIlluminations
	{
		get;
		private set;
	}

	#region Unity Methods
	void OnDestroy()
	{
		Unsubscribe();
	}
	#endregion

	#region AbstractWinCondition
	public override void InitComponent()
	{
		currentIlluminations = 0;
		base.InitComponent();
		Unsubscribe();
		LayeredBoardPiece.OnLayeredBoardPieceHasNoLayersLeft += HandleOnPieceLit;
		IlluminableDroidBoardPiece.OnLayeredBoardPieceCleared += HandleOnPieceLit;
	}

	public override bool Check()
	{
		return currentIlluminations >= targetIlluminations;
	}

	public override float CalculateObjectiveProgress()
	{
		return targetIlluminations > 0 ? Mathf.Clamp01((float)currentIlluminations / targetIlluminations) : 1f;
	}

	public override int GetObjectivesLeft()
	{
		return Mathf.Max(0, targetIlluminations - currentIlluminations);
	}

	public override Sprite GetThumbnail(int index = 0)
	{
		return thumbnail;
	}

	/// <summary>
	/// With hasToFillAll, the target is every illuminable piece of the board with layers left.
	/// </summary>
	protected override void UpdateMinimumWinRequirement()
	{
		if (!hasToFillAll)
		{
			return;
		}
		Board board = GetComponentInParent<Board>();
		// The cast gives both branches one type. With no Board above this goal, it falls back to
		// the manager's boardData.
		Component root = board != null ? (Component)board : (Match3Manager.IsInstanceValid ? Match3Manager.Instance.boardData : null);
		if (root == null)
		{
			return;
		}
		int pieces = 0;
		// Passing true also counts inactive pieces. Pieces with no layers left are already lit, so
		// they are skipped. Example: 5 layered pieces with layers, 1 without and 2 droid pieces
		// with layers give 7.
		foreach (LayeredBoardPiece piece in root.GetComponentsInChildren<LayeredBoardPiece>(true))
		{
			if (piece.NumLayers > 0)
			{
				pieces++;
			}
		}
		foreach (IlluminableDroidBoardPiece piece in root.GetComponentsInChildren<IlluminableDroidBoardPiece>(true))
		{
			if (piece.NumLayers > 0)
			{
				pieces++;
			}
		}
		// This overwrites the inspector value.
		targetIlluminations = pieces;
	}

	protected override void InitializeGoalInfo()
	{
		base.InitializeGoalInfo();
		CreateAndInitializeGoalInfo(thumbnail, GetObjectivesLeft().ToString(), false, null);
	}
	#endregion

	void Unsubscribe()
	{
		LayeredBoardPiece.OnLayeredBoardPieceHasNoLayersLeft -= HandleOnPieceLit;
		IlluminableDroidBoardPiece.OnLayeredBoardPieceCleared -= HandleOnPieceLit;
	}

	void HandleOnPieceLit(AbstractBoardPiece piece)
	{
		// The handler does not look at which piece raised the event. With a target of 0, Check is
		// already true and progress is 1.
		currentIlluminations++;
		UpdateGoalInfo(this, GetObjectivesLeft().ToString(), "-1", null);
		CheckWin();
	}
}
