/// <summary>
/// The goal layout of the game HUD: collecting tiles or fighting enemy characters.
/// </summary>
public enum GoalType
{
    COLLECT = 0,
    VERSUS = 1,
}
