using System;

/// <summary>
/// One entry of an AssetActionForWinCondition: the type name of a win condition and the type name
/// of the AbstractActionForWinCondition that picks a character's targets under it. An empty win
/// condition is the default pair.
/// </summary>
[Serializable]
public class PairWinConditionAction
{
    public string winCondition;
    public string action;
}
