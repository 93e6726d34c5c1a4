using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A tile to bring down: it cannot be matched and is collected when it rests on a piece with a
/// DropTileDespawnerBehaviour. Before it goes, every action added with AddActionBeforeDestroy runs;
/// an action that answers false holds the tile until FinishOneActionBeforeDestroy is called for it.
/// </summary>
public class DropTile : AbstractTile
{
	public static int aliveDropTiles;

	List<Func<AbstractTile, bool>> actionsBeforeDestroy = new List<Func<AbstractTile, bool>>();
	int pendingActionsBeforeDestroy;
	bool isBeingCollected;

	protected override void Awake()
	{
		base.Awake();
		CanBeMatched = false;
		canHaveColor = false;
		aliveDropTiles++;
	}

	protected override void OnDestroy()
	{
		aliveDropTiles--;
		base.OnDestroy();
	}

	public void AddActionBeforeDestroy(Func<AbstractTile, bool> action)
	{
		actionsBeforeDestroy.Add(action);
	}

	/// <summary>
	/// Collects the drop: runs the actions before destroy, then destroys it once none is pending.
	/// </summary>
	public void Collect()
	{
		if (isBeingCollected || isDestroying)
		{
			return;
		}
		isBeingCollected = true;
		gravity.AffectsGravity = false;

		pendingActionsBeforeDestroy = actionsBeforeDestroy.Count;
		foreach (Func<AbstractTile, bool> action in actionsBeforeDestroy.ToArray())
		{
			if (action(this))
			{
				pendingActionsBeforeDestroy--;
			}
		}
		// An action may have finished its hold at once (collected the drop itself).
		if (pendingActionsBeforeDestroy <= 0 && !isDestroying)
		{
			ForceTileDestroy(true, true, true, true);
		}
	}

	public void FinishOneActionBeforeDestroy()
	{
		pendingActionsBeforeDestroy--;
		if (isBeingCollected && pendingActionsBeforeDestroy <= 0 && !isDestroying)
		{
			ForceTileDestroy(true, true, true, true);
		}
	}
}
