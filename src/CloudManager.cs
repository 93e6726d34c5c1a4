using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi.SavedGame;
using System.Text;
using GooglePlayGames.BasicApi;
using GooglePlayGames;
using ObnoNex.UI.Windows;
using ObnoNex.UI.PopUps;
using ObnoNex.blackBoard;
using ElmeNex.Core.Utils;

public class CloudManager : MonoBehaviour
{
    private const string LOG_CLOUD = "LogCloud";

    #region CONSTANTS
    private const string FILE_NAME_SAVEGAME_CLOUD = "SaveGame.dat";
    private const float TIMEOUT_VALUE = 60f;
    private const string PLAYER_PREFS_PARAM_SAVEGAME_CLOUD_ID = "SAVEGAME_CLOUD_ID";
    #endregion
    private IFileDownloader cloudDownloader;

    // CONFLICT SOLVER
    private SWCloudConflictSolver conflictResolver;

    #region LOAD PROGRESSION
    private bool loadingSaveGame;
    private bool loadingFileFromCloud;
    private bool loadingFromCloudSuccess;
    private string cloudFileContent;
    private string solvedConfictFileContent;
    private LoadErrorType loadingErrorType = LoadErrorType.WRONG_FORMAT;
    #endregion

    #region STORE PROGRESSION
    private bool savingSaveGame;
    private bool savingFileInCloud;
    private bool savingInCloudSuccess;
    #endregion

    private bool logCloud;

    #region ROUTINES
    private Coroutine loadCoroutine;
    private Coroutine storeCoroutine;
    private Coroutine loadTimeoutCoroutine;
    private Coroutine storeTimeoutCoroutine;
    #endregion

    InternetChecker internetChecker;
    private bool internetChecking;
    private bool internetOK;

    public CloudManager()
    {
    }

    private void OnDestroy()
    {
        if (internetChecker != null)
        {
            internetChecker.OnInternetCheckerDone -= HandleOnInternetCheckerDone;
        }
    }

    #region !!! PUBLIC METHODS !!!
    public void InitComponent()
    {
        logCloud = Singleton<DebugController>.Instance.ShowLogs(LOG_CLOUD);

        GenerateCloudDownloader();

        conflictResolver = new SWCloudConflictSolver();

        if (internetChecker == null)
        {
            internetChecker = GetComponent<InternetChecker>();
        }
    }

    public IEnumerator LoadSaveGame(Action<string> onResult)
    {
        if (logCloud) Debug.Log("[CloudManager] Load save game");

        if (loadingSaveGame)
        {
            if (onResult != null)
                onResult(null);
            yield break;
        }

        loadingSaveGame = true;
        loadingFileFromCloud = false;
        loadingFromCloudSuccess = false;

        loadingErrorType = LoadErrorType.WRONG_FORMAT;

        cloudFileContent = null;
        solvedConfictFileContent = null;

        StartInternetChecking();
        while (internetChecking)
            yield return null;

        if(!internetOK)
        {
            loadingSaveGame = false;
            if (onResult != null)
                onResult(null);
            yield break;
        }

        yield return StartCoroutine(LoadFromCloudProcess());

        var memoryCard = Singleton<ObnoNex.AppManager.DordaTo>.Instance.memoryCard;
        string localFileContent = memoryCard.GetLocalFileContent();

        if (logCloud) Debug.Log("[CloudManager] Loaded file from local. fileContent = " + localFileContent);
        if (string.IsNullOrEmpty(localFileContent))
        {
            ResetSaveGameCloudId();
        }

        if (logCloud) Debug.Log("[CloudManager] Loaded save game from cloud. loadingErrorType = " + loadingErrorType);
        if (loadingErrorType == LoadErrorType.NONE || loadingErrorType == LoadErrorType.FILE_NOT_FOUND)
        {
            if (string.IsNullOrEmpty(GetSaveGameCloudId()))
            {
                GenerateSaveGameCloudId();
            }
        }
        else
        {
            loadingSaveGame = false;
            if (onResult != null)
                onResult(null);
            yield break;
        }

        if (string.IsNullOrEmpty(localFileContent))
        {
            loadingSaveGame = false;
            if (onResult != null)
                onResult(cloudFileContent);
            yield break;
        }

        if (logCloud) Debug.Log("[CloudManager] Start solving conflict");

        yield return StartCoroutine(conflictResolver.SolveConflict(localFileContent, cloudFileContent, HandleSolvedConfict));

        if (logCloud) Debug.Log("[CloudManager] Finish solving conflict. solvedConfictFileContent = " + solvedConfictFileContent);

        if (onResult != null)
            onResult(solvedConfictFileContent);

        loadingSaveGame = false;

        yield return null;
    }

    public IEnumerator StoreSaveGame(string fileContent, Action<bool> onResult = null)
    {
        if (logCloud) Debug.Log("[CloudManager] Store save game");

        if (savingSaveGame)
        {
            if (onResult != null)
                onResult(false);
            yield break;
        }

        savingSaveGame = true;

        StartInternetChecking();
        while (internetChecking)
            yield return null;

        if(!internetOK)
        {
            savingSaveGame = false;
            if (onResult != null)
                onResult(false);
            yield break;
        }

        if (logCloud) Debug.Log("[CloudManager] Start timeout for store save game");
        if (storeTimeoutCoroutine != null)
            StopCoroutine(storeTimeoutCoroutine);
        storeTimeoutCoroutine = StartCoroutine(StartStoreSaveGameTimeoutChecking());

        if (logCloud) Debug.Log("[CloudManager] Init store save game in cloud");
        savingFileInCloud = true;
        storeCoroutine = StartCoroutine(cloudDownloader.SaveFile(FILE_NAME_SAVEGAME_CLOUD, fileContent, HandleSaveFileInCloud));

        while (savingFileInCloud)
            yield return null;

        if (onResult != null)
            onResult(savingInCloudSuccess);

        savingSaveGame = false;

        yield return null;
    }

    public void DeleteSaveGame()
    {
        cloudDownloader.DeleteFile(FILE_NAME_SAVEGAME_CLOUD);
    }

    public string GetSaveGameCloudId()
    {
        return PlayerPrefs.GetString(PLAYER_PREFS_PARAM_SAVEGAME_CLOUD_ID);
    }

    public bool IsSynchronized()
    {
        bool synchro = !string.IsNullOrEmpty(GetSaveGameCloudId());
        if (cloudDownloader is CloudAndroidFileDownloader)
        {
            synchro = ((CloudAndroidFileDownloader)cloudDownloader).IsSynchronized();
        }

        if (logCloud) Debug.Log("[CloudManager] IsSynchronized?. result = " + synchro);

        return synchro;
    }
    #endregion

    #region !!! PRIVATE METHODS !!!
    void GenerateCloudDownloader()
    {
#if UNITY_EDITOR
        GenerateCloudDownloaderUnityEditor();
#elif UNITY_ANDROID
        GenerateCloudDownloaderAndroid();
#else
        GenerateCloudDownloaderUnityEditor();
#endif
    }

    void GenerateCloudDownloaderAndroid()
    {
        if (logCloud) Debug.Log("[CloudManager] Activating Google Play Games");

        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
            .EnableSavedGames()
            .Build();

        // Enable debugging output (recommended)
        PlayGamesPlatform.InitializeInstance(config);
        if (Debug.isDebugBuild)
            PlayGamesPlatform.DebugLogEnabled = true;

        // Activate the Google Play Games platform
        PlayGamesPlatform.Activate();

        cloudDownloader = new CloudAndroidFileDownloader();
    }

    void GenerateCloudDownloaderUnityEditor()
    {
        cloudDownloader = new CloudSimulatedFileDownloader();
    }

    IEnumerator LoadFromCloudProcess()
    {
        if (logCloud) Debug.Log("[CloudManager] Start timeout for loading save game");
        // Se activa el timeout en caso de que la descarga tarde demasiado
        if (loadTimeoutCoroutine != null)
            StopCoroutine(loadTimeoutCoroutine);
        loadTimeoutCoroutine = StartCoroutine(StartLoadSaveGameTimeoutChecking());

        if (logCloud) Debug.Log("[CloudManager] Init loading save game from cloud");
        loadingFileFromCloud = true;
        loadCoroutine = StartCoroutine(cloudDownloader.LoadFile(FILE_NAME_SAVEGAME_CLOUD, HandleLoadFileFromCloud));

        while (loadingFileFromCloud)
            yield return null;

        if (logCloud) Debug.Log("[CloudManager] Loaded file from cloud. fileContent = " + cloudFileContent);
    }

    IEnumerator StartLoadSaveGameTimeoutChecking()
    {
        yield return new WaitForSeconds(TIMEOUT_VALUE);

        if (loadingFileFromCloud) // si esta activa sigue cargando asi q asumimos q la cancelacion ha llegado para hacer la corrutina
        {
            Debug.LogWarning("[CloudManager] Loading save game TIMEOUT");
            loadingFileFromCloud = false;
            loadingFromCloudSuccess = false;
            cloudFileContent = null;

            if (loadCoroutine != null)
                StopCoroutine(loadCoroutine);
        }
    }

    IEnumerator StartStoreSaveGameTimeoutChecking()
    {
        yield return new WaitForSeconds(TIMEOUT_VALUE);

        if(savingFileInCloud)
        {
            Debug.LogWarning("[CloudManager] Storing save game TIMEOUT");
            savingInCloudSuccess = false;

            savingFileInCloud = false;

            if (storeCoroutine != null)
                StopCoroutine(storeCoroutine);
        }
    }

    private void StartInternetChecking()
    {
        if (internetChecking || internetChecker == null) return;

        internetChecking = true;
        internetOK = false;
        internetChecker.OnInternetCheckerDone += HandleOnInternetCheckerDone;
        internetChecker.StartChecking();
    }

    private void GenerateSaveGameCloudId()
    {
        // Milliseconds elapsed between 01/01/1970 00:00:00 and the current date, used as the cloud Id
        // Example: 1521000552176
        System.DateTime epochStart = new System.DateTime(1970, 1, 1);
        System.DateTime datetime = UnbiasedTime.Instance.Now();
        System.TimeSpan timeAux = (datetime - epochStart);
        string saveGameCloudId = timeAux.TotalMilliseconds.ToString();
        PlayerPrefs.SetString(PLAYER_PREFS_PARAM_SAVEGAME_CLOUD_ID, saveGameCloudId);

        if (logCloud) Debug.Log("[CloudManager] Generated saveGameCloudId. saveGameCloudId = " + saveGameCloudId);
    }

    private void ResetSaveGameCloudId()
    {
        PlayerPrefs.SetString(PLAYER_PREFS_PARAM_SAVEGAME_CLOUD_ID, null);

        if (logCloud) Debug.Log("[CloudManager] Reseted saveGameCloudId.");
    }
    #endregion

    #region !!! HANDLERS !!!
    private void HandleLoadFileFromCloud(bool success, string fileContent, LoadErrorType errorType)
    {
        loadingFromCloudSuccess = success;
        cloudFileContent = fileContent;
        loadingErrorType = errorType;
        loadingFileFromCloud = false;
    }

    private void HandleSolvedConfict(string fileContent)
    {
        solvedConfictFileContent = fileContent;
    }

    private void HandleSaveFileInCloud(bool success)
    {
        savingInCloudSuccess = success;
        savingFileInCloud = false;
    }

    private void HandleOnInternetCheckerDone(bool hasInternet)
    {
        internetChecker.OnInternetCheckerDone -= HandleOnInternetCheckerDone;

        internetChecking = false;
        internetOK = hasInternet;
    }
    #endregion
}
