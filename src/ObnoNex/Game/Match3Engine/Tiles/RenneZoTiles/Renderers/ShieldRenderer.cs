/*
 * Tile sprite renderer whose constructor and Init both do nothing, leaving all behaviour to
 * TileSpriteRenderer.
 */
using UnityEngine;

namespace ObnoNex.Game.Match3Engine.Tiles.RenneZoTiles.Renderers
{
public class ShieldRenderer : TileSpriteRenderer
{
    public ShieldRenderer()
    {
    }

    override public void Init(params object[] initParameters)
	{
	}
}
}//end namespace ObnoNex.Game.Match3Engine.Tiles.RenneZoTiles.Renderers
