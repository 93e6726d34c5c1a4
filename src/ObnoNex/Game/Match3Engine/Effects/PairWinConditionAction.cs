using System;
using System.Collections.Generic;
using ElmeNex.Core.Utils;

/// <summary>
/// An entry of the action assets: a kind of goal (its class name) and the action that picks the
/// targets for it (the class name of the action, made from it).
/// </summary>
[Serializable]
public class PairWinConditionAction
{
	public string winCondition;
	public string action;

	/// <summary>
	/// The action paired with the first of the board's win conditions found in the pairs, with
	/// that win condition's first condition value (e.g. its DestroyTilesPair[]) as arguments. A pair
	/// with no win condition is the default; with no pair at all the result is empty.
	/// </summary>
	public static string GetAction(List<PairWinConditionAction> pairs, out object arguments)
	{
		arguments = null;
		if (pairs == null)
			return string.Empty;

		AbstractWinCondition winConditions = Singleton<Match3Manager>.Instance.WinConditions;
		if (winConditions != null)
		{
			foreach (AbstractWinCondition winCondition in winConditions.GetWinConditions())
			{
				foreach (PairWinConditionAction pair in pairs)
				{
					if (winCondition != null && pair.winCondition == winCondition.GetType().Name)
					{
						object[] condition = winCondition.GetCondition();
						arguments = condition.Length > 0 ? condition[0] : null;
						return pair.action;
					}
				}
			}
		}

		foreach (PairWinConditionAction pair in pairs)
		{
			if (string.IsNullOrEmpty(pair.winCondition))
				return pair.action;
		}

		return string.Empty;
	}
}
