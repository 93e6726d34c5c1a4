using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The level's score. Destroyed tiles add their points through AddPoints, multiplied by the cascade
/// Multiplier: every match destroyed while the board settles raises it by one (up to
/// MaxMultiplier), and it goes back to 1 when the board is stable.
/// </summary>
public class ScoreSystem : MonoBehaviour
{
	public static event Action OnScoreUpdated;

	[Header("Score")]
	[SerializeField]
	int maxMultiplier = 5;

	int score;
	int multiplier = 1;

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
		Multiplier = multiplier + 1;
	}

	void HandleOnStableBoard()
	{
		Multiplier = 1;
	}
}
