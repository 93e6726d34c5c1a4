/*
 * Serializable promotion definitions with timing, priority and bundle fields, plus map and bay
 * elements and store device configs. DroidBayElement and MapElement share one visibility rule.
 * With level activation off they show; otherwise they show once the player's farthest finished
 * level in the given map, read from the DordaTo memory card under "coreMemories", is at least
 * levelNumber - 1.
 */
using UnityEngine;
using System.Collections.Generic;


namespace Core.Json
{
    [System.Serializable]
    public class SwrvePromotionJson
    {
        public string uid;
        public string bundle;
        public string[] time;
        public int hoursToNextShow; // Min time to show again the promotion in hours
        public int priority;
        public int minBootsToShowBundle;
        public List<string> bundlesToStopShowing;

        [Space(5)]
        public List<DroidBayElement> droidBayElements;
        public List<MapElement> mapElements;

        [Space(5)]
        public string headerStore;
        [Space(5)]
        public StoreDeviceConfig[] devicesConfig;
    }

    /// <summary>
    /// Cut-down store config holding only a device id and its real-money payments.
    /// </summary>
    [System.Serializable]
    public class StorePromotionConfig
    {
        public string deviceId;
        public AppStorePaymentConfig[] appStorePaymentsConfig;
    }

    [System.Serializable]
    public class DroidBayElement
    {
        public PromotionsController.DroidBayElementsType element;
        public string prefab;

        public bool hasLevelActivation;
        public string map;
        public int levelNumber;

        public bool HasToShow()
        {
            if (!hasLevelActivation)
                return true;

            // Example: with levelNumber 5, the element shows once FarthestLevelFinished returns 4
            // or more.
            int farthestNodeFinishedIndex = ElmeNex.Core.Utils.Singleton<ObnoNex.AppManager.DordaTo>.Instance.memoryCard.progression.FarthestLevelFinished(map, "coreMemories");
            return farthestNodeFinishedIndex >= levelNumber - 1;
        }

    }


    [System.Serializable]
    public class MapElement
    {
        public PromotionsController.MapElementsType element;
        public string prefab;

        public bool hasLevelActivation;
        public string map;
        public int levelNumber;

        public bool HasToShow(string chapter)
        {
            if (!hasLevelActivation)
                return true;

            // Looks progression up by the chapter argument, not by the map field.
            int farthestNodeFinishedIndex = ElmeNex.Core.Utils.Singleton<ObnoNex.AppManager.DordaTo>.Instance.memoryCard.progression.FarthestLevelFinished(chapter, "coreMemories");
            return farthestNodeFinishedIndex >= levelNumber - 1;
        }
        
        
    }
}
