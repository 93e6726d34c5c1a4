/*
 * A board piece type that adds nothing to Match3BoardPiece.
 */
namespace ObnoNex.Game.Match3Engine.BoardPieces
{
	public class NormalEmptyBoardPiece : Match3BoardPiece
	{

	}
}
