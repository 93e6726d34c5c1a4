using DG.Tweening;
using UnityEngine;

/// <summary>
/// A tile selected by an effect, the tween that scales it and the scale it had before, so the
/// effect can bring it back.
/// </summary>
public class TileTweenAndScale
{
	public AbstractTile tile;
	public Tweener tweener;
	public Vector3 originalScale;

	public TileTweenAndScale(AbstractTile _tile, Tweener _tweener, Vector3 _originalScale)
	{
		tile = _tile;
		tweener = _tweener;
		originalScale = _originalScale;
	}
}
