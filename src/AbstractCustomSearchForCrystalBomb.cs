/*
 * Subclass components map a board piece to a tile for the before-blocker and before-normal tiers.
 */
using UnityEngine;
using ElmeNex.Core.Utils;

public abstract class AbstractCustomSearchForCrystalBomb : MonoBehaviour
{
    public abstract AbstractTile GetTilesBeforeBlockerTiles(AbstractBoardPiece tile);
    public abstract AbstractTile GetTilesBeforeNormalTiles(AbstractBoardPiece tile);
}
