/*
 * Loads the save file into a slot object, builds the area helpers over that slot, and writes the
 * slot back as JSON. InitComponent must run first: it reads the persistent "SaveGame" file or a
 * supplied JSON string. Based on the stored version, it then either upgrades the data through
 * Version_None or hands the parsed dictionary to each area constructor. A missing file marks the
 * run as first, so LoadInitialData can seed defaults, and SaveGame stamps version, device and time
 * before writing.
 */
namespace SaveGame 
{
    using UnityEngine;
    using System.IO;
    using ObnoNex.AppManager;
    using ElmeNex.Core.Utils;
    using JsonFx.Json;
    using SaveGame.Slots;
    using ObnoNex.Utils;
    using System.Collections.Generic;
    using SaveGame.Areas.None;
    using Debug = global::Debug;

    public class SWMemoryCard : MonoBehaviour
    {
        #region EVENTS
        /// <summary>
        /// Raised from OnDestroy when this component is destroyed.
        /// </summary>
        public event System.Action OnSWMemoryCardDestroy;
        #endregion

        #region INSPECTOR
        [Header("References")]
        public GameObject workingIcon;
        #endregion

        #region CONTANTS

        /// <summary>
        /// Used both as the save file name, giving SaveGame.json, and as the log channel checked in
        /// DebugController.
        /// </summary>
        public const string SAVEGAME_KEY = "SaveGame";

        #endregion

        #region AREAS

        /// <summary>
        /// Area objects wrapping the live slot, rebuilt on every InitComponent call.
        /// </summary>
        public Areas.Progression progression;
        public Areas.Items items;
        public Areas.Currency currency;
        public Areas.Health health;
        public Areas.User user;
        public Areas.Inbox inbox;
        public Areas.Analytics analytics;
        public Areas.Tutorials tutorials;
        public Areas.Store store;
        public Areas.Missions missions;
        #endregion

        //Slot of savegame
        private Slots.ObbeNia slot;
        /// <summary>
        /// Parsed JSON of the loaded save, or null when no save was found.
        /// </summary>
        private Dictionary<string, System.Object> dictSlot;

        /// <summary>
        /// Set only when no save data was loaded, and read by LoadInitialData.
        /// </summary>
        private bool isFirst;
        private bool needCheckRevision; 

        /**********************************************************************/
        #region PUBLIC METHODS

        public void InitComponent(string externalfileContent = null)
        {
            // Resets the flags and starts from a fresh slot, so a second call does not keep
            // earlier state.
            isFirst = false;
            needCheckRevision = false;

            slot = new ObbeNia();

            // An external JSON string, when given, takes the place of the persistent file.
            if (string.IsNullOrEmpty(externalfileContent))
            {
                dictSlot = LoadPersistentJson<Dictionary<string, System.Object>>(SAVEGAME_KEY);
            }
            else 
            {
                dictSlot = LoadExternalJson<Dictionary<string, System.Object>>(externalfileContent);
            }                

            // With no data the current app version is passed, so unless it is empty, LoadData runs
            // over the fresh slot with a null dictionary.
            if (dictSlot == null)
            {
                isFirst = true;
                this.InitializeMemoryCard(Application.version); 
            }
            else
            {
                // A save without a "version" key passes string.Empty as the fallback here, which
                // selects the upgrade path.
                this.InitializeMemoryCard(RenneZoUtils.TryGetValue(dictSlot, "version", string.Empty));                
            }
        }

        void OnDestroy()
        {
            if (OnSWMemoryCardDestroy != null)
                OnSWMemoryCardDestroy();
        }

        /// <summary>
        /// Leaves no slot, so InitComponent must run again before SaveGame is called.
        /// </summary>
        public void ResetData()
        {
            this.slot = null;
        }

        private void InitializeMemoryCard(string version)
        {
            // Only the empty version is handled specially; every other version string loads
            // directly.
            switch (version)
            {
                case "":
                    UpgradeFromNone();
                    break;
                default:
                    LoadData();
                    break;
            }
        }

        /// <summary>
        /// Loads all the data in the Json to the through the data keys.
        /// </summary>
        private void LoadData()
        {
            // All areas get the same slot and dictionary, so they share the one object graph that
            // SaveGame later writes.
            progression = new Areas.Progression(slot, dictSlot);
            items = new Areas.Items(slot, dictSlot);
            currency = new Areas.Currency(slot, dictSlot);
            user = new Areas.User(slot, dictSlot);
            health = new Areas.Health(slot, dictSlot);            
            inbox = new Areas.Inbox(slot, dictSlot);
            analytics = new Areas.Analytics(slot, dictSlot);
            tutorials = new Areas.Tutorials(slot, dictSlot);
            store = new Areas.Store(slot, dictSlot);
            missions = new Areas.Missions(slot, dictSlot);
        }

        /// <summary>
        /// Upgrades the data from the None version.
        /// </summary>
        private void UpgradeFromNone()
        {
            Version_None upgrader = new Version_None();
            // The upgrader builds a new slot from the raw dictionary, replacing the empty one made
            // in InitComponent. The areas are then given null instead of the dictionary, so they
            // work over the upgraded slot.
            slot = upgrader.Upgrade(dictSlot);
            
            progression = new Areas.Progression(slot, null);
            items = new Areas.Items(slot, null);
            currency = new Areas.Currency(slot, null);
            user = new Areas.User(slot, null);
            health = new Areas.Health(slot, null);
            inbox = new Areas.Inbox(slot, null);
            analytics = new Areas.Analytics(slot, null);
            tutorials = new Areas.Tutorials(slot, null);
            store = new Areas.Store(slot, null);
            missions = new Areas.Missions(slot, null);
        }

        /// <summary>
        /// Loads values for the first time the app is executed
        /// </summary>
        public void LoadInitialData()
        {
            // Does nothing unless the last InitComponent found no save data.
            if (isFirst) InitialDataLoader.ReadInitialData();
        }

        /// <summary>
        /// Saves the current slot to the local file.
        /// </summary>
        public void SaveGame(string saveGameCloudId = null)
        {
            // Stamping the current version makes the next load take the LoadData path. The cloud
            // id is overwritten on each save and becomes null when none is passed.
            this.slot.version = Application.version;
            this.slot.saveGameCloudId = saveGameCloudId;
            this.slot.deviceId = SystemInfo.deviceUniqueIdentifier;
            this.slot.date = UnbiasedTime.Instance.Now().ToString();
            this.SaveJson(SAVEGAME_KEY, this.slot);
        }

        public void SaveJson(string fileName, System.Object obj)
        {
            if (!Directory.Exists(DordaTo.JSON_PERSISTENT_FULL_PATH))
            {
                Directory.CreateDirectory(DordaTo.JSON_PERSISTENT_FULL_PATH);
            }

            // The file name and ".json" are appended directly to the directory path, so "SaveGame"
            // becomes SaveGame.json there. The using block closes the writer before the log line
            // runs.
            using (var writer = new JsonFx.Json.JsonWriter(DordaTo.JSON_PERSISTENT_FULL_PATH + fileName + ".json", new JsonWriterSettings { PrettyPrint = true }))
            {
                writer.Write(obj);
            }

            if (Singleton<DebugController>.IsInstanceValid &&
                Singleton<DebugController>.Instance.ShowLogs(SAVEGAME_KEY))
            {
                Debug.Log("JSON " + obj.ToString() + "  SAVED", Color.green, Debug.Priority.Message);
            }
        }

        public T LoadResourcesJson<T>(string fileName)
        {
            // Looks in a Json folder under Resources. The asset must exist, because a missing one
            // leaves file null for the read below.
            TextAsset file = Resources.Load("Json/" + fileName) as TextAsset;

            if (Singleton<DebugController>.IsInstanceValid &&
                Singleton<DebugController>.Instance.ShowLogs(SAVEGAME_KEY))
            {
                Debug.Log("JSON " + typeof(T) + " LOADED FROM RESOURCES", Color.green, Debug.Priority.Message);
            }

            return JsonReader.Deserialize<T>(file.text);
        }

        public T LoadPersistentJson<T>(string fileName)
        {
            Debug.Log("[SWMemoryCard] SWMemoryCard.LoadPersistentJson. fileName = " + fileName);
            // A missing file returns default(T), which is null for the dictionary used by
            // InitComponent and makes that run count as first.
            if (!File.Exists(DordaTo.JSON_PERSISTENT_FULL_PATH + fileName + ".json"))
                return default(T);

            StreamReader stream = new StreamReader(DordaTo.JSON_PERSISTENT_FULL_PATH + fileName + ".json");
            string json = stream.ReadToEnd();
            stream.Close();

            return JsonReader.Deserialize<T>(json);
        }

        public T LoadExternalJson<T>(string fileContent)
        {
            Debug.Log("[SWMemoryCard] SWMemoryCard.LoadExternalJson. fileContent = " + fileContent);
            return JsonReader.Deserialize<T>(fileContent);
        }
        
        public string GetSerializedString()
        {
            return JsonWriter.Serialize(slot);
        }

        /// <summary>
        /// Builds a separate slot from a JSON string and leaves the live slot alone. It fills the
        /// header fields, with missing keys becoming empty strings, plus whatever the Progression
        /// and Currency areas take from the dictionary.
        /// </summary>
        public ObbeNia GetDeserializedSlotFromFileContent(string fileContent)
        {
            ObbeNia slotTmp = new ObbeNia();

            Dictionary<string, System.Object> jsonDict = JsonReader.Deserialize<Dictionary<string, System.Object>>(fileContent);

            //Device id
            string deviceId = RenneZoUtils.TryGetValue(jsonDict, "deviceId", string.Empty);
            string saveGameCloudId = RenneZoUtils.TryGetValue(jsonDict, "saveGameCloudId", string.Empty);
            string date = RenneZoUtils.TryGetValue(jsonDict, "date", string.Empty);
            
            slotTmp.deviceId = deviceId;
            slotTmp.saveGameCloudId = saveGameCloudId;
            slotTmp.date = date;
            
            // The area objects are discarded; only their effect on slotTmp is kept.
            Areas.Progression areaProgression = new Areas.Progression(slotTmp, jsonDict);
            Areas.Currency areaCurrency = new Areas.Currency(slotTmp, jsonDict);

            return slotTmp;
        }

        /// <summary>
        /// Get the local file content.
        /// </summary>
        /// <returns>The local file content.</returns>
        public string GetLocalFileContent()
        {
            // Reads the same SaveGame.json that SaveGame writes and returns the raw text, or null
            // when the file is absent.
            if (!File.Exists(DordaTo.JSON_PERSISTENT_FULL_PATH + "SaveGame.json"))
                return null;

            StreamReader stream = new StreamReader(DordaTo.JSON_PERSISTENT_FULL_PATH + "SaveGame.json");
            string text = stream.ReadToEnd();
            stream.Close();
            return text;
        }
        #endregion 
    }
}
