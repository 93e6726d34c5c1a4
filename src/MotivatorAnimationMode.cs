/// <summary>
/// Who hands the turn to whom in the in-board motivator banner; NONE plays the plain entry.
/// </summary>
public enum MotivatorAnimationMode
{
    NONE = 0,
    PLAYER_TO_PLAYER = 1,
    PLAYER_TO_ENEMY = 2,
    ENEMY_TO_ENEMY = 3,
    ENEMY_TO_PLAYER = 4,
}
