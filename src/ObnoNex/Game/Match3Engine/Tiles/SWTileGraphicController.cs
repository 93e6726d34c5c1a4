using UnityEngine;

/// <summary>
/// Tile graphics with a glow (SWGlowEffectsController under the tile) that effects light up.
/// </summary>
public class SWTileGraphicController : TileGraphicController
{
	public void ActivateGlow(SWGlowEffectType type, SWGlowEffectDirection direction)
	{
		SWGlowEffectsController glow = GetComponentInChildren<SWGlowEffectsController>(true);
		if (glow != null)
		{
			glow.ActivateGlow(type, direction);
		}
	}

	public void DeactivateGlow()
	{
		SWGlowEffectsController glow = GetComponentInChildren<SWGlowEffectsController>(true);
		if (glow != null)
		{
			glow.DeactivateGlow();
		}
	}
}
