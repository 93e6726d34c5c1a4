using UnityEngine;

/// <summary>
/// Makes its board piece a way out for drop tiles: a drop tile that rests on it is collected.
/// </summary>
public class DropTileDespawnerBehaviour : MonoBehaviour
{
	Match3BoardPiece boardPiece;

	void Awake()
	{
		boardPiece = GetComponent<Match3BoardPiece>();
	}

	void Update()
	{
		DropTile drop = boardPiece != null ? boardPiece.Tile as DropTile : null;
		if (drop != null && !drop.IsMoving && !drop.isTileSwitching && !drop.isDestroying && Match3Manager.IsInstanceValid
			&& Match3Manager.Instance.logic != null && Match3Manager.Instance.logic.isMatch3EngineGameStarted)
		{
			drop.Collect();
		}
	}
}
