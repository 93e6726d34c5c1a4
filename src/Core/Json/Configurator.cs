/*
 * Wraps a raw Configuration in DataConf, which builds one wrapper object per area (items,
 * settings, store, characters, missions and so on) from the matching field of that configuration.
 * Each Set method replaces one raw field and rebuilds only that wrapper. The map-node and cost
 * setters instead write the new list into both the raw data and the existing wrapper. UpdateValues
 * applies dotted-path string overrides by turning the whole configuration into nested dictionaries
 * through JsonFx, editing them, deserializing the result and rebuilding every wrapper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Core.Json.Areas;
using JsonFx.Json;

namespace Core.Json
{
	/// <summary>
	/// MonoBehaviour with no members.
	/// </summary>
	public class Configurator : MonoBehaviour
	{

	}

	public class DataConf
	{
        public Settings settings;
        public Initial initial;
		public Items items;
	    public Store store;
	    public Analytics analytics;
	    public FTUE ftue;
	    public Characters characters;
	    public Tutorials tutorials;
		public AssetsBundles assetBundles;
        public ProgressionConf progression;
        public MissionsConf missionConf;
        public SwrvePromotionConf swrvePromotionConf;
        
        /// <summary>
        /// The raw data every wrapper is built from; GetDataConfiguration returns it and the
        /// setters write into it.
        /// </summary>
        Configuration configuration;

        public DataConf(Configuration configuration)
		{
			UpdateConfiguration(configuration);
		}

        /// <summary>
        /// Stores the configuration and rebuilds all twelve wrappers as new objects. Code still
        /// holding an older wrapper keeps the old data.
        /// </summary>
        void UpdateConfiguration(Configuration configuration)
        {
            this.configuration = configuration;
            items = new Items(configuration.itemsData);
            settings = new Settings(configuration.settings);
            initial = new Initial(configuration.initialData);
            store = new Store(configuration.storeData);
            analytics = new Analytics(configuration.analyticsData);
            ftue = new FTUE(configuration.ftueData);
			characters = new Characters(configuration.characters);
			tutorials = new Tutorials(configuration.tutorialsData);
			assetBundles = new AssetsBundles(configuration.assetBundles);
            progression = new ProgressionConf(configuration.progression);
            missionConf = new MissionsConf(configuration.missions);
            swrvePromotionConf = new SwrvePromotionConf(configuration.swrvePromotions);
        }
        
        /// <summary>
        /// Writing into the shared configuration first means GetDataConfiguration and a later
        /// UpdateValues see the new items. The items wrapper is then rebuilt from it.
        /// </summary>
        public void SetItems(ItemsDataJson itemsDataJson)
        {
            this.configuration.itemsData = itemsDataJson;
            items = new Items(configuration.itemsData);
        }

        public void SetSettings(SettingsDataJson settingsDataJson)
		{
            this.configuration.settings = settingsDataJson;
            settings = new Json.Areas.Settings(configuration.settings);
		}
        
        public void SetInitial(InitialDataJson initialDataJson)
        {
            this.configuration.initialData = initialDataJson;
            initial = new Initial(configuration.initialData);
        }

	    public void SetStore(StoreDataJson storeDataJson)
	    {
	        this.configuration.storeData = storeDataJson;
            store = new Store(configuration.storeData);
	    }

	    public void SetAnalytics(AnalyticsDataJson analyticsDataJson)
	    {
	        this.configuration.analyticsData = analyticsDataJson;
            analytics = new Analytics(configuration.analyticsData);
	    }

	    public void SetFTUE(FTUEJson ftueDataJson)
	    {
	        this.configuration.ftueData = ftueDataJson;
            ftue = new FTUE(configuration.ftueData);
	    }

        public void SetCharacters(CharactersJson characterDataJson)
        {
            this.configuration.characters = characterDataJson;
			characters = new Characters(configuration.characters);
        }

		public void SetTutorials(TutorialsDataJson tutorialsDataJson)
		{
			this.configuration.tutorialsData = tutorialsDataJson;
			tutorials = new Tutorials(configuration.tutorialsData);
		}

		public void SetAssetsBundles(AssetsBundleJson assetsBundleJson)
		{
			this.configuration.assetBundles = assetsBundleJson;
			assetBundles = new AssetsBundles (configuration.assetBundles);
		}
        
	    public void SetMissions(MissionsDataJson missionJson)
	    {
            this.configuration.missions = missionJson;
	        missionConf = new MissionsConf(configuration.missions);
        }
        
	    /// <summary>
	    /// Updates the raw list and the live ProgressionData list in place rather than rebuilding
	    /// progression, so both views hold the same list.
	    /// </summary>
	    public void SetMapNodeSettings(List<MapNodesSetting> nodeSettings)
	    {
	        this.configuration.progression.mapNodesSettings = nodeSettings;
	        progression.ProgressionData.mapNodesSettings = nodeSettings;
	    }

	    /// <summary>
	    /// Same pattern as SetMapNodeSettings: the raw settings and the live Settings wrapper get
	    /// the same list without a rebuild.
	    /// </summary>
	    public void SetHardCoinsCostPerTime(List<TimeCostGateJson> costHardCoinsPerTime)
	    {
	        this.configuration.settings.costHardCoinsPerTime = costHardCoinsPerTime;
	        settings.CostHardCoinsPerTime = costHardCoinsPerTime;
	    }

		public Configuration GetDataConfiguration
		{
			get { return this.configuration; }
		}

        /// <summary>
        /// Each key is a dot-separated path into the configuration's JSON form, and its value
        /// replaces the leaf as a string. For example, the key "settings.x" with value "5" walks
        /// into data["settings"] and sets its "x" entry to "5" only if that entry already exists.
        /// Unknown leaf names are ignored, so no new fields are added.
        /// </summary>
        public void UpdateValues(Dictionary<string, string> attributes)
        {
            var json = JsonFx.Json.JsonWriter.Serialize(configuration);
            Dictionary<string, object> data = JsonFx.Json.JsonReader.Deserialize<Dictionary<string, object>>(json);

            foreach (var item in attributes)
            {
                var keys = item.Key.Split('.');
                var lastKey = keys.Last();

                Dictionary<string, object> d = data;
                for (int i = 0; i < (keys.Length - 1); i++)
                {
                    object o;
                    // When an intermediate key is missing, the walk stops and the leaf name is
                    // matched against the deepest dictionary already reached.
                    d.TryGetValue(keys[i], out o);
                    if (o != null)
                    {
                        d = o as Dictionary<string, object>;
                    }
                    else
                    {
                        break;
                    }
                }

                if (d.ContainsKey(lastKey))
                {
                    // The value is stored as a string whatever JSON type the field had before.
                    d[lastKey] = item.Value;
                }
            }

            // Serializing the edited dictionary and reading it back produces a new Configuration.
            // That configuration replaces the old one, and every wrapper is rebuilt from it.
            json = JsonFx.Json.JsonWriter.Serialize(data);
            configuration = JsonFx.Json.JsonReader.Deserialize<Configuration>(json);
            UpdateConfiguration(configuration);
        }
    }
}
