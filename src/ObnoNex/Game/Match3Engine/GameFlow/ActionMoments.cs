namespace ObnoNex.Game.Match3Engine.GameFlow
{
	/// <summary>
	/// The moments of the level at which actions can be queued.
	/// </summary>
	public enum ActionMoments
	{
		None = 0,
		BeforeObjectivePanel = 1,
		AfterTheTilesAreOnTheBoard = 2,
		AfterStartGame = 3,
		BeforeFreeFall = 4,
		LoseConditionReached = 5,
		AfterEndBoard = 6,
	}
}
