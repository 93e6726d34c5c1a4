using UnityEngine;

/// <summary>
/// Score goal: the board is won once the level's score reaches targetScore, the one-star score.
/// bestScore is the highest score reached on the board (the score can be reset when a board is
/// cleaned); the goal panel shows the points still missing.
/// </summary>
public class SWWinScore : AbstractWinCondition
{
	[Space(5)]
	[Header("Score tiers")]
	public int targetScore1Stars;
	public int targetScore2Stars;
	public int targetScore3Stars;

	int best;

	#region Properties
	public int targetScore
	{
		get { return targetScore1Stars; }
	}

	public int bestScore
	{
		get { return best; }
	}
	#endregion

	#region Unity Methods
	void OnDestroy()
	{
		ScoreSystem.OnScoreUpdated -= HandleOnScoreUpdated;
	}
	#endregion

	#region AbstractWinCondition
	public override void InitComponent()
	{
		base.InitComponent();
		best = CurrentScore();
		ScoreSystem.OnScoreUpdated -= HandleOnScoreUpdated;
		ScoreSystem.OnScoreUpdated += HandleOnScoreUpdated;
	}

	public override bool Check()
	{
		return best >= targetScore;
	}

	public override float CalculateObjectiveProgress()
	{
		return targetScore > 0 ? Mathf.Clamp01((float)best / targetScore) : 1f;
	}

	public override int GetObjectivesLeft()
	{
		return Mathf.Max(0, targetScore - best);
	}

	protected override void InitializeGoalInfo()
	{
		base.InitializeGoalInfo();
		CreateAndInitializeGoalInfo(goalThumbnail, GetObjectivesLeft().ToString(), false, null);
	}
	#endregion

	static int CurrentScore()
	{
		return Match3Manager.IsInstanceValid && Match3Manager.Instance.scoreSystem != null ? Match3Manager.Instance.scoreSystem.Score : 0;
	}

	void HandleOnScoreUpdated()
	{
		int score = CurrentScore();
		if (score <= best)
		{
			return;
		}
		int leftBefore = GetObjectivesLeft();
		best = score;
		if (GetObjectivesLeft() != leftBefore)
		{
			UpdateGoalInfo(this, GetObjectivesLeft().ToString(), string.Format("-{0}", leftBefore - GetObjectivesLeft()), null);
		}
		CheckWin();
	}
}
