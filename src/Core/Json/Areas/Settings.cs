/*
 * Wraps a SettingsDataJson and exposes its values through properties. Its lookup helpers search
 * the atlas and item tables in order and fall back to the given key or to string.Empty.
 * GetCostPerMinute prices a waiting time in hard coins from the costHardCoinsPerTime gates. That
 * list can be replaced through CostHardCoinsPerTime, for example with the result of
 * DeserializeCostHardCoinsPerTime.
 */
using System.Collections.Generic;
using JsonFx.Json;

using DebugTools;
using ObnoNex.Utils;
using CoreUtils = ObnoNex.Utils.RenneZoUtils;

namespace Core.Json.Areas
{
	public class Settings 
	{
		// Datos de la settings actual
		private SettingsDataJson settings;
		
		public Settings(SettingsDataJson settingsData)
		{
			this.settings = settingsData;
		}
		
		public Match3Settings Match3
		{
			get{ return this.settings.match3Settings;}
		}
		
		public int MaxLives
		{
			get{ return this.settings.MaxLives;}
		}
		
		public int RegenerationTimeInSeconds
		{
			get{ return this.settings.RegenerationTimeInSeconds;}
		}

		public int CostOfLifeRefill
		{
			get { return this.settings.CostOfLifeRefill;}
		}
		
		/// <summary>
		/// Among entries named key whose quantity is at least the requested quantity, picks the
		/// smallest quantity and returns that entry's key. With thresholds 5, 10 and 50 and
		/// quantity 7, it picks the 10 entry. With no fitting entry it returns the input key. A
		/// threshold of 9999 or more is never chosen.
		/// </summary>
		public string GetIconFromKeyAndQuantity(string key, int quantity)
		{
			int currentMinQuantity = 9999;
			int currentIndex = -1;
			for(int i = 0; i < this.settings.ItemsQuanitityToImageSettings.Length; i++)
			{
				if(this.settings.ItemsQuanitityToImageSettings[i].name == key && 
					quantity <= this.settings.ItemsQuanitityToImageSettings[i].quantity
					 && currentMinQuantity > this.settings.ItemsQuanitityToImageSettings[i].quantity)
				{
					currentMinQuantity = this.settings.ItemsQuanitityToImageSettings[i].quantity;
					currentIndex = i;
				}
			}
			
			if(currentIndex != -1)
			{
				return this.settings.ItemsQuanitityToImageSettings[currentIndex].key;
			}
			
			return key;
		}
		
		public string GetSpriteNameFromKey(string key)
		{
			for(int i = 0; i < this.settings.atlasImageSettings.Length; i++)
			{
				if(this.settings.atlasImageSettings[i].name == key)
				{
					return this.settings.atlasImageSettings[i].spriteName;
				}
			}
			
			return string.Empty;
		}
		
		public string GetSpriteNameFromTile(int key)
		{
			for(int i = 0; i < this.settings.atlasTileSettings.Length; i++)
			{
				if(this.settings.atlasTileSettings[i].tile == key)
				{
					return this.settings.atlasTileSettings[i].spriteName;
				}
			}
			
			return string.Empty;
		}
		
		public string GetSpriteNameFromColor(int key)
		{
			for(int i = 0; i < this.settings.atlasColorSettings.Length; i++)
			{
				if(this.settings.atlasColorSettings[i].color == key)
				{
					return this.settings.atlasColorSettings[i].spriteName;
				}
			}
			
			return string.Empty;
		}
		
		public int OldSavedGameDefaultSoftCoins
		{
			get
			{
				return this.settings.oldSavedGameDefaultSoftCoins;
			}
		}

		public TipsSettings Tips
		{
			get{ return this.settings.tipSettings;}
		}

		public RateSettings Rate
		{
			get{ return this.settings.rateSettings;}
		}

		public LocalNotificationSettings LocalNotifications
		{
			get { return this.settings.localNotificationSettings; }
		}

		public ComingSoonSettings ComingSoon
		{
			get{ return this.settings.comingSoonSettings;}
		}

		public bool AutoOpenMissionPopups
		{
			get {return this.settings.autoOpenMissionsPopup;}
		}

		public List<TimeCostGateJson> CostHardCoinsPerTime
		{
			get {return this.settings.costHardCoinsPerTime;}
			// Replaces the list that GetCostPerMinute reads.
			set {this.settings.costHardCoinsPerTime = value;}
		}

		/// <summary>
		/// With gates (60, 40) and (600, 200), 450 minutes costs 200, the cheapest gate whose time
		/// covers it. 700 minutes exceeds every gate, so it costs 200 plus (700 - 600) /
		/// blockOfMinutesAfterLimit whole blocks times costPerBlock. blockOfMinutesAfterLimit must
		/// be nonzero.
		/// </summary>
		public int GetCostPerMinute(int minutes)
		{
			// Number of pairs in of value and time
			int numberOfCost = this.settings.costHardCoinsPerTime.Count;
			
			// Lower threshold
			int lowerCostTomeasure = 99999;
			// Upper threshold
			int upperTimeToMeasure = 0;
			// Cost of the gate with the largest time. When several gates share that time, the
			// first one is kept because the comparison is strict.
			int upperCostToMeasure = 0;

			// Fix WWP-10144, The tree not able to find cost below the min value 600.        
			// ex : 450  
			// - The first quest value will show 99999   
			// - The second quest value will show 2x600
			
			// Get the lower / upper cost thresholds
			for (int i = 0; i < numberOfCost; i++)
			{
				// Fix WWP-10144
				if (upperTimeToMeasure < this.settings.costHardCoinsPerTime[i].time)
				{
					upperTimeToMeasure = this.settings.costHardCoinsPerTime[i].time;
					upperCostToMeasure = this.settings.costHardCoinsPerTime[i].cost;
				}
				
				// Get the lower bracket		
				if (minutes <= this.settings.costHardCoinsPerTime[i].time 
				    && lowerCostTomeasure >= this.settings.costHardCoinsPerTime[i].cost)
				{
					lowerCostTomeasure = this.settings.costHardCoinsPerTime[i].cost;
				}
			}
			
			// 99999 is the not-found marker, so a gate costing exactly 99999 is handled as if no
			// gate covered the time.
			if (lowerCostTomeasure != 99999)
			{
				return lowerCostTomeasure;
			}

			// If is greater than all thresholds
			int timeRemainder = minutes - upperTimeToMeasure;
			// Integer division drops partial blocks: 100 extra minutes with 30-minute blocks gives
			// 3.
			int numberOfBlocks = timeRemainder / this.settings.blockOfMinutesAfterLimit;

			return upperCostToMeasure + (numberOfBlocks * this.settings.costPerBlock);
		}

		/// <summary>
		/// Reads only the costHardCoinsPerTime array from a JSON object. If the key is missing or
		/// is not an array of objects, the result is an empty list.
		/// </summary>
		public List<TimeCostGateJson> DeserializeCostHardCoinsPerTime(string data)
		{
			List<TimeCostGateJson> finalResult = new List<TimeCostGateJson>();
			Dictionary<string, object> json = JsonReader.Deserialize<Dictionary<string, object>>(data);
			
			if (json.ContainsKey("costHardCoinsPerTime"))
			{
				Debug.Log(json.GetType().ToString());
				if((json["costHardCoinsPerTime"].GetType() == typeof (Dictionary<string, object>[])))
				{
					foreach (Dictionary<string, object> pTimeCost in (json ["costHardCoinsPerTime"] as Dictionary<string, object> []))
					{
						TimeCostGateJson pTimeToCost = new TimeCostGateJson();
						// 40 and 60 are passed as fallback arguments for cost and time.
						pTimeToCost.cost = CoreUtils.TryGetValue<int>(pTimeCost, "cost", 40);
						pTimeToCost.time = CoreUtils.TryGetValue<int>(pTimeCost, "time", 60);

						finalResult.Add(pTimeToCost);
					}
				}
			}
			
			return finalResult;
		}
	}
}
