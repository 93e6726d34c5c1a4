using UnityEngine;

/// <summary>
/// Find-symbols goal: uncover targetDroidsToFind buried symbols; a symbol counts once every piece
/// over it is cleared and it has flown to the goal panel.
/// </summary>
public class WinFindSymbols : AbstractWinCondition
{
	[Space(5)]
	[Header("Symbols")]
	public int targetDroidsToFind;

	int found;

	#region Unity Methods
	void OnDestroy()
	{
		BurriedSymbol.OnBurriedDroidReleased -= HandleOnBurriedDroidReleased;
	}
	#endregion

	#region AbstractWinCondition
	public override void InitComponent()
	{
		found = 0;
		base.InitComponent();
		BurriedSymbol.OnBurriedDroidReleased -= HandleOnBurriedDroidReleased;
		BurriedSymbol.OnBurriedDroidReleased += HandleOnBurriedDroidReleased;
	}

	public override bool Check()
	{
		return found >= targetDroidsToFind;
	}

	public override float CalculateObjectiveProgress()
	{
		return targetDroidsToFind > 0 ? Mathf.Clamp01((float)found / targetDroidsToFind) : 1f;
	}

	public override int GetObjectivesLeft()
	{
		return Mathf.Max(0, targetDroidsToFind - found);
	}

	protected override void InitializeGoalInfo()
	{
		base.InitializeGoalInfo();
		CreateAndInitializeGoalInfo(goalThumbnail, GetObjectivesLeft().ToString(), false, null);
	}
	#endregion

	void HandleOnBurriedDroidReleased(BurriedSymbol symbol)
	{
		found++;
		UpdateGoalInfo(this, GetObjectivesLeft().ToString(), "-1", null);
		CheckWin();
	}
}
