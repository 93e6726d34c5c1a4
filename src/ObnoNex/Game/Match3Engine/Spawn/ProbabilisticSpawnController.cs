using UnityEngine;

/// <summary>
/// Knows how the colours stand on the board, for what is spawned or chosen by colour.
/// </summary>
public class ProbabilisticSpawnController : MonoBehaviour
{
	/// <summary>
	/// How many tiles of the colour stand on the board.
	/// </summary>
	public int NumTilesOfColor(int color)
	{
		if (!Match3Manager.IsInstanceValid || Match3Manager.Instance.boardData == null)
		{
			return 0;
		}
		int count = 0;
		foreach (AbstractTile tile in Match3Manager.Instance.boardData.GetAllTilesInBoard())
		{
			if (tile.canHaveColor && tile.tileColor == color && !tile.isDestroying)
			{
				count++;
			}
		}
		return count;
	}
}
