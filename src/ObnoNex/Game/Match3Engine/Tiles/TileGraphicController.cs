using System;
using UnityEngine;

/// <summary>
/// Loads and swaps the renderer of a tile: the renderer prefab of the tile's colour (index 0 for
/// tiles without colour) is put under the tile model, or the renderer already under the tile is
/// kept. It also spawns the destroy graphics and the graphics of a tile hit by a trigger.
/// </summary>
public class TileGraphicController : MonoBehaviour
{
	[Header("Tile graphics")]
	[Tooltip("Renderer prefab per colour index; index 0 serves tiles without colour.")]
	public GameObject[] colorRendererPrefabs = new GameObject[0];
	public GameObject destroyRendererPrefab;
	public GameObject hitByTriggerRendererPrefab;

	[NonSerialized] public GameObject rendererController;

	AbstractTile ownerTile;
	GameObject hitByTriggerRenderer;
	bool areGraphicsLoaded;
	bool rendererInstantiated;

	public bool AreGraphicsLoaded
	{
		get { return areGraphicsLoaded; }
	}

	public virtual void InitComponent(AbstractTile tile)
	{
		ownerTile = tile;
		LoadGraphics(tile.canHaveColor ? tile.tileColor : 0);
	}

	public TileSpriteRenderer GetRendererComponent()
	{
		if (rendererController != null)
		{
			TileSpriteRenderer spriteRenderer = rendererController.GetComponent<TileSpriteRenderer>();
			if (spriteRenderer != null)
			{
				return spriteRenderer;
			}
		}
		return GetComponentInChildren<TileSpriteRenderer>(true);
	}

	/// <summary>
	/// Draws the tile in another colour: the renderer of that colour replaces the one shown.
	/// </summary>
	public void ForceUpdateGraphics(int color)
	{
		LoadGraphics(color);
		TileSpriteRenderer spriteRenderer = GetRendererComponent();
		if (spriteRenderer != null && ownerTile != null)
		{
			spriteRenderer.Init(ownerTile);
		}
	}

	/// <summary>
	/// The tile goes without its destroy graphics (its copies fly somewhere else).
	/// </summary>
	public void NullifyDestroyRendererPrefab()
	{
		destroyRendererPrefab = null;
	}

	/// <summary>
	/// Removes the renderer: the tile shows nothing more.
	/// </summary>
	public void NullifyTileRenderer()
	{
		GameObject shown = rendererController;
		if (shown == null)
		{
			TileSpriteRenderer spriteRenderer = GetRendererComponent();
			shown = spriteRenderer != null ? spriteRenderer.gameObject : null;
		}
		if (shown != null && shown != gameObject)
		{
			Destroy(shown);
		}
		rendererController = null;
		rendererInstantiated = false;
	}

	public void SpawnDestroyRenderer()
	{
		if (destroyRendererPrefab == null)
		{
			return;
		}
		GameObject destroyRenderer = Instantiate(destroyRendererPrefab, transform.position, transform.rotation);
		TileDestroyEffect destroyEffect = destroyRenderer.GetComponent<TileDestroyEffect>();
		if (destroyEffect != null)
		{
			destroyEffect.ownerTile = ownerTile;
		}
		if (Match3Manager.IsInstanceValid && Match3Manager.Instance.fxPool != null)
		{
			destroyRenderer.transform.SetParent(Match3Manager.Instance.fxPool, true);
		}
	}

	public void SpawnHitByTriggerRenderer()
	{
		if (hitByTriggerRenderer != null || hitByTriggerRendererPrefab == null)
		{
			return;
		}
		Transform parent = ownerTile != null ? ownerTile.tileModelTransform : transform;
		hitByTriggerRenderer = Instantiate(hitByTriggerRendererPrefab, parent.position, parent.rotation);
		hitByTriggerRenderer.transform.SetParent(parent, true);
	}

	public bool IsTileHitByTriggerRendererInstantiated()
	{
		return hitByTriggerRenderer != null;
	}

	void LoadGraphics(int color)
	{
		GameObject prefab = (color >= 0 && color < colorRendererPrefabs.Length) ? colorRendererPrefabs[color] : null;

		if (prefab != null)
		{
			if (rendererInstantiated && rendererController != null)
			{
				Destroy(rendererController);
			}
			Transform parent = ownerTile != null ? ownerTile.tileModelTransform : transform;
			rendererController = Instantiate(prefab);
			rendererController.name = prefab.name;
			rendererController.transform.SetParent(parent, false);
			rendererInstantiated = true;
		}
		else if (rendererController == null)
		{
			TileSpriteRenderer spriteRenderer = GetComponentInChildren<TileSpriteRenderer>(true);
			rendererController = spriteRenderer != null ? spriteRenderer.gameObject : null;
		}
		areGraphicsLoaded = true;
	}
}
