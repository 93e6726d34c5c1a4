using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A trigger that sends its trails at targets on the board. Targets offered by the board
/// (manual targets, gathered through OnCrystalBombSeeksManualTargets) come first; then those of its
/// action asset (the custom action's groups, then the groups of the action paired with the board's
/// goal, each group in order of priority); without them any tile that can be targeted is taken.
/// </summary>
public class CrystalBombTile : TriggerTile
{
	public static event Action<CrystalBombTile> OnCrystalBombSeeksManualTargets;
	public static event Action<CrystalBombTile, AbstractTile> OnCrystalBombChooseManualTarget;

	public AssetActionForCrystalBomb actionsForCrystalBomb;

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

		foreach (List<AbstractTile> group in GetTargetGroups())
		{
			List<AbstractTile> validTargets = group.FindAll(tile => tile != null && tile != this && tile != theOtherTileSwitched && IsValidTarget(tile) && !tile.IsMatched);
			if (validTargets.Count > 0)
			{
				target = validTargets[UnityEngine.Random.Range(0, validTargets.Count)];
				target.cantBeTarget = true;
				return target;
			}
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

	/// <summary>
	/// The groups of targets the action asset gives: the custom action's, then those of the action
	/// paired with one of the board's goals (a pair with no goal serves any board), which searches
	/// with the asset's generic search.
	/// </summary>
	List<List<AbstractTile>> GetTargetGroups()
	{
		List<List<AbstractTile>> groups = new List<List<AbstractTile>>();
		if (actionsForCrystalBomb == null)
		{
			return groups;
		}

		if (actionsForCrystalBomb.customAction != null)
		{
			List<List<AbstractTile>> customTargets = actionsForCrystalBomb.customAction.GetCustomTargets();
			if (customTargets != null)
			{
				groups.AddRange(customTargets);
			}
		}

		object condition;
		string action = PairWinConditionAction.GetAction(actionsForCrystalBomb.pairs, out condition);
		if (!string.IsNullOrEmpty(action))
		{
			AbstractActionForCrystalBomb goalAction = Activator.CreateInstance(Type.GetType(action)) as AbstractActionForCrystalBomb;
			goalAction.abstractCustomSearchTiles = actionsForCrystalBomb.GenericCustomSearchAction;
			List<List<AbstractTile>> goalTargets = new List<List<AbstractTile>>();
			goalAction.GetGoalTargets(condition, this, ref goalTargets);
			groups.AddRange(goalTargets);
		}
		return groups;
	}
}
