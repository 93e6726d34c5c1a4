/*
 * Advances through targetMatches one at a time as Match3Logic reports destroyed matches.
 * currentTarget is the only state: the index of the match asked for now, reset to 0 on
 * InitComponent. When a reported match holds at least matchSize tiles of the current target's
 * colour, the index moves on. Each step raises the finished event, updates the goal panel, raises
 * either the next-target or all-finished event, and then calls CheckWin. An empty targetMatches
 * list counts as won from the start, with progress 1.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sequence goal: make the targetMatches in their order, each a match of at least matchSize tiles
/// of its colour; the board is won once the last one is made.
/// </summary>
public class SequenceWinCondition : AbstractWinCondition
{
	#region Events
	public static event Action<TargetMatch> OnTargetMatchFinished;
	public static event Action<TargetMatch> OnNewTargetMatch;
	public static event Action OnAllTargetsFinished;
	#endregion

	[Space(5)]
	[Header("Sequence")]
	public List<TargetMatch> targetMatches = new List<TargetMatch>();

	int currentTarget;

	#region Unity Methods
	void OnDestroy()
	{
		Match3Logic.OnDestroyMatch -= HandleOnDestroyMatch;
	}
	#endregion

	#region AbstractWinCondition
	public override void InitComponent()
	{
		// Reset before the base init, so a board started again asks for the first match again.
		currentTarget = 0;
		base.InitComponent();
		// Removing the handler first keeps exactly one subscription if InitComponent runs more
		// than once; a second one would count each match twice.
		Match3Logic.OnDestroyMatch -= HandleOnDestroyMatch;
		Match3Logic.OnDestroyMatch += HandleOnDestroyMatch;
	}

	public override bool Check()
	{
		return currentTarget >= targetMatches.Count;
	}

	public override float CalculateObjectiveProgress()
	{
		// Example: 3 targets with currentTarget 1 gives a progress of 1/3.
		return targetMatches.Count > 0 ? Mathf.Clamp01((float)currentTarget / targetMatches.Count) : 1f;
	}

	public override int GetObjectivesLeft()
	{
		return Mathf.Max(0, targetMatches.Count - currentTarget);
	}

	protected override void InitializeGoalInfo()
	{
		base.InitializeGoalInfo();
		CreateAndInitializeGoalInfo(goalThumbnail, GetObjectivesLeft().ToString(), false, null);
	}
	#endregion

	/// <summary>
	/// The match asked for now (the last one once all are made).
	/// </summary>
	public TargetMatch GetCurrentTargetMatch()
	{
		if (targetMatches.Count == 0)
		{
			return null;
		}
		return targetMatches[Mathf.Min(currentTarget, targetMatches.Count - 1)];
	}

	void HandleOnDestroyMatch(List<AbstractTile> match)
	{
		// Once every target is made, later matches change nothing.
		if (currentTarget >= targetMatches.Count)
		{
			return;
		}
		TargetMatch target = targetMatches[currentTarget];
		int tilesOfColor = 0;
		foreach (AbstractTile tile in match)
		{
			// Null entries and tiles of other colours in the match are skipped. Example: red
			// target, matchSize 4: a match of 5 with 4 red advances, while one with 3 red returns
			// at the check below.
			if (tile != null && tile.tileColor == target.color)
			{
				tilesOfColor++;
			}
		}
		if (tilesOfColor < target.matchSize)
		{
			return;
		}

		// One match advances at most one target, even if it would also satisfy the next one.
		currentTarget++;
		if (OnTargetMatchFinished != null)
		{
			OnTargetMatchFinished(target);
		}
		UpdateGoalInfo(this, GetObjectivesLeft().ToString(), "-1", null);
		if (currentTarget < targetMatches.Count)
		{
			if (OnNewTargetMatch != null)
			{
				OnNewTargetMatch(targetMatches[currentTarget]);
			}
		}
		else
		{
			if (OnAllTargetsFinished != null)
			{
				OnAllTargetsFinished();
			}
		}
		CheckWin();
	}
}
