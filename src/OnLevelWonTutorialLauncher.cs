/*
 * A map tutorial launcher that registers only when the blackboard's level number and chapter
 * match, the level was won, and its difficulty equals difficulty, where -1 accepts any difficulty.
 */
using ElmeNex.Core.Utils;
using ObnoNex.blackBoard;

public class OnLevelWonTutorialLauncher : AbstractMapTutorialLauncher
{

    /// <summary>
    /// The level number.
    /// </summary>
    public int levelNumber;
    public string chapter;
    public int difficulty;

    protected override bool CheckThrowing ()
    {
        return Singleton<BlackBoard>.Instance.LevelNumber == levelNumber &&
               Singleton<BlackBoard>.Instance.chapterName == chapter &&
               Singleton<BlackBoard>.Instance.isWin &&
               (difficulty == -1 || (int)Singleton<BlackBoard>.Instance.Difficulty == difficulty);
    }
}
