using System;
using UnityEngine;

/// <summary>
/// A tile that blocks its piece and takes several hits: each hit (HittingTile) takes one of its
/// NumLayers, and the hit that takes the last one destroys it. A blocker that canRegen may grow
/// layers back (RegenTile) up to maxRegenLayers. With hasColateralHits it is hit by matches next
/// to it.
/// </summary>
public class BlockerTile : AbstractTile
{
	#region Events
	public static event Action<BlockerTile> OnWasBlockerHit;
	public static event Action<BlockerTile> OnHasBlockerRegenerated;
	#endregion

	#region Inspector Fields
	[Space(5)]
	[Header("Blocker properties")]
	public int NumLayers = 1;
	public bool hasColateralHits = true;
	public bool canRegen;
	public int maxRegenLayers = 1;
	public int turnsToRegen = 1;
	[Tooltip("With canStopRegen, the layers that never grow back.")]
	public bool canStopRegen;
	public int finishRegenAt;
	[Tooltip("Group of replicator or regenerator this blocker belongs to.")]
	public int groupIndex = -1;
	#endregion

	[NonSerialized] public bool isRegenerating;

	#region AbstractTile
	protected override void Awake()
	{
		base.Awake();
		CanBeMatched = false;
		IsUserMoveable = false;
		canBeShuffled = false;
		canHaveColor = false;
		gravity.AffectsGravity = false;
	}

	public override void InitComponent()
	{
		base.InitComponent();
		Match3BoardPiece piece = BoardPiece as Match3BoardPiece;
		if (piece != null)
		{
			piece.IsBlocked = true;
		}
	}

	/// <summary>
	/// Each hit takes a layer; only the hit that takes the last layer breaks the blocker.
	/// </summary>
	public override bool BreakGem(bool isForceBreak)
	{
		if (isBroken)
		{
			return true;
		}
		if (!isForceBreak && (!isDestructible || isDestroying))
		{
			return false;
		}

		HittingTile();
		if (NumLayers > 0)
		{
			return false;
		}
		return base.BreakGem(isForceBreak);
	}

	/// <summary>
	/// The blocker goes: its piece is free again, unless another blocker already took it.
	/// </summary>
	protected override void TileDestroy(bool useEffect, bool usePoints = true, bool useSound = true, bool useBulkFxSound = true)
	{
		Match3BoardPiece piece = BoardPiece as Match3BoardPiece;
		if (piece != null)
		{
			piece.IsBlocked = piece.Tile != this && piece.Tile is BlockerTile;
		}
		base.TileDestroy(useEffect, usePoints, useSound, useBulkFxSound);
	}

	/// <summary>
	/// A blocker taken off its piece at once (pecked away, collected) frees the piece as well.
	/// </summary>
	public override void DestroyGameObject()
	{
		Match3BoardPiece piece = BoardPiece as Match3BoardPiece;
		if (piece != null && piece.Tile == this)
		{
			piece.IsBlocked = false;
		}
		base.DestroyGameObject();
	}

	public override int GetFinalTileType()
	{
		return base.GetFinalTileType();
	}
	#endregion

	#region Public Methods
	/// <summary>
	/// One hit: one layer less.
	/// </summary>
	public virtual void HittingTile()
	{
		if (NumLayers > 0)
		{
			NumLayers--;
		}
		if (OnWasBlockerHit != null)
		{
			OnWasBlockerHit(this);
		}
	}

	/// <summary>
	/// Grows one layer back, while under maxRegenLayers (plus finishRegenAt for a blocker that can
	/// stop regrowing).
	/// </summary>
	public virtual void RegenTile()
	{
		int maxLayers = canStopRegen ? maxRegenLayers + finishRegenAt : maxRegenLayers;
		if (!canRegen || isDestroying || NumLayers <= 0 || NumLayers >= maxLayers)
		{
			return;
		}

		NumLayers++;
		isRegenerating = true;

		if (OnHasBlockerRegenerated != null)
		{
			OnHasBlockerRegenerated(this);
		}
	}
	#endregion
}
