using System;
using UnityEngine;

/// <summary>
/// Put on the trigger collider of an effect: reports the tiles whose colliders enter and leave it.
/// </summary>
public class TilesTriggerListener : MonoBehaviour
{
	public Action<AbstractTile> OnTileEntered;
	public Action<AbstractTile> OnTileExit;

	void OnTriggerEnter(Collider other)
	{
		AbstractTile tile = other.GetComponentInParent<AbstractTile>();
		if (tile != null && OnTileEntered != null)
		{
			OnTileEntered(tile);
		}
	}

	void OnTriggerExit(Collider other)
	{
		AbstractTile tile = other.GetComponentInParent<AbstractTile>();
		if (tile != null && OnTileExit != null)
		{
			OnTileExit(tile);
		}
	}
}
