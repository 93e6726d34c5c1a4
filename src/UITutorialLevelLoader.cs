/*
 * Starts loading the game scene in portrait after a delay of the configured number of seconds.
 * LoadNextLevelDelayed first fills BlackBoard with the level after the farthest finished one in
 * the current chapter, then raises OnLoadedNextLevel with that number. LoadSceneDelayed only
 * starts the delayed load.
 */
using System.Collections;
using ElmeNex.Core.Utils;
using Core.Json.Levels;
using ObnoNex.AppManager;
using ObnoNex.blackBoard;
using ObnoNex.Menu.Loading;
using UnityEngine;

public class UITutorialLevelLoader : MonoBehaviour {
    
    public float seconds = 0.0f;

    public static System.Action<int> OnLoadedNextLevel;

    public void LoadNextLevelDelayed(BlackBoard.DifficultEnum difficulty = BlackBoard.DifficultEnum.Normal)
    {
        string chapter = Singleton<BlackBoard>.Instance.chapterName;
        // FarthestLevelFinished plus 2, then minus 1 for GetCoreMemory. For example, a farthest of
        // 3 gives LevelNumber 5 and entry 4.
        var currentLevel = Singleton<DordaTo>.Instance.memoryCard.progression.FarthestLevelFinished(chapter, "coreMemories") + 2;
        
        Singleton<BlackBoard>.Instance.LevelNumber = currentLevel;
        Singleton<BlackBoard>.Instance.LevelNumberToStart = Singleton<DordaTo>.Instance.configuration.progression.GetNodeNumberToStart(chapter);
        Singleton<BlackBoard>.Instance.difficulty = difficulty;
        Singleton<BlackBoard>.Instance.Level = LevelDataController.GetCoreMemory(Singleton<DordaTo>.Instance.gameLevels, chapter, currentLevel - 1);

        LoadSceneDelayed();

        // Raised right after the load is scheduled, before the delay has elapsed.
        if (OnLoadedNextLevel != null)
            OnLoadedNextLevel(currentLevel);
    }

    public void LoadSceneDelayed()
    {
        // Detach from the parent so the loader survives its caller
        transform.SetParent(null);
        StartCoroutine(LoadLevelDelayed());
    }

    private IEnumerator LoadLevelDelayed()
    {
        yield return new WaitForSeconds(seconds);
        LoadingScreen.Instance.LoadScene("3_Game", ScreenOrientation.Portrait, -1, true);
    }
}
