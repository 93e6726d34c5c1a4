/// <summary>
/// What is left of each goal of a win condition: whether it counts tiles, by colour or by type,
/// the colour or type, and how many remain.
/// </summary>
public class WinConditionStatusData
{
	public bool[] isTile;
	public bool[] isByColor;
	public int[] tileData;
	public int[] remaining;

	public WinConditionStatusData(int goals)
	{
		isTile = new bool[goals];
		isByColor = new bool[goals];
		tileData = new int[goals];
		remaining = new int[goals];
	}
}
