using UnityEngine;

/// <summary>
/// Effects that a tile renderer runs for its tile (glows, punches, travel particles). The renderer
/// hands over the owner tile in InitComponent.
/// </summary>
public abstract class AbstractEffectsController : MonoBehaviour
{
	[System.NonSerialized]
	public AbstractTile ownerTile;
	[System.NonSerialized]
	public Direction direction = Direction.Horizontal;

	public virtual void InitComponent(AbstractTile _ownerTile, bool overrideDir = false, Direction newDir = Direction.Horizontal)
	{
		ownerTile = _ownerTile;
		if (overrideDir)
		{
			direction = newDir;
		}
	}
}
