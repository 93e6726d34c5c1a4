/*
 * Fills the shared BlackBoard with the chosen level's chapter, numbers, difficulty and level data,
 * then navigates to a configured popup with the level number and difficulty. Everything runs
 * synchronously inside PlayTutorial, so isPlayingTutorial is true only during that call and
 * IsPlayingTutorial reports false afterward. While a level is already loading, nothing is written
 * or opened.
 */
using Core.Json.Levels;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.blackBoard;
using ObnoNex.Maps;
using UnityEngine;


public class OpenLevelInfoPopup : AbstractTutorialItem
{
    /// <summary>
    /// One-based: it is stored as-is on the BlackBoard but converted to zero-based for the level
    /// data lookup.
    /// </summary>
    public int levelNumber;
    public BlackBoard.DifficultEnum difficulty;
    public bool isFarthestLevel;

    public WindowId popup;

    private bool isPlayingTutorial = false;

    public override void PlayTutorial()
    {
        isPlayingTutorial = true;
        LoadBlackBoard();
        isPlayingTutorial = false;
    }

    public override bool IsPlayingTutorial()
    {
        return isPlayingTutorial;
    }


    private void LoadBlackBoard()
    {
        // Skips all work while a level load is in progress, leaving the BlackBoard untouched.
        if (!BlackBoard.isLoadingLevel)
        {
            // The path drawer's object name serves as the chapter name, both here and in the level
            // data lookup below.
            Singleton<BlackBoard>.Instance.chapterName = (Singleton<MapFSM>.Instance.pathDrawer).name;
            Singleton<BlackBoard>.Instance.LevelNumber = levelNumber;
            Singleton<BlackBoard>.Instance.LevelNumberToStart = Singleton<MapFSM>.Instance.pathDrawer.nodeNumberToStart;
            Singleton<BlackBoard>.Instance.Difficulty = difficulty;
            Singleton<BlackBoard>.Instance.wasAlreadyCompleted = false;
            Singleton<BlackBoard>.Instance.isFarthestLevel = isFarthestLevel;
            // For example, levelNumber 3 reads entry index 2 of that chapter.
            Singleton<BlackBoard>.Instance.Level = LevelDataController.GetCoreMemory(Singleton<DordaTo>.Instance.gameLevels, (Singleton<MapFSM>.Instance.pathDrawer).name, levelNumber - 1);
            OpenLevelInfo();
        }
    }

    private void OpenLevelInfo()
    {
        // The popup receives its arguments by position: an empty string, then the level number,
        // then the difficulty.
        WindowViewConfiguration configuration = new WindowViewConfiguration(new System.Collections.Generic.List<object>() { string.Empty, levelNumber, difficulty });
        Singleton<WindowManager>.Instance.NavigateTo(popup, configuration, NavigationActionPriority.ExecuteIfReady);
    }
}
