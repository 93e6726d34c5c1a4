using System.Collections.Generic;

/// <summary>
/// A move that makes a match: moving toMoveTile one cell towards directionToMove lines it up with
/// the other matcheableTiles (toMoveTile included).
/// </summary>
public class PossibleMatch
{
	public List<AbstractTile> matcheableTiles;
	public AbstractTile toMoveTile;
	public DirectionToMoveTile directionToMove;

	public PossibleMatch(List<AbstractTile> _matcheableTiles, AbstractTile _toMoveTile, DirectionToMoveTile _directionToMove)
	{
		matcheableTiles = _matcheableTiles ?? new List<AbstractTile>();
		toMoveTile = _toMoveTile;
		directionToMove = _directionToMove;
	}
}
