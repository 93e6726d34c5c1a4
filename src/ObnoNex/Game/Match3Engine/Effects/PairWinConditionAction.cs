using System;

/// <summary>
/// An entry of the action assets: a kind of goal (its class name) and the action that picks the
/// targets for it (the class name of the action, made from it).
/// </summary>
[Serializable]
public class PairWinConditionAction
{
	public string winCondition;
	public string action;
}
