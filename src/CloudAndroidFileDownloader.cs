/*
 * Loads, saves and deletes one named saved game through the Google Play Games saved-game client,
 * wrapping each callback-based request in a coroutine. Each step sets a busy flag and issues the
 * request; the callback stores its result in a field and clears the flag, while the coroutine
 * yields once per frame until then. LoadFile is the only method that authenticates, so SaveFile
 * and DeleteFile fail until a load has set loginSuccess. Text is stored as raw UTF-16 code units,
 * two bytes per char, and each save also writes played time, a description and a cover screenshot.
 */
using ElmeNex.Core.Utils;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using System;
using System.Collections;
using UnityEngine;

public class CloudAndroidFileDownloader : IFileDownloader
{
    private const string LOG_CLOUD = "LogCloud";

    /// <summary>
    /// Set by OnLogin and read by SaveFile, DeleteFile and IsSynchronized, so it stays false until
    /// LoadFile has completed a successful login.
    /// </summary>
    private bool loginSuccess;
    /// <summary>
    /// Busy flags: each is set just before an asynchronous request and cleared only by that
    /// request's callback, and the matching coroutine keeps waiting as long as the callback has not
    /// run.
    /// </summary>
    private bool loging;

    private bool openingSavedGame;
    private bool readingSavedGame;
    private bool saving;

    private ISavedGameClient savedGameClient;
    /// <summary>
    /// Metadata of the last opened saved game, null after a failed open; the read in LoadFile and
    /// the commit in SaveFile both use the value left by the open just before them.
    /// </summary>
    private ISavedGameMetadata game;
    private SavedGameRequestStatus lastSaveRedquestStatus;
    /// <summary>
    /// Time.time of the previous save by this instance, starting at 0, so the first save adds every
    /// second since startup to the played time.
    /// </summary>
    private float lastSaveTime;

    /// <summary>
    /// Bytes from the last successful read; LoadFile checks this for null before decoding.
    /// </summary>
    private byte[] data;

    private bool logCloud = true;

    public CloudAndroidFileDownloader()
    {
        logCloud = Singleton<DebugController>.Instance.ShowLogs(LOG_CLOUD);
    }

    public IEnumerator LoadFile(string fileName, Action<bool, string,LoadErrorType> onResult = null)
    {
        loging = true;

        if (logCloud) Debug.Log("[CloudAndroidFileDownloader] Loging user in Play Games Services");

        // OnLogin records the outcome and clears loging, which ends the wait loop below.
        Social.localUser.Authenticate(OnLogin);

        while (loging) yield return null;

        if (!loginSuccess)
        {
            if (logCloud) Debug.Log("[CloudAndroidFileDownloader] Loging user in Play Games Services failed or canceled");

            if (onResult != null)
                onResult(false, null, LoadErrorType.SERVICE_NOT_AVALIABLE);
            yield break;
        }

        openingSavedGame = true;

        if (logCloud) Debug.Log("[CloudAndroidFileDownloader] Opening " + fileName + " file");

        savedGameClient = PlayGamesPlatform.Instance.SavedGame;
        // When remote versions conflict, the client keeps the one with the longest played time;
        // ReadCacheOrNetwork lets a cached copy satisfy the open.
        savedGameClient.OpenWithAutomaticConflictResolution(fileName,DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseLongestPlaytime, OnSavedGameOpened);

        while (openingSavedGame) yield return null;

        // OnSavedGameOpened sets game to null on any non-success status, so every failed open is
        // reported as FILE_NOT_FOUND whatever the cause.
        if(game == null)
        {
            if (logCloud) Debug.Log("[CloudAndroidFileDownloader] Fail opening " + fileName + " file");

            if (onResult != null)
                onResult(false,null,LoadErrorType.FILE_NOT_FOUND);
            yield break;
        }

        readingSavedGame = true;

        if (logCloud) Debug.Log("[CloudAndroidFileDownloader] Reading saved game");

        savedGameClient.ReadBinaryData(game, OnSavedGameDataRead);

        while (readingSavedGame) yield return null;

        if (data == null)
        {
            if (logCloud) Debug.Log("[CloudAndroidFileDownloader] Fail reading saved game data");

            if (onResult != null)
                onResult(false,null,LoadErrorType.WRONG_FORMAT);
            yield break;
        }

        if (logCloud) Debug.Log("[CloudAndroidFileDownloader] Parsing saved game data");

        // Decodes the bytes as UTF-16 code units, the inverse of GetBytes used by SaveFile; an
        // empty result is treated as a format failure below.
        string savedGame = GetString(data);

        if (string.IsNullOrEmpty(savedGame))
        {
            if (logCloud) Debug.Log("[CloudAndroidFileDownloader] Fail parsing saved game data");

            if (onResult != null)
                onResult(false, null, LoadErrorType.WRONG_FORMAT);

            yield break;
        }

        if (onResult != null)
        {
            if (logCloud) Debug.Log("[CloudAndroidFileDownloader] Game loaded!");

            onResult(true, savedGame,LoadErrorType.NONE);
        }
    }

    public IEnumerator SaveFile(string fileName, string fileContent,Action<bool> onResult = null)
    {
        // Only LoadFile logs in, so a save before any successful load fails here without
        // contacting the service.
        if (!loginSuccess)
        {
            if (logCloud) Debug.Log("[CloudAndroidFileDownloader] Fail saving " + fileName + " file, user is not logged");

            if (onResult != null)
                onResult(false);
            yield break;
        }

        openingSavedGame = true;

        if (logCloud) Debug.Log("[CloudAndroidFileDownloader] Opening " + fileName + " file");

        savedGameClient = PlayGamesPlatform.Instance.SavedGame;
        savedGameClient.OpenWithAutomaticConflictResolution(fileName, DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseLongestPlaytime, OnSavedGameOpened);

        while (openingSavedGame) yield return null;

        if (game == null)
        {
            if (logCloud) Debug.Log("[CloudAndroidFileDownloader] Fail opening " + fileName + " file");

            if (onResult != null)
                onResult(false);
            yield break;
        }

        saving = true;

        SavedGameMetadataUpdate.Builder builder = new SavedGameMetadataUpdate.Builder();
        // Played time is the stored total plus the seconds since the last save in this session;
        // with UseLongestPlaytime this value decides which version wins a later conflict.
        builder = builder.WithUpdatedPlayedTime(game.TotalTimePlayed + TimeSpan.FromSeconds(Time.time - lastSaveTime)).WithUpdatedDescription("Saved game at " + DateTime.Now);
        // Recording the time here makes the next save add only the interval since this one; e.g. a
        // stored total of 100 s, Time.time 250 and a previous save at 200 give 150 s.
        lastSaveTime = Time.time;

        Texture2D savedImage = getScreenshot();
        if (savedImage != null)
        {
            // This assumes that savedImage is an instance of Texture2D
            // and that you have already called a function equivalent to
            // getScreenshot() to set savedImage
            // NOTE: see sample definition of getScreenshot() method below
            byte[] pngData = savedImage.EncodeToPNG();
            builder = builder.WithUpdatedPngCoverImage(pngData);
        }
        SavedGameMetadataUpdate updatedMetadata = builder.Build();

        // The content is written as UTF-16 bytes; OnSavedGameWritten stores the status that is
        // checked after the wait loop.
        savedGameClient.CommitUpdate(game, updatedMetadata, GetBytes(fileContent), OnSavedGameWritten);

        while (saving) yield return null;

        if(lastSaveRedquestStatus != SavedGameRequestStatus.Success)
        {
            if (logCloud) Debug.Log("[CloudAndroidFileDownloader] Fail saving game " + fileName);

            if (onResult != null)
                onResult(false);
        }
        else
        {
            if (logCloud) Debug.Log("[CloudAndroidFileDownloader] " + fileName + " saved!");

            if (onResult != null)
                onResult(true);
        }
    }

    public bool DeleteFile(string fileName)
    {
        if (!loginSuccess)
        {
            if (logCloud) Debug.Log("[CloudAndroidFileDownloader] Fail deleting " + fileName + " file, user is not logged");

            return false;
        }

        savedGameClient = PlayGamesPlatform.Instance.SavedGame;
        // Returns true as soon as the open is requested; the delete happens later in
        // DeleteSavedGame and only if the open succeeds, and no result is reported back.
        savedGameClient.OpenWithAutomaticConflictResolution(fileName, DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseLongestPlaytime, DeleteSavedGame);

        return true;
    }

    public bool IsSynchronized()
    {
        // Reports only whether a login has succeeded, not whether any file has been loaded or
        // saved.
        return loginSuccess;
    }

    private void OnLogin(bool success)
    {
        loginSuccess = success;
        loging = false;
    }

    void OnSavedGameOpened(SavedGameRequestStatus status, ISavedGameMetadata game)
    {
        if (status == SavedGameRequestStatus.Success)
        {
            this.game = game;
        }
        else
        {
            this.game = null;
        }
        openingSavedGame = false;
    }

    public void OnSavedGameDataRead(SavedGameRequestStatus status, byte[] data)
    {
        if (status == SavedGameRequestStatus.Success)
        {
            // Only a successful read replaces data.
            this.data = data;
        }
        readingSavedGame = false;
    }

    void OnSavedGameWritten(SavedGameRequestStatus status, ISavedGameMetadata game)
    {
        lastSaveRedquestStatus = status;
        saving = false;
    }

    private void DeleteSavedGame(SavedGameRequestStatus status, ISavedGameMetadata game)
    {
        if (status == SavedGameRequestStatus.Success)
            savedGameClient.Delete(game);
    }

    private byte[] GetBytes(string str)
    {
        // Each char becomes two bytes in the platform's byte order; e.g. "ab" gives 4 bytes.
        byte[] bytes = new byte[str.Length * sizeof(char)];
        System.Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);
        return bytes;
    }

    private string GetString(byte[] bytes)
    {
        // Reverses GetBytes, two bytes per char; e.g. 4 bytes give 2 chars.
        char[] chars = new char[bytes.Length / sizeof(char)];
        System.Buffer.BlockCopy(bytes, 0, chars, 0, bytes.Length);
        return new string(chars);
    }

    /// <summary>
    /// Target texture is fixed at 540x960; the read rectangle is clamped to it and to the screen.
    /// </summary>
    private Texture2D getScreenshot()
    {
        // ReadPixels copies from the active render target into the texture, starting at the
        // texture's lower-left corner.
        Texture2D snapshot = new Texture2D(540, 960);
        snapshot.ReadPixels(new Rect(0, 0, Mathf.Min(Screen.width, 540), Mathf.Min(Screen.height, 960)), 0, 0);
        return snapshot;
    }
}
