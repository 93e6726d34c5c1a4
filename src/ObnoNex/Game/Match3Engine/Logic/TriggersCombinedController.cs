using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Two trigger tiles swapped together combine: the one the player moved launches the effect of the
/// pair (combinedEffects, by the two tile types in any order). Without an effect for the pair each
/// trigger launches its own.
/// </summary>
public class TriggersCombinedController : MonoBehaviour
{
	[Serializable]
	public class CombinedTriggersEffect
	{
		[TileType]
		public int tileTypeA;
		[TileType]
		public int tileTypeB;
		public GameObject effectPrefab;
	}

	public List<CombinedTriggersEffect> combinedEffects = new List<CombinedTriggersEffect>();

	/// <summary>
	/// Called when a trigger starts a swap: true when the neighbour is a trigger too, so both combine.
	/// </summary>
	public bool PrepareCombinedTriggerTiles(TriggerTile tile, AbstractTile neighborTile)
	{
		return tile != null && neighborTile != null && neighborTile.isTrigger && !neighborTile.isDestroying;
	}

	/// <summary>
	/// Called when a trigger ends a swap: the moved trigger of a combined pair launches the pair (a
	/// pair with a colour bomb is launched by the colour bomb, through its TriggerTileAbility).
	/// </summary>
	public void StartDestroyForTriggerTiles(TriggerTile tile, AbstractTile neighborTile)
	{
		if (tile == null || !tile.isTriggerCombined || !tile.wasTappedFirst || tile.isDestroying || tile is ColorBombTile || neighborTile is ColorBombTile)
		{
			return;
		}
		TriggerCombinedTilesLogic(tile, neighborTile);
	}

	/// <summary>
	/// Launches the effect of the pair from the trigger: both tiles belong to it from then on, and
	/// those it leaves on the board go once no effect of the trigger is left. Without an effect for
	/// the pair, each trigger goes with its own effect.
	/// </summary>
	public void TriggerCombinedTilesLogic(TriggerTile tile, AbstractTile other)
	{
		GameObject effectPrefab = GetCombinedEffect(tile.tileType, other != null ? other.tileType : -1);
		DestroyEffect destroyEffect = effectPrefab != null ? Instantiate(effectPrefab).GetComponent<DestroyEffect>() : null;

		if (destroyEffect != null)
		{
			tile.IsMatched = true;
			tile.isDestroying = true;
			tile.useDestroyEffect = false;
			if (other != null)
			{
				other.IsMatched = true;
				other.isDestroying = true;
				other.IsUserMoveable = false;
			}
			destroyEffect.InitAndLaunchEffect(tile, other);
			StartCoroutine(FinishPairAfterEffects(tile, other));
			return;
		}

		tile.isTriggerCombined = false;
		TriggerTile otherTrigger = other as TriggerTile;
		if (otherTrigger != null)
		{
			otherTrigger.isTriggerCombined = false;
		}

		if (tile.isDestroying)
		{
			ColorBombTile colorBomb = tile as ColorBombTile;
			if (colorBomb != null)
			{
				colorBomb.SpawnEffect();
			}
			else
			{
				tile.FinishDestruction();
			}
		}
		else
		{
			tile.Destroy(true, true, true, true);
		}

		if (other != null)
		{
			other.Destroy(true, true, true, true);
		}
	}

	IEnumerator FinishPairAfterEffects(TriggerTile tile, AbstractTile other)
	{
		do
		{
			yield return null;
		}
		while (tile != null && Array.Exists(FindObjectsOfType<DestroyEffect>(), effect => effect.ownerTile == tile));

		foreach (AbstractTile pairTile in new AbstractTile[] { tile, other })
		{
			if (pairTile != null && pairTile.BoardPiece != null && pairTile.BoardPiece.Tile == pairTile && pairTile is TriggerTile)
			{
				(pairTile as TriggerTile).FinishDestruction();
			}
		}
	}

	GameObject GetCombinedEffect(int typeA, int typeB)
	{
		foreach (CombinedTriggersEffect combined in combinedEffects)
		{
			if ((combined.tileTypeA == typeA && combined.tileTypeB == typeB) || (combined.tileTypeA == typeB && combined.tileTypeB == typeA))
			{
				return combined.effectPrefab;
			}
		}
		return null;
	}
}
