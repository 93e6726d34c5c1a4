using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The goals of a board together: the board is won when every goal of winConditionsList is
/// reached. The score tiers (tier1..tier3) give the stars.
/// </summary>
public class MultipleWinConditions : AbstractWinCondition
{
	[Header("Goals")]
	public List<AbstractWinCondition> winConditionsList = new List<AbstractWinCondition>();
	[Header("Stars by score")]
	public int tier1;
	public int tier2;
	public int tier3;

	int starsReached;

	void Awake()
	{
		ScoreSystem.OnScoreUpdated += HandleOnScoreUpdated;
	}

	void OnDestroy()
	{
		ScoreSystem.OnScoreUpdated -= HandleOnScoreUpdated;
	}

	public override void InitComponent()
	{
		base.InitComponent();
		starsReached = 0;
		foreach (AbstractWinCondition winCondition in winConditionsList)
		{
			if (winCondition != null && winCondition != this)
			{
				winCondition.InitComponent();
			}
		}
	}

	/// <summary>
	/// Every goal reached (a board without goals is never won by them).
	/// </summary>
	public override bool Check()
	{
		if (winConditionsList.Count == 0)
		{
			return false;
		}
		foreach (AbstractWinCondition winCondition in winConditionsList)
		{
			if (winCondition == null || winCondition.IsLocked || !winCondition.Check())
			{
				return false;
			}
		}
		return true;
	}

	public override AbstractWinCondition[] GetWinConditions()
	{
		return winConditionsList.ToArray();
	}

	public override bool CheckErrors()
	{
		foreach (AbstractWinCondition winCondition in winConditionsList)
		{
			if (winCondition != null && winCondition.CheckErrors())
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The mean progress of the goals.
	/// </summary>
	public override float CalculateObjectiveProgress()
	{
		if (winConditionsList.Count == 0)
		{
			return 0f;
		}
		float progress = 0f;
		foreach (AbstractWinCondition winCondition in winConditionsList)
		{
			progress += winCondition.CalculateObjectiveProgress();
		}
		return progress / winConditionsList.Count;
	}

	public override int GetObjectivesLeft()
	{
		int left = 0;
		foreach (AbstractWinCondition winCondition in winConditionsList)
		{
			left += winCondition.GetObjectivesLeft();
		}
		return left;
	}

	protected override void InitializeGoalInfo()
	{
		foreach (AbstractWinCondition winCondition in winConditionsList)
		{
			winCondition.LaunchInitializeGoalInfo();
		}
	}

	/// <summary>
	/// The stars the score reaches: one per tier above zero that the score has reached.
	/// </summary>
	public int GetStars(int score)
	{
		int stars = 0;
		foreach (int tier in new int[] { tier1, tier2, tier3 })
		{
			if (tier > 0 && score >= tier)
			{
				stars++;
			}
		}
		return stars;
	}

	void HandleOnScoreUpdated()
	{
		if (!Match3Manager.IsInstanceValid || Match3Manager.Instance.WinConditions != this || Match3Manager.Instance.scoreSystem == null)
		{
			return;
		}
		int stars = GetStars(Match3Manager.Instance.scoreSystem.Score);
		if (stars > starsReached)
		{
			starsReached = stars;
			RaiseOnNewStarReached(stars);
		}
	}
}
