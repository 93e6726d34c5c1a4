namespace LevelLayoutEditor.Data
{
	/// <summary>
	/// A cell of a board in the level files: row and column.
	/// </summary>
	[System.Serializable]
	public sealed class CellPos
	{
		public int Row;
		public int Col;
	}
}
