using UnityEngine;

/// <summary>
/// A plain coloured tile: matched by colour, moved by the player, falls with gravity.
/// </summary>
public class NormalTile : AbstractTile
{
	public override void InitComponent()
	{
		base.InitComponent();
		isTrigger = false;

		TileSpriteRenderer spriteRenderer = tileGraphicController.GetRendererComponent();
		if (spriteRenderer != null)
		{
			spriteRenderer.Init(this);
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}

	public override void RaiseEventTileSwitchAnimBegan(AbstractTile neighborTile)
	{
		base.RaiseEventTileSwitchAnimBegan(neighborTile);
	}

	public override void RaiseEventTileSwitchAnimEnded(AbstractTile neighborTile)
	{
		base.RaiseEventTileSwitchAnimEnded(neighborTile);
	}
}
