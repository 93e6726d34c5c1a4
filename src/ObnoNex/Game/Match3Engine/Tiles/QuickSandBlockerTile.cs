/*
 * A blocker that shows on its renderer each layer change that BlockerTile counts. Hits and
 * regrowth play there only when the renderer is an AbstractBlockerRenderer, and its destruction is
 * announced before the base removal runs.
 */
using System;

/// <summary>
/// A blocker of sand that grows back (its BlockersRegeneratorController regenerates it).
/// </summary>
public class QuickSandBlockerTile : BlockerTile
{
	public static event Action<QuickSandBlockerTile> OnQuickSandTileDestroyed;

	public override void HittingTile()
	{
		base.HittingTile();

		TileSpriteRenderer spriteRenderer = tileGraphicController.GetRendererComponent();
		if (spriteRenderer is AbstractBlockerRenderer)
		{
			((AbstractBlockerRenderer)spriteRenderer).HitBlocker();
		}
	}

	public override void RegenTile()
	{
		base.RegenTile();

		TileSpriteRenderer spriteRenderer = tileGraphicController.GetRendererComponent();
		// isRegenerating is set only when the base added a layer, and clearing it here means a
		// later call that adds none plays nothing.
		if (isRegenerating && spriteRenderer is AbstractBlockerRenderer)
		{
			((AbstractBlockerRenderer)spriteRenderer).RegenBlocker();
			isRegenerating = false;
		}
	}

	protected override void TileDestroy(bool useEffect, bool usePoints = true, bool useSound = true, bool useBulkFxSound = true)
	{
		if (OnQuickSandTileDestroyed != null)
		{
			OnQuickSandTileDestroyed(this);
		}
		base.TileDestroy(useEffect, usePoints, useSound, useBulkFxSound);
	}
}
