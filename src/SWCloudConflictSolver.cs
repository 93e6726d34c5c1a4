/*
 * Decides which of two serialized save games to keep, treating the first as local and the second
 * as cloud. HasConflict deserializes both through the memory card and flags a conflict when their
 * cloud ids or device ids differ or, when both match, when the second is newer. SolveConflict
 * returns without asking when there is no conflict. Otherwise it opens a popup comparing coins,
 * level and date, subscribes to the popup's static selection event, and yields each frame until
 * the handler records the choice. The handler unsubscribes itself, and the finalizer unsubscribes
 * as well.
 */
using ElmeNex.Core.Utils;
using SaveGame;
using SaveGame.Slots;
using ObnoNex.AppManager;
using ObnoNex.blackBoard;
using ObnoNex.UI.PopUps;
using ObnoNex.UI.Windows;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SWCloudConflictSolver : IConflictSolver
{
    private const string LOG_CLOUD = "LogCloud";

    private SWMemoryCard memoryCard;

    private bool logCloud;
    /// <summary>
    /// Set when the popup opens and cleared by HandleOnSelectedData; SolveConflict waits on it.
    /// </summary>
    private bool showingSolveConflictPopup;
    SelectConflictType selectedType;

    public SWCloudConflictSolver()
    {
        memoryCard = Singleton<DordaTo>.Instance.memoryCard;
        logCloud = Singleton<DebugController>.Instance.ShowLogs(LOG_CLOUD);
    }

    ~SWCloudConflictSolver()
    {
        DataConflictPopupWindowLogic.OnSelectedData -= HandleOnSelectedData;
    }

    public bool HasConflict(string fileContent1, string fileContent2)
    {
        bool result = false;

        ObbeNia fileSlot1 = GetDeserializedObjectFromFile(fileContent1);
        ObbeNia fileSlot2 = GetDeserializedObjectFromFile(fileContent2);

        // Empty or undeserializable content on either side means no conflict, so SolveConflict
        // then returns whichever content is non-empty.
        if (fileSlot1 == null || fileSlot2 == null)
        {
            if (logCloud) Debug.Log("[SWCloudConflictSolver] slot from local and cloud is null");
            return false;
        }

        if (logCloud) Debug.Log("[SWCloudConflictSolver] slots loaded");

        if (fileSlot1.saveGameCloudId != fileSlot2.saveGameCloudId)
        {
            result = true;
        }
        else if (fileSlot1.deviceId != fileSlot2.deviceId)
        {
            result = true;
        }
        else
        {
            // Reached only when cloud and device ids match; a conflict then needs the second file
            // to be strictly newer, so equal dates or an older second file keep the first.
            DateTime date1 = Convert.ToDateTime(fileSlot1.date);
            DateTime date2 = Convert.ToDateTime(fileSlot2.date);

            if (date2 > date1)
                result = true;
        }

        if (logCloud) Debug.Log("[SWCloudConflictSolver] Has conflict? resut = " + result);

        return result;
    }

    public IEnumerator SolveConflict(string fileContent1, string fileContent2, Action<string> onResult)
    {
        if (logCloud) Debug.Log("[SWCloudConflictSolver] Solving conflict between \n file1 = " + fileContent1 + ". and file2 = " + fileContent2);

        // Runs before the conflict check, so it happens whether or not the popup is shown.
        Singleton<BlackBoard>.Instance.UnlockEventSystem();

        if (!HasConflict(fileContent1, fileContent2))
        {
            if (logCloud) Debug.Log("[SWCloudConflictSolver] There isn't conflict. fileSolved = " + fileContent2);
            string fileContentToReturn = null;
            // Prefers the first content whenever it is non-empty; the second is used only when the
            // first is null or empty.
            if (!string.IsNullOrEmpty(fileContent1))
                fileContentToReturn = fileContent1;
            else
                fileContentToReturn = fileContent2;
            if (onResult != null)
                onResult(fileContentToReturn);
            yield break;
        }

        if (logCloud) Debug.Log("[SWCloudConflictSolver] Has conflict.");

        LaunchDataConflictPopup(fileContent1, fileContent2);

        while (showingSolveConflictPopup)
            yield return null;

        string selectedFileContent = null;
        // Any selection other than CLOUD keeps the first content.
        if (selectedType == SelectConflictType.CLOUD)
        {
            if (logCloud) Debug.Log("[SWCloudConflictSolver] Conflict solved. selected = CLOUD");
            selectedFileContent = fileContent2;
        }
        else
        {
            if (logCloud) Debug.Log("[SWCloudConflictSolver] Conflict solved. selected = LOCAL");
            selectedFileContent = fileContent1;
        }

        if (onResult != null)
            onResult(selectedFileContent);

        yield return null;
    }

    private ObbeNia GetDeserializedObjectFromFile(string fileContent)
    {
        if (string.IsNullOrEmpty(fileContent)) return null;

        ObbeNia savedGameSlot = memoryCard.GetDeserializedSlotFromFileContent(fileContent);

        return savedGameSlot;
    }

    private void LaunchDataConflictPopup(string fileContent1, string fileContent2)
    {
        // These checks only log a warning; the method goes on to build the popup either way.
        if (string.IsNullOrEmpty(fileContent1) || string.IsNullOrEmpty(fileContent2))
        {
            if (logCloud) Debug.LogWarning("[SWCloudConflictSolver] Error generating conflict popup");
        }

        ObbeNia fileSlot1 = GetDeserializedObjectFromFile(fileContent1);
        ObbeNia fileSlot2 = GetDeserializedObjectFromFile(fileContent2);

        if (fileSlot1 == null || fileSlot2 == null)
        {
            if (logCloud) Debug.LogWarning("[SWCloudConflictSolver] Error generating conflict popup");
        }

        ObnoNex.UI.PopUps.DataConflictPopupInfo info = new DataConflictPopupInfo();
        info.localHardCoins = GetHardCoins(fileSlot1);
        // farthestLevelFinished is an index (levels - 1) and GetFarthestLevelFinished adds one, so
        // this +1 shows the level being played, e.g. 3 finished gives 4.
        info.localLastLevel = GetFarthestLevelFinished(fileSlot1) + 1;
        info.localDate = Convert.ToDateTime(fileSlot1.date);
        info.cloudHardCoins = GetHardCoins(fileSlot2);
        info.cloudLastLevel = GetFarthestLevelFinished(fileSlot2) + 1;
        info.cloudDate = Convert.ToDateTime(fileSlot2.date);

        WindowViewConfiguration configuration = new WindowViewConfiguration(new List<object>() { info });

        if (logCloud) Debug.LogWarning("[SWCloudConflictSolver] Show conflict popup");
        showingSolveConflictPopup = true;
        // Subscribed before navigating, so the handler is already in place when the popup raises
        // its selection.
        DataConflictPopupWindowLogic.OnSelectedData += HandleOnSelectedData;
        Singleton<WindowManager>.Instance.NavigateTo(WindowId.DataConflictPopup, configuration, NavigationActionPriority.ExecuteWhenReady);
    }

    #region !!! HANDLERS !!!
    private void HandleOnSelectedData(SelectConflictType selectedType)
    {
        // Unsubscribing first means each popup opening delivers one choice to this solver.
        DataConflictPopupWindowLogic.OnSelectedData -= HandleOnSelectedData;

        if (logCloud) Debug.LogWarning("[SWCloudConflictSolver] Close conflict popup. selected = " + selectedType);

        this.selectedType = selectedType;
        showingSolveConflictPopup = false;
    }
    #endregion

    private int GetFarthestLevelFinished(ObbeNia slot)
    {
        // A null slot counts as 0, so the popup shows 1 after the caller's extra increment.
        if (slot == null) return 0;

        int totalFarthestLevelsFinished = 0;

        //Contabiliza el nivel más lejano pasado de cada world que tenga el jugador.        
        foreach (string worldId in slot.progression.Keys)
        {
            foreach (ProgressionSlot worldSlot in slot.progression[worldId])
            {
                // Sums the farthest-finished value of every progression slot in every world; e.g.
                // slots holding 2 and 3 give 5, and the method returns 6.
                totalFarthestLevelsFinished += worldSlot.farthestLevelFinished;
                if (logCloud) Debug.LogWarning("[SWCloudConflictSolver] Accumulated farthest level for " + worldId + " = " + totalFarthestLevelsFinished);
            }
        }

        if (logCloud) Debug.LogWarning("[SWCloudConflictSolver] Total farthest level = " + (totalFarthestLevelsFinished + 1));
        //El indice es el ultimo terminado, el NIVEL de ese indice es el siguiente que no ha terminado pero lo esta jugando. Por eso +1.
        return totalFarthestLevelsFinished + 1;
    }

    private int GetHardCoins(ObbeNia slot)
    {
        // A null slot reports 0 coins.
        if (slot == null) return 0;

        CurrencySlot currencyStats = slot.currencies;

        return currencyStats.hardCoins;
    }
}
