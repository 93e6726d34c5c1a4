using System;
using UnityEngine;

/// <summary>
/// The graphics a tile leaves where it was destroyed (its destroy renderer): it knows the tile it
/// came from and removes itself after lifeTime seconds.
/// </summary>
public class TileDestroyEffect : MonoBehaviour
{
	public float lifeTime = 2f;

	[NonSerialized]
	public AbstractTile ownerTile;

	protected virtual void Awake()
	{
		Destroy(gameObject, lifeTime);
	}

	protected virtual void Start()
	{
	}
}
