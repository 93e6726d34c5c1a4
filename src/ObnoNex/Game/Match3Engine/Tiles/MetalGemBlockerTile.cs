using System;
using UnityEngine;

/// <summary>
/// A cage holding a gem. The caged gem has the cage's colour and counts in matches, but cannot be
/// moved; when the cage goes, the gem it holds takes its piece.
/// </summary>
public class MetalGemBlockerTile : BlockerTile
{
	public static event Action<MetalGemBlockerTile> OnMetalGemBlockerTileDestroyed;

	[Space(5)]
	[Header("MetalGemBlocker properties")]
	[HideInInspector]
	public TileSpawnData spawnData = new TileSpawnData();
	public bool usesLevelEditorLogic;
	[Colors]
	public int defaultTileColor;
	public bool hasInnerTileData;

	AbstractTile innerTile;

	protected override void Awake()
	{
		base.Awake();
		CanBeMatched = true;
		canHaveColor = true;
	}

	public override void InitComponent()
	{
		base.InitComponent();
		if (!hasInnerTileData && defaultTileColor == 0)
		{
			defaultTileColor = tileColor;
		}
		tileColor = GetInnerColor();
	}

	/// <summary>
	/// The caged tile: the one forced into the cage, else a tile made once from the cage's data
	/// (kept hidden under the cage).
	/// </summary>
	public AbstractTile GetInnerTileInCage()
	{
		if (innerTile == null && boardRenderer is Match3BoardRenderer && BoardPiece is Match3BoardPiece)
		{
			Match3BoardRenderer renderer = boardRenderer as Match3BoardRenderer;
			GameObject prefab = renderer.GetTilePrefab(GetInnerType());
			if (prefab != null)
			{
				innerTile = renderer.CreateTile(prefab, BoardPiece as Match3BoardPiece, GetInnerColor(), transform.localPosition);
				CageTile(innerTile);
			}
		}
		return innerTile;
	}

	public void ForceInnerTileToCage(AbstractTile tile)
	{
		if (innerTile != null && innerTile != tile)
		{
			Destroy(innerTile.gameObject);
		}
		innerTile = tile;
		if (tile != null)
		{
			tileColor = tile.tileColor;
			CageTile(tile);
		}
	}

	/// <summary>
	/// The cage goes and the gem takes its piece.
	/// </summary>
	protected override void TileDestroy(bool useEffect, bool usePoints = true, bool useSound = true, bool useBulkFxSound = true)
	{
		AbstractBoardPiece piece = BoardPiece;
		AbstractTile gem = GetInnerTileInCage();

		if (OnMetalGemBlockerTileDestroyed != null)
		{
			OnMetalGemBlockerTileDestroyed(this);
		}

		base.TileDestroy(useEffect, usePoints, useSound, useBulkFxSound);

		if (gem != null && piece != null && piece.Tile == null)
		{
			gem.transform.SetParent(transform.parent, true);
			gem.gameObject.SetActive(true);
			piece.Tile = gem;
			gem.InitComponent();
			Match3TurnDirector.RaiseOnTileCreated(gem);
		}
		innerTile = null;
	}

	int GetInnerType()
	{
		return (usesLevelEditorLogic || hasInnerTileData) ? spawnData.toSpawnType : global::TileType.Normal;
	}

	int GetInnerColor()
	{
		if (usesLevelEditorLogic || hasInnerTileData)
		{
			return spawnData.toSpawnColor;
		}
		return defaultTileColor;
	}

	void CageTile(AbstractTile tile)
	{
		tile.transform.SetParent(transform, true);
		tile.transform.localPosition = Vector3.zero;
		tile.gameObject.SetActive(false);
	}
}
