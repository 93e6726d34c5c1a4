/// <summary>
/// A match asked for by a goal: matchSize tiles of one colour.
/// </summary>
[System.Serializable]
public class TargetMatch
{
	public int matchSize = 3;
	[Colors]
	public int color;

	public TargetMatch()
	{
	}

	public TargetMatch(int _matchSize, int _color)
	{
		matchSize = _matchSize;
		color = _color;
	}
}
