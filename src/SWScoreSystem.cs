using ElmeNex.Core.Utils;
using UnityEngine;

public class SWScoreSystem : ScoreSystem
{
	public override int CalculateNewPoints( int newBasePoints, bool applyMultiplier = true)
	{
		// A Multiplier below 1 counts as 1: base 50 gives 50 with Multiplier 0 and 150 with
		// Multiplier 3.
		int realNewPoints = newBasePoints * ( applyMultiplier ? Mathf.Max( Multiplier, 1) : 1);

		return realNewPoints;
	}

	protected override void HandleOnCurrentBoardCleaned( int board)
	{
		// resetear el score porq queremos controlar el score desde el tablero y cuando ganamos esto nos suma el doble por algun motivo
		if( ( Singleton<Match3Manager>.Instance.ActiveBoard.winCondition as MultipleWinConditions).GetWinConditions()[0] is SWWinScore)
		{
			Score = 0;
		}
	}
}
