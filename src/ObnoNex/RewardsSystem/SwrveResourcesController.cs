/*
 * Pulls remote configuration from the Swrve user resources and applies it to the shared DordaTo
 * configuration. UpdateSwrveData skips resources outside their minVersion/maxVersion window. It
 * sorts the attributes of every other resource by its item_class into json, ftue, promotion or
 * plain value groups keyed by uid. It then runs three coroutines in order: json files are
 * downloaded and parsed one by one, ftue files are downloaded as zips and their JSON parsed, and
 * promotions are downloaded when their time window and version allow. Finally the plain values are
 * applied, and the configuration and levels are written to the persistent JSON folder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Core.Json;
using ObnoNex.AppManager;
using JsonFx.Json;
using ElmeNex.Core.Utils;
using ICSharpCode.SharpZipLib.Zip;
using Swrve.ResourceManager;

namespace ObnoNex.RewardsSystem
{
    public class SwrveResourcesController : MonoBehaviour
    {
        /// <summary>
        /// One attribute of a Swrve resource: for json resources the key names a configuration
        /// section and the value a file name, and for promotions the key names a promotion field.
        /// </summary>
        public class SwrveResourceAttribute
        {
            public string key;
            public string value;

            public SwrveResourceAttribute(string key, string value)
            {
                this.key = key;
                this.value = value;
            }
        }

        /// <summary>
        /// Set true only on the last line of UpdateSwrveData and never reset here, so it tells that
        /// at least one run has finished.
        /// </summary>
        public bool wasSwrveUpdated { get; private set; }

        /// <summary>
        /// Raised at the start of UpdateSwrveData and cleared only on its last line.
        /// </summary>
        public bool isDownloading { get; private set; }

        /// <summary>
        /// Download base: Swrve files come from url + "Swrve/&lt;uid&gt;/" and promotions from url
        /// + "Promotion/&lt;uid&gt;/". The strings are joined without a separator, so a base
        /// without a trailing slash runs into the next segment.
        /// </summary>
        private string url;

        private List<SwrvePromotionJson> promotions;
        private static Dictionary<string, int> ann;

        /// <summary>
        /// Swrve metadata keys, read to classify a resource and then dropped by MustIgnoretKey
        /// instead of being treated as payload.
        /// </summary>
        private const string UID_SWRVE = "uid";
        private const string NAME_SWRVE = "name";
        private const string DESCRIPTION_SWRVE = "description";
        private const string THUMBNAIL_SWRVE = "thumbnail";
        private const string ITEM_CLASS_SWRVE = "item_class";
        /// <summary>
        /// Appended to a uid to form the PlayerPrefs key holding the version of that uid's json or
        /// ftue files.
        /// </summary>
        private const string SWRVE_POSTFIX = "_SWRVE";

        /// <summary>
        /// Version gating keys; a resource without minVersion is skipped entirely.
        /// </summary>
        private const string MIN_VERSION_GENERA = "minVersion";
        private const string MAX_VERSION_GENERA = "maxVersion";
        private const string GROUP_GENERA = "group";
        private const string FILE_VERSION_GENERA = "version.txt";

        #region Init

        /// <summary>
        /// Must run before UpdateSwrveData, which builds every download URL from url.
        /// </summary>
        public void InitComponent(string url)
        {
            this.url = url;
            promotions = new List<SwrvePromotionJson>();
        }

        #endregion Init

        #region Swerve Updates

        public IEnumerator UpdateSwrveData()
        {
            Debug.Log("Updating Srwve", Color.green, Debug.Priority.Medium);
            isDownloading = true;

            SwrveSDK SDK = DordaTo.Instance.analyticsController.analyticsManager.analyticsSwerve.SDK;

            string item_class = string.Empty;
            string uid = string.Empty;

            int fileVersion = 0;

            var jsonResources = new Dictionary<string, List<SwrveResourceAttribute>>();
            var ftueResources = new Dictionary<string, List<SwrveResourceAttribute>>();
            var promotionResources = new Dictionary<string, List<SwrveResourceAttribute>>();

            var valueResources = new Dictionary<string, string>();

            // Application.version must parse as System.Version, with two to four numeric parts;
            // otherwise the constructor throws here, outside the try, and the coroutine stops
            // before any resource is read.
            Version version = new Version(Application.version);

            foreach (var resource in SDK.ResourceManager.UserResources)
            {
                try
                {
                    // The gating checks repeat on each pass, but the attributes do not change, so
                    // the loop either breaks on its first pass, skipping the whole resource, or
                    // never breaks.
                    for (int i = 0; i < resource.Value.Attributes.Count; ++i)
                    {
                        if (resource.Value.Attributes.ContainsKey(MIN_VERSION_GENERA))
                        {
                            // System.Version compares part by part, and a missing part ranks below
                            // 0. With app 1.2.0, minVersion 1.3 gives -1 and the resource is
                            // skipped, and maxVersion 1.2 gives 1 because 1.2.0 is greater than
                            // 1.2.
                            if (version.CompareTo(new Version(resource.Value.Attributes[MIN_VERSION_GENERA])) == -1)
                                break;
                            if (resource.Value.Attributes.ContainsKey(MAX_VERSION_GENERA))
                                if (version.CompareTo(new Version(resource.Value.Attributes[MAX_VERSION_GENERA])) == 1)
                                    break;
                        }
                        else
                        {
                            break;
                        }

                        // item_class and uid are looked up by key, not by index, so both are known
                        // from the first pass and apply to every attribute of this resource.
                        if (resource.Value.Attributes.ContainsKey(ITEM_CLASS_SWRVE))
                            if (item_class == string.Empty)
                                item_class = resource.Value.Attributes[ITEM_CLASS_SWRVE];

                        if (resource.Value.Attributes.ContainsKey(UID_SWRVE))
                            if (uid == string.Empty)
                                uid = resource.Value.Attributes[UID_SWRVE];

                        var keySwrve = resource.Value.Attributes.Keys.ElementAt(i);
                        var valueSwrve = resource.Value.Attributes.Values.ElementAt(i);

                        // Only attributes that are neither metadata nor gating keys are grouped as
                        // payload.
                        if (MustIgnoretKey(keySwrve))
                            continue;

                        // An item_class outside these four cases leaves the attribute unused,
                        // though it is still logged below.
                        switch (item_class)
                        {
                            case "json":
                                {
                                    AddResource(jsonResources, keySwrve, valueSwrve, uid);
                                    break;
                                }
                            case "value":
                                {
                                    // Plain values are flattened across all resources: a key seen
                                    // again later overwrites the earlier value.
                                    if (!valueResources.ContainsKey(keySwrve))
                                        valueResources.Add(keySwrve, valueSwrve);
                                    else
                                        valueResources[keySwrve] = valueSwrve;
                                    break;
                                }
                            case "ftue":
                                {
                                    AddResource(ftueResources, keySwrve, valueSwrve, uid);

                                    break;
                                }
                            case "promotion":
                                {
                                    AddResource(promotionResources, keySwrve, valueSwrve, uid);

                                    break;
                                }
                        }

                        Debug.Log("\tUpdated from Swrve (UID: " + uid + " , " + item_class + "), Attribute: " + resource.Value.Attributes.Keys.ElementAt(i) + "   Value: " + resource.Value.Attributes.Values.ElementAt(i), Color.cyan, Debug.Priority.Low);
                    }
                }
                catch (Exception e)
                {
                    // A malformed version string or other failure abandons this resource.
                    // Attributes already grouped from it stay in the dictionaries. The resets keep
                    // its item_class and uid from leaking into the next resource, because continue
                    // skips the resets below.
                    Debug.LogError(e);

                    item_class = string.Empty;
                    uid = string.Empty;
                    fileVersion = 0;
                    continue;
                }

                // terminado el Uid
                if (uid != string.Empty)
                {
                    // Records fileVersion under the bare uid key before the promotion coroutine
                    // runs; LoadPromotionsResources compares promotion versions against this same
                    // key.
                    PlayerPrefs.SetInt(uid, fileVersion);
                    PlayerPrefs.Save();

                    uid = string.Empty;
                    fileVersion = 0;
                }

                item_class = string.Empty;
            }

            // Descargar y actualizar los jsons
            yield return StartCoroutine(LoadJsonResources(jsonResources));
            yield return StartCoroutine(LoadFtueResources(ftueResources));
            yield return LoadPromotionsResources(promotionResources);

            // Plain values are applied only after all downloads. The merged configuration and
            // gameLevels are then serialized as Configuration.json and Levels.json in the
            // persistent folder, which is created first if absent.
            DordaTo.Instance.configuration.UpdateValues(valueResources);

            if (!Directory.Exists(DordaTo.JSON_PERSISTENT_FULL_PATH))
                Directory.CreateDirectory(DordaTo.JSON_PERSISTENT_FULL_PATH);

            using (JsonWriter writer = new JsonWriter(DordaTo.JSON_PERSISTENT_FULL_PATH + "Configuration.json", new JsonWriterSettings { PrettyPrint = true }))
            {
                writer.Write(DordaTo.Instance.configuration.GetDataConfiguration);
            }
            string levelPath = DordaTo.JSON_PERSISTENT_FULL_PATH + "Levels.json";
            using (JsonWriter writer = new JsonWriter(levelPath, new JsonWriterSettings { PrettyPrint = true }))
            {
                writer.Write(DordaTo.Instance.gameLevels);
            }
            wasSwrveUpdated = true;
            isDownloading = false;
        }

        #region Load jsons

        /// <summary>
        /// Groups attributes under their uid and creates the list on first use; a resource without
        /// a uid attribute is grouped under the empty string.
        /// </summary>
        void AddResource(Dictionary<string, List<SwrveResourceAttribute>> dictionary, string key, string value, string uid)
        {
            if (!dictionary.ContainsKey(uid))
                dictionary.Add(uid, new List<SwrveResourceAttribute>());

            dictionary[uid].Add(new SwrveResourceAttribute(key, value));
        }

        /// <summary>
        /// True for Swrve metadata and version gating keys, which UpdateSwrveData reads but does
        /// not forward.
        /// </summary>
        bool MustIgnoretKey(string key)
        {
            // Ignorar estas claves de Swrve
            if (key == UID_SWRVE || key == NAME_SWRVE || key == DESCRIPTION_SWRVE || key == ITEM_CLASS_SWRVE || key == THUMBNAIL_SWRVE)
                return true;
            if (key == MIN_VERSION_GENERA || key == MAX_VERSION_GENERA || key == FILE_VERSION_GENERA || key == GROUP_GENERA)
                return true;

            return false;
        }

        /// <summary>
        /// For each uid, fetches every attribute's value as a file from url + "Swrve/&lt;uid&gt;/"
        /// into the matching temp folder, one file at a time. Each file is parsed into the section
        /// named by the lowercased key. Example: key ItemsData with value items.json fetches
        /// .../Swrve/&lt;uid&gt;/items.json and ends in SetItems.
        /// </summary>
        IEnumerator LoadJsonResources(Dictionary<string, List<SwrveResourceAttribute>> jsonAttributes)
        {
            string data = string.Empty;
            string uid = string.Empty;
            string externalPath = string.Empty;
            string internalPath = string.Empty;

            int version = -1;

            foreach (var resource in jsonAttributes)
            {
                uid = resource.Key;
                var attributes = resource.Value;

                version = -1;
                externalPath = url + "Swrve/" + uid + "/";
                internalPath = DordaTo.TEMP_PERSISTENT_FULL_PATH + "Swrve/" + uid + "/";

                // Rejects uids that would resolve outside the temp Swrve folder, such as one
                // containing "..".
                if (!IsInsideFolder(DordaTo.TEMP_PERSISTENT_FULL_PATH + "Swrve/", internalPath))
                {
                    Debug.Log("Ignored resource with invalid uid: " + uid);
                    continue;
                }

                if (!Directory.Exists(internalPath))
                    Directory.CreateDirectory(internalPath);
                for (int i = 0; i < attributes.Count; i++)
                {
                    // Same check for the file name, so a value cannot place a file outside its uid
                    // folder.
                    if (!IsInsideFolder(internalPath, internalPath + attributes[i].value))
                    {
                        Debug.Log("Ignored resource with invalid file name: " + attributes[i].value);
                        continue;
                    }

                    yield return StartCoroutine(Singleton<DordaTo>.Instance.externalDataController.DownloadFile(externalPath + attributes[i].value, false, (bytes, error) => {

                        // A failed download writes nothing and leaves the current configuration
                        // section untouched.
                        if (!error)
                        {
                            File.WriteAllBytes(internalPath + attributes[i].value, bytes);
                            data = ExternalDataController.LoadDataInPath(internalPath, attributes[i].value);
                            UpdateData(data, attributes[i].key.ToLower());
                            Debug.Log("Updated: " + uid + " to version: " + version);
                        }
                    }));
                }

                // The stored <uid>_SWRVE value is only ever raised, never lowered.
                if (version > PlayerPrefs.GetInt(uid + SWRVE_POSTFIX, 0))
                {
                    PlayerPrefs.SetInt(uid + SWRVE_POSTFIX, version);
                    PlayerPrefs.Save();
                }
            }
        }


        /// <summary>
        /// Works like LoadJsonResources, except that each downloaded file is a zip extracted into
        /// the uid folder. Parsing happens only after every download for that uid is done.
        /// </summary>
        IEnumerator LoadFtueResources(Dictionary<string, List<SwrveResourceAttribute>> ftueAttributes)
        {
            string data = string.Empty;
            string uid = string.Empty;
            string externalPath = string.Empty;
            string internalPath = string.Empty;

            int version = -1;

            foreach (var resource in ftueAttributes)
            {
                uid = resource.Key;
                var attributes = resource.Value;

                version = -1;
                externalPath = url + "Swrve/" + uid + "/";
                internalPath = DordaTo.TEMP_PERSISTENT_FULL_PATH + "/" + "Swrve/" + "/" + uid + "/";

                if (!IsInsideFolder(DordaTo.TEMP_PERSISTENT_FULL_PATH + "/" + "Swrve/", internalPath))
                {
                    Debug.Log("Ignored resource with invalid uid: " + uid);
                    continue;
                }

                if (!Directory.Exists(internalPath))
                    Directory.CreateDirectory(internalPath);

                for (int i = 0; i < attributes.Count; i++)
                {
                    if (!IsInsideFolder(internalPath, internalPath + attributes[i].value))
                    {
                        Debug.Log("Ignored resource with invalid file name: " + attributes[i].value);
                        continue;
                    }

                    yield return StartCoroutine(Singleton<DordaTo>.Instance.externalDataController.DownloadFile(externalPath + attributes[i].value, false, (bytes, error) => {

                        if (!error)
                        {
                            File.WriteAllBytes(internalPath + attributes[i].value, bytes);
                            ExtractZipInFolder(internalPath + attributes[i].value, internalPath);
                        }
                    }));
                }

                // Parses every .json directly in the uid folder, without searching subfolders,
                // including files left by earlier runs. The lowercased file name without ".json"
                // picks the section: FTUEData.json becomes ftuedata and goes to SetFTUE.
                DirectoryInfo info = new DirectoryInfo(internalPath);
                FileInfo[] fileInfo = info.GetFiles("*.json");

                foreach (var file in fileInfo)
                {
                    data = ExternalDataController.LoadDataInPath(internalPath, file.Name);
                    UpdateData(data, file.Name.ToLower().Replace(".json", string.Empty));
                }

                if (version > PlayerPrefs.GetInt(uid + SWRVE_POSTFIX, 0))
                {
                    PlayerPrefs.SetInt(uid + SWRVE_POSTFIX, version);
                    PlayerPrefs.Save();
                }
            }
        }

        /// <summary>
        /// For each promotion uid, collects the attribute fields, then downloads the promotion file
        /// when the unbiased clock is inside the from/to window and the attribute version exceeds
        /// the one stored under the uid.
        /// </summary>
        IEnumerator LoadPromotionsResources(Dictionary<string, List<SwrveResourceAttribute>> promotionAttributes)
        {
            SwrvePromotionJson promotion;
            int version = 0;
            string promotionName = string.Empty;
            string data = string.Empty;
            string externalPath = string.Empty;
            string fromTimeData = string.Empty;
            string toTimeData = string.Empty;
            int hoursToNextShow = 0;

            DordaTo.Instance.configuration.swrvePromotionConf.ClearPromotions();

            foreach (var promotionAttribute in promotionAttributes)
            {
                #region Parse Attribtues
                version = 0;
                hoursToNextShow = 0;
                promotionName = string.Empty;
                fromTimeData = string.Empty;
                toTimeData = string.Empty;

                // Unknown keys are ignored; version and hoursToNextShow must be integer text, or
                // int.Parse throws.
                for (int i = 0; i < promotionAttribute.Value.Count; i++)
                {
                    switch (promotionAttribute.Value[i].key)
                    {
                        case "version":
                            version = int.Parse(promotionAttribute.Value[i].value);
                            break;
                        case "from":
                            fromTimeData = promotionAttribute.Value[i].value;
                            break;
                        case "to":
                            toTimeData = promotionAttribute.Value[i].value;
                            break;
                        case "promotion":
                            promotionName = promotionAttribute.Value[i].value;
                            break;
                        case "hoursToNextShow":
                            hoursToNextShow = int.Parse(promotionAttribute.Value[i].value);
                            break;

                        default:
                            break;
                    }
                }
                #endregion

                // A missing or unparsable date leaves DateTime.MinValue. No from leaves the window
                // open at the start, while no to makes Now() < toTime false and skips the
                // promotion.
                DateTime fromTime;
                DateTime.TryParse(fromTimeData, out fromTime);

                DateTime toTime;
                DateTime.TryParse(toTimeData, out toTime);

                // Example: with a stored version 2, attribute version 3 and the clock inside the
                // window, the file is downloaded; a stored 3 skips it.
                if (UnbiasedTime.Instance.Now() > fromTime && UnbiasedTime.Instance.Now() < toTime && PlayerPrefs.GetInt(promotionAttribute.Key, 0) < version)
                {
                    // promotionName names a file directly in the temp folder, so a name resolving
                    // outside that folder is rejected.
                    if (!IsInsideFolder(DordaTo.TEMP_PERSISTENT_FULL_PATH, DordaTo.TEMP_PERSISTENT_FULL_PATH + promotionName))
                    {
                        Debug.Log("Ignored promotion with invalid file name: " + promotionName);
                        continue;
                    }
                    externalPath = url + "Promotion/" + promotionAttribute.Key + "/";

                    yield return StartCoroutine(Singleton<DordaTo>.Instance.externalDataController.DownloadFile(externalPath + promotionName, false, (bytes, error) =>
                    {
                        if (!error)
                        {
                            // The version is recorded only inside the success branch, so a failed
                            // download leaves the stored value as it was.
                            PlayerPrefs.SetInt(promotionAttribute.Key, version);
                            PlayerPrefs.Save();

                            if (!Directory.Exists(DordaTo.TEMP_PERSISTENT_FULL_PATH))
                                Directory.CreateDirectory(DordaTo.TEMP_PERSISTENT_FULL_PATH);

                            File.WriteAllBytes(DordaTo.TEMP_PERSISTENT_FULL_PATH + promotionName, bytes);

                            data = ExternalDataController.LoadDataInPath(DordaTo.TEMP_PERSISTENT_FULL_PATH, promotionName);

                            // The file's own time entries and hoursToNextShow are replaced by the
                            // Swrve from/to strings and attribute value, which needs time to hold
                            // at least two entries.
                            promotion = JsonReader.Deserialize<SwrvePromotionJson>(data);
                            
                            if (promotion != null)
                            {
                                promotion.time[0] = fromTimeData;
                                promotion.time[1] = toTimeData;
                                promotion.hoursToNextShow = hoursToNextShow;

                                DordaTo.Instance.configuration.swrvePromotionConf.AddPromotion(promotion);
                            }
                        }
                    }));
                }
            }

            // Hands the configuration's promotion list, after this run's additions, to the
            // promotions controller.
            DordaTo.Instance.promotionsController.AddPromotions(DordaTo.Instance.configuration.swrvePromotionConf.GetPromotions());
        }

        /// <summary>
        /// Resolves both paths to absolute form and checks that the candidate starts with the base
        /// plus a trailing separator, so /a/Swrve does not match /a/SwrveX. The base folder itself
        /// counts as inside. Example: base /p/Swrve/ with /p/Swrve/../x resolves to /p/x and is
        /// rejected. Empty input stands for the current directory.
        /// </summary>
        private static bool IsInsideFolder(string baseFolder, string path)
        {
            string root = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
                root += Path.DirectorySeparatorChar;
            string full = Path.GetFullPath(string.IsNullOrEmpty(path) ? "." : path);
            if (!full.EndsWith(Path.DirectorySeparatorChar.ToString()) && full + Path.DirectorySeparatorChar == root)
                return true;
            return full.StartsWith(root, StringComparison.Ordinal);
        }

        /// <summary>
        /// Extracts file entries only, skipping directories and any entry whose name resolves
        /// outside outFolder. Parent folders are created as needed, existing files are overwritten,
        /// and data is copied in 4096-byte chunks.
        /// </summary>
        private static void ExtractZipInFolder(string zipPath, string outFolder)
        {
            using (ZipFile zip = new ZipFile(zipPath))
            {
                foreach (ZipEntry entry in zip)
                {
                    if (!entry.IsFile)
                        continue;
                    string target = Path.Combine(outFolder, entry.Name);
                    if (!IsInsideFolder(outFolder, target))
                        continue;
                    string dir = Path.GetDirectoryName(target);
                    if (!string.IsNullOrEmpty(dir))
                        Directory.CreateDirectory(dir);
                    byte[] buffer = new byte[4096];
                    using (Stream input = zip.GetInputStream(entry))
                    using (FileStream output = File.Create(target))
                    {
                        int read;
                        while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                            output.Write(buffer, 0, read);
                    }
                }
            }
        }

        /// <summary>
        /// Expects "year/month/day hour:minute" with a single space between the parts; seconds are
        /// fixed at 0, and a string without a space or with missing numbers throws.
        /// </summary>
        DateTime GetTime(string dateTime)
        {
            string[] date = dateTime.Split(' ')[0].Split('/');
            string[] hours = dateTime.Split(' ')[1].Split(':');

            DateTime time = new DateTime(int.Parse(date[0]), int.Parse(date[1]), int.Parse(date[2]), int.Parse(hours[0]), int.Parse(hours[1]), 0);
            return time;
        }

        #endregion

        #region   Update Jsons

        /// <summary>
        /// Routes a JSON text to the configuration setter matching key. Callers lowercase the key,
        /// and an unmatched key is ignored.
        /// </summary>
        void UpdateData(string data, string key)
        {
            DataConf conf = DordaTo.Instance.configuration;

            switch (key)
            {
                case "settings":
                    conf.SetSettings(JsonReader.Deserialize<SettingsDataJson>(data));
                    break;
                case "initialdata":
                    conf.SetInitial(JsonReader.Deserialize<InitialDataJson>(data));
                    break;
                case "itemsdata":
                    conf.SetItems(JsonReader.Deserialize<ItemsDataJson>(data));
                    break;
                case "storedata":
                    conf.SetStore(JsonReader.Deserialize<StoreDataJson>(data));
                    break;
                case "analyticsdata":
                    conf.SetAnalytics(JsonReader.Deserialize<AnalyticsDataJson>(data));
                    break;
                case "ftuedata":
                    conf.SetFTUE(JsonReader.Deserialize<FTUEJson>(data));
                    break;
                case "tutorialsdata":
                    conf.SetTutorials(JsonReader.Deserialize<TutorialsDataJson>(data));
                    break;
                case "characterdata":
                    conf.SetCharacters(JsonReader.Deserialize<CharactersJson>(data));
                    break;
                case "missionsdata":
                    conf.SetMissions(JsonReader.Deserialize<MissionsDataJson>(data));
                    break;
                // Levels are kept as an untyped deserialized object in gameLevels, which
                // UpdateSwrveData later writes to Levels.json.
                case "levels":
                    object tmpGameLevels = JsonReader.Deserialize(data);
                    DordaTo.Instance.gameLevels = tmpGameLevels;
                    break;
                case "mapnodessettings":
                    conf.SetMapNodeSettings(conf.progression.DeserializeNodesFromJson(data));
                    break;
                // Callers lower-case keys, so this key is written in lower case.
                case "costhardcoinspertime":
                    conf.settings.CostHardCoinsPerTime = conf.settings.DeserializeCostHardCoinsPerTime(data);
                    break;
            }
        }

        #endregion
        #endregion
    }
}
