using System;
using UnityEngine;

/// <summary>
/// A sprite copy of a tile that plays in the tile's stead once the tile itself is gone. When its
/// part is over it tells OnFakeTileEnded and removes itself.
/// </summary>
public abstract class AbstractGraphicFakeTile : MonoBehaviour
{
	/// <summary>
	/// (fake tile, the tile it was copied from, when it was given)
	/// </summary>
	public static event Action<AbstractGraphicFakeTile, AbstractTile> OnFakeTileEnded;

	[NonSerialized]
	public AbstractTile realTile;

	protected void EndFakeTile()
	{
		if (OnFakeTileEnded != null)
		{
			OnFakeTileEnded(this, realTile);
		}
		Destroy(gameObject);
	}
}
