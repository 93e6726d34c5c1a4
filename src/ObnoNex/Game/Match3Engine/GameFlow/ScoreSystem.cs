using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The level's score. Destroyed tiles add their points through AddPoints, multiplied by the cascade
/// Multiplier: the first match after a stable board counts once, each further match before the
/// board is stable again one more time (up to MaxMultiplier).
/// </summary>
public class ScoreSystem : MonoBehaviour
{
	public static event Action OnScoreUpdated;

	[Header("Score")]
	[SerializeField]
	int maxMultiplier = 5;

	int score;
	int multiplier = 1;
	int matchesSinceStable;

	public int Score
	{
		get { return score; }
		protected set
		{
			score = value;
			if (OnScoreUpdated != null)
			{
				OnScoreUpdated();
			}
		}
	}

	public int Multiplier
	{
		get { return multiplier; }
		protected set { multiplier = Mathf.Clamp(value, 1, Mathf.Max(1, maxMultiplier)); }
	}

	public int MaxMultiplier
	{
		get { return maxMultiplier; }
		set
		{
			maxMultiplier = value;
			Multiplier = multiplier;
		}
	}

	protected virtual void Awake()
	{
		Match3Logic.OnDestroyMatch += HandleOnDestroyMatch;
		Match3Logic.OnStableBoard += HandleOnStableBoard;
		Match3Logic.OnCurrentBoardCleaned += HandleOnCurrentBoardCleaned;
	}

	protected virtual void OnDestroy()
	{
		Match3Logic.OnDestroyMatch -= HandleOnDestroyMatch;
		Match3Logic.OnStableBoard -= HandleOnStableBoard;
		Match3Logic.OnCurrentBoardCleaned -= HandleOnCurrentBoardCleaned;
	}

	/// <summary>
	/// Adds the points of something destroyed, multiplied as CalculateNewPoints says.
	/// </summary>
	public void AddPoints(int basePoints, bool applyMultiplier = true)
	{
		Score = score + CalculateNewPoints(basePoints, applyMultiplier);
	}

	public virtual int CalculateNewPoints(int newBasePoints, bool applyMultiplier = true)
	{
		return newBasePoints * (applyMultiplier ? multiplier : 1);
	}

	protected virtual void HandleOnCurrentBoardCleaned(int board)
	{
	}

	void HandleOnDestroyMatch(List<AbstractTile> match)
	{
		Multiplier = 1 + matchesSinceStable;
		matchesSinceStable++;
	}

	void HandleOnStableBoard()
	{
		matchesSinceStable = 0;
		Multiplier = 1;
	}
}
