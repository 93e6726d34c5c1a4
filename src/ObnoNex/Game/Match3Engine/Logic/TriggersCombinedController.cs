using System;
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
	/// Called when a trigger ends a swap: the moved trigger of a combined pair launches the pair.
	/// </summary>
	public void StartDestroyForTriggerTiles(TriggerTile tile, AbstractTile neighborTile)
	{
		if (tile == null || !tile.isTriggerCombined || !tile.wasTappedFirst || tile.isDestroying)
		{
			return;
		}
		TriggerCombinedTilesLogic(tile, neighborTile);
	}

	/// <summary>
	/// Launches the effect of the pair from the trigger: both tiles belong to it from then on.
	/// Without an effect for the pair, each trigger goes with its own effect.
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
