using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Where the tunnel-through character enters and leaves the board: entry and exit cells as
/// (row, col) and the direction it travels in.
/// </summary>
public class TunnelThroughConfiguratorController : AbstractBoardController
{
	public List<Vector2> entryBoardPieces = new List<Vector2>();
	public List<Vector2> exitBoardPieces = new List<Vector2>();
	public DirectionToMoveTile direction = DirectionToMoveTile.Right;
}
