using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A trigger that sends its trails at targets on the board. Targets offered by the board
/// (manual targets, gathered through OnCrystalBombSeeksManualTargets) come first; without them any
/// tile that can be targeted is taken.
/// </summary>
public class CrystalBombTile : TriggerTile
{
	public static event Action<CrystalBombTile> OnCrystalBombSeeksManualTargets;
	public static event Action<CrystalBombTile, AbstractTile> OnCrystalBombChooseManualTarget;

	[NonSerialized] public List<AbstractTile> manualTargetsForCryB = new List<AbstractTile>();

	protected override void TileDestroy(bool useEffect, bool usePoints = true, bool useSound = true, bool useBulkFxSound = true)
	{
		if (useDestroyEffect && useEffect && triggerEffect != null)
		{
			isDestroying = true;
			TriggerTileAbility();
		}
		else
		{
			if (wasTappedFirst && theOtherTileSwitched != null)
			{
				CatchTypes(tileType, theOtherTileSwitched.tileType);
			}
			base.TileDestroy(false, usePoints, useSound, useBulkFxSound);
		}
	}

	public override void TriggerTileAbility()
	{
		base.TriggerTileAbility();

		if (isTriggerCombined && Match3Manager.Instance.triggersCombinedController != null && theOtherTileSwitched != null)
		{
			Match3Manager.Instance.triggersCombinedController.TriggerCombinedTilesLogic(this, theOtherTileSwitched);
			return;
		}

		Transform effect = Instantiate(triggerEffect).transform;
		DestroyEffect destroyEffect = effect.GetComponent<DestroyEffect>();
		useDestroyEffect = false;
		if (destroyEffect != null)
		{
			destroyEffect.InitAndLaunchEffect(this);
		}
		else
		{
			FinishDestruction();
		}
	}

	/// <summary>
	/// The next target of a trail: a valid manual target when the board offers one, else a random
	/// valid tile of the board; null when there is none.
	/// </summary>
	public AbstractTile GetBestTarget()
	{
		manualTargetsForCryB.Clear();
		if (OnCrystalBombSeeksManualTargets != null)
		{
			OnCrystalBombSeeksManualTargets(this);
		}

		List<AbstractTile> validManualTargets = new List<AbstractTile>();
		foreach (AbstractTile manualTarget in manualTargetsForCryB)
		{
			if (manualTarget != null && manualTarget != this && !manualTarget.cantBeTarget && !manualTarget.isDestroying)
			{
				validManualTargets.Add(manualTarget);
			}
		}

		AbstractTile target = null;
		if (validManualTargets.Count > 0)
		{
			target = validManualTargets[UnityEngine.Random.Range(0, validManualTargets.Count)];
			if (OnCrystalBombChooseManualTarget != null)
			{
				OnCrystalBombChooseManualTarget(this, target);
			}
			return target;
		}

		List<AbstractTile> candidates = new List<AbstractTile>();
		BoardData boardData = Match3Manager.Instance.boardData;
		foreach (AbstractTile tile in boardData.GetAllTilesInBoard())
		{
			if (tile != this && tile != theOtherTileSwitched && IsValidTarget(tile) && !tile.IsMatched)
			{
				candidates.Add(tile);
			}
		}
		if (candidates.Count > 0)
		{
			target = candidates[UnityEngine.Random.Range(0, candidates.Count)];
			target.cantBeTarget = true;
		}
		return target;
	}
}
