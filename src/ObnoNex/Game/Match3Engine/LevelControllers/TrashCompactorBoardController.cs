using System;
using ElmeNex.Core.Utils;
using ObnoNex.Game.Match3Engine.GameFlow;
using ObnoNex.Game.Match3Engine.LevelControllers.Abstract;

namespace ObnoNex.Game.Match3Engine.LevelControllers
{
	/// <summary>
	/// The board closes in on the turns set: each reduction moves the walls (OnWallShouldMove, with
	/// the moves left) as the rows or columns go. The level UI's pipe counter counts the walls that
	/// matched pipes hold back.
	/// </summary>
	public class TrashCompactorBoardController : DynamicBoardController
	{
		public static event Action<int> OnWallShouldMove;

		public override void InitComponent()
		{
			base.InitComponent();
			PipeCounterController pipeCounter = Singleton<SWGame>.Instance.UI.GetComponentInChildren<PipeCounterController>(true);
			if (pipeCounter != null)
			{
				pipeCounter.gameObject.SetActive(true);
			}
		}

		protected override void StartAction(int actionsToLaunch)
		{
			LoseMoves loseMoves = Match3Manager.Instance.LoseCondition as LoseMoves;
			if (OnWallShouldMove != null)
			{
				OnWallShouldMove(loseMoves != null ? loseMoves.RemainingMoves : 0);
			}
			base.StartAction(actionsToLaunch);
		}
	}
}
