/*
 * Base class for analytics senders tied to one chapter, level and board. Awake can read the level
 * and board numbers from the GameObject name, then listens for active-board changes. When the
 * blackboard's chapter and level and the active board's position all match this sender, it calls
 * LevelPlayLogic. Subclasses use that call to attach their own listeners and later call Send.
 * Overrides of OnDestroy must call base so the board-change handler is removed.
 */
using System;
using System.Text.RegularExpressions;

public abstract class AbstractLevelFTUEAnalyticsEventSender : AbstractFTUEAnalyticsEventSender
{
    public string chapterName = "Jakku";
    public bool getInfoFromGameObjectName = true;
    public int levelNumber = -1;
    /// <summary>
    /// One-based board number; it is compared against the board's levelPosition minus one.
    /// </summary>
    public int boardNumber = 1;

    protected virtual void Awake()
    {
        if (getInfoFromGameObjectName)
        {
            GetInfoFromName();
        }
        AbstractMatch3Loader.OnActiveBoardChange += HandleOnActiveBoardChange;
    }

    protected virtual void OnDestroy()
    {
        AbstractMatch3Loader.OnActiveBoardChange -= HandleOnActiveBoardChange;
    }

    private void HandleOnActiveBoardChange(Board activeBoard)
    {
        // levelPosition is zero-based, so boardNumber 2 matches a board whose levelPosition is 1.
        if (ElmeNex.Core.Utils.Singleton<ObnoNex.blackBoard.BlackBoard>.Instance.chapterName == chapterName
            && ElmeNex.Core.Utils.Singleton<ObnoNex.blackBoard.BlackBoard>.Instance.LevelNumber == levelNumber
            && activeBoard.levelPosition == boardNumber - 1)
        {
            LevelPlayLogic();
        }
    }

    protected abstract void LevelPlayLogic();

    private void GetInfoFromName()
    {
        string fullName = name;
        string[] separators = { "LEVEL", "BOARD" };

        // Splitting "LEVEL3BOARD2" gives ["3", "2"], so level is 3 and board is 2; "LEVEL5" gives
        // ["5"], so only the level is set.
        string[] names = fullName.Split(separators, StringSplitOptions.RemoveEmptyEntries);
        if (names == null)
        {
            return;
        }

        int level = -1;
        int board = -1;
        if (names.Length > 1)
        {
            level = GetNumber(names[0]);
            board = GetNumber(names[1]);
        }
        else
        {
            level = GetNumber(names[0]);
        }

        // GetNumber returns -1 when a part has no digits, so the inspector values are kept in that
        // case.
        if (level >= 0)
        {
            levelNumber = level;
        }

        if (board >= 0)
        {
            boardNumber = board;
        }
    }

    private int GetNumber(string text)
    {
        // Takes the first run of digits only; "12a4" yields 12.
        Match match = Regex.Match(text, @"\d+");
        string matchValue = match.Value;
        if (string.IsNullOrEmpty(matchValue))
        {
            return -1;
        }
        return int.Parse(matchValue);
    }
}
