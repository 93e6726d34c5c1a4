using System;
using System.Collections.Generic;

/// <summary>
/// What a spawner gives: one of the ruleEntries, picked at random, numberOfExecutions times (-1
/// for always).
/// </summary>
[Serializable]
public class TileSpawnRule
{
	public List<RuleEntry> ruleEntries = new List<RuleEntry>();
	public int numberOfExecutions = -1;

	[NonSerialized]
	public IEnumerable<TileSpawnRule> ownerList;

	public bool CanBeExecuted
	{
		get { return ruleEntries != null && ruleEntries.Count > 0 && numberOfExecutions != 0; }
	}

	/// <summary>
	/// One entry at random; counts one execution.
	/// </summary>
	public RuleEntry Execute()
	{
		if (!CanBeExecuted)
		{
			return null;
		}
		if (numberOfExecutions > 0)
		{
			numberOfExecutions--;
		}
		return ruleEntries[UnityEngine.Random.Range(0, ruleEntries.Count)];
	}
}
