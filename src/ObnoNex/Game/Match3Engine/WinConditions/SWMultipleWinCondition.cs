using UnityEngine;

/// <summary>
/// The goals of a board with the score bar: targetScore is the score that fills the bar, the
/// highest star tier.
/// </summary>
public class SWMultipleWinCondition : MultipleWinConditions
{
	public int targetScore
	{
		get { return Mathf.Max(tier1, Mathf.Max(tier2, tier3)); }
	}
}
