namespace ObnoNex.Game.Match3Engine.LevelControllers
{
	/// <summary>
	/// The side a shrinking board loses its rows or columns from.
	/// </summary>
	public enum ReduceKind
	{
		TopToBottom = 0,
		RightToLeft = 1,
		BottomToTop = 2,
		LeftToRight = 3,
	}
}
