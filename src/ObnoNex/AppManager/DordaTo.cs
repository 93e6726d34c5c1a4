/*
 * Brings up the game's subsystems once at startup from a persistent object, and publishes shared
 * constants and file paths. Awake caps the screen height, fills the static path fields and calls
 * InitDordaTo, which checks free disk space and then starts the InitAsyncDordaTo coroutine. That
 * coroutine initializes components in a fixed order, pausing for external data and for the cloud
 * save download, which goes to the memory card before the controllers that follow. A separate
 * CheckReady coroutine polls until external data, gameLevels and configuration are present, then
 * sets isReady and raises onDordaToReady. Later calls save progress locally and to the cloud, and
 * swap the custom atlas and loading image to match the player's current map.
 */
using ElmeNex.Core;
using ElmeNex.Core.Utils;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Core.Json;
using SaveGame;
using AssetBundles;
using ObnoNex.CurrencySystem;
using ObnoNex.RewardsSystem;
using ObnoNex.HealthSystem;
using ObnoNex.ItemSystem;
using ObnoNex.Game;
using System;
using ObnoNex.GatesSystem;
using ObnoNex.Utils;
using ObnoNex.Audio;
using ObnoNex.UI;
using ObnoNex.SceneManagement;
using ObnoNex.FTUESystem;
using ObnoNex.Missions;

namespace ObnoNex.AppManager
{
	/// <summary>
	/// Persistent singleton that owns the game's subsystems and brings them up in a fixed order at
	/// startup. isReady and OnDordaToReady tell other code when every subsystem can be used.
	/// </summary>
	public class DordaTo : PersistentSingleton<DordaTo>
	{
		#region Constants

		/// <summary>
		/// PlayerPrefs key under which InitAsyncDordaTo stores Application.version on every
		/// startup.
		/// </summary>
		public const string APP_VERSION_KEY								= "APP_VERSION";

		//Resources Paths
		public const string ITEMS_PATH 										= "Game/Items/";
		public const string LOCALIZATION_PATH 								= "Localization/";
		public const string PUZZLE_PATH 									= "Game/Puzzles/";
		/// <summary>
		/// Resolves to "Game/Puzzles/Backgrounds/".
		/// </summary>
		public const string BACKGROUND_PATH 								= PUZZLE_PATH + "Backgrounds/";
		public const string TIPS_PATH 										= "Game/Tips/";
		public const string THUMBNAILS_PATH 								= "Game/Thumbnails/";
		public const string JSON_PATH	 									= "Json/";
		public const string COLOR_TYPE_PATH									= "Colors Asset/Colors";
		public const string TILE_TYPE_PATH									= "Tile Type Asset/TileTypeAsset";


		//Resources Keys		
		public const string THUMBNAIL_TYPE 									= "_Thumbnail";
		public const string REWARDS_TYPE 									= "_Reward";
		public const string REWARD_POSTFIX_KEY 								= "_SimpleReward";
		public const string HARD_COIN_KEY									= "Gems";
		public const string SOFT_COIN_KEY									= "MemoryDiscs";
		public const string LIVE_KEY										= "Lives";
		public const string EXTRAMOVES_KEY									= "ExtraMoves";
		public const string UNLIMITED_LIVES_KEY								= "Unlimitedlives";
	       
		//Currency Familys		
		public const string CURRENCY_FAMILY									= "Currency";
		public const string POWER_UP_FAMILY									= "PowerUp";
		public const string CHEST_FAMILY									= "Chest";
		public const string CHARACTER_FAMILY								= "Character";
		public const string CONSUMIBLE_FAMILY								= "Consumible";
		public const string MISSION_FAMILY									= "Mission";

		//Complete Range Level Key
		public const string COMPLETE_LEVELS_KEY								= "complete_range_levels";
	    
		//Conditions
		public const string EARN_N_KEY										= "earn_n";
		public const string CORE_MEMORY_KEY									= "coreMemories";

		public const string PORTRAIT_ATLAS									= "PortraitAtlas";

		//url for assets
		public const string URL_ASSETS 										= "https://assets.example/bundles/";

		//File names
		public const string CONFIGURATION_FILENAME 							= "Configuration.json";
		public const string LEVELS_FILENAME 								= "Levels.json";
		public const string LEVELS_POSTFIX 									= "_levelsJson";

		//Image key
		public const string CUSTOM_ATLAS_NAME 								= "Custom_Game_Atlas";
		/// <summary>
		/// UpdateAtlas appends the lowercased current map, so map "Takodana" gives bundle key
		/// "textures/atlas/game/takodana".
		/// </summary>
		public const string CUSTOM_ATLAS_BUNDLE_KEY							= "textures/" + "atlas/game/";
		public const string BLACK_AND_WHITE_ICONS							= "_BN";

		//Extensions
		public const string ATLAS_IMAGE_EXTENSION 							= ".png";
		public const string JSON_EXTENSION 									= ".json";
		public const string ZIP_EXTENSION 									= ".zip";


		//Scene Names
		public const string SPLASH_SCENE									= "0_Splash";
		public const string AGEGATE_SCENE									= "1_AgeGate";
		public const string MAIN_SCENE									= "1_Main";
		public const string DROIDBAY_SCENE									= "2_DroidBay";
		public const string DROIDBAY_SCENE_FTUE								= "2_DroidBay_FTUE";
		public const string GAME_SCENE										= "3_Game";
		public const string GAME_EMPTY										= "9_Empty";
		/// <summary>
		/// When the current map matches this name, compared case-insensitively, UpdateAtlas and
		/// UpdateLoadingImageBackgroud leave their current assets in place.
		/// </summary>
		public const string JAKKULEVEL0_MAP 								= "Jakku Level 0";
		public const string JAKKU_MAP 										= "Jakku";
		public const string TAKODANA_MAP 									= "Takodana";
		
		//Web Site
		public const string CYTERA_WEBSITE 									= "cytera_website";
		public const string CYTERA_TERMS_USE 								= "cytera_terms_use";
		public const string CYTERA_PRIVACY_POLICY 							= "cytera_privacy_policy";
		public const string CYTERA_COSTUMER_SUPPORT 						= "cytera_costumer_support";

		//SceneTransition values
		public const int TIERS 												= 2;

		//Bundle Const
		public const string BUNDLE_HEROIC_IMAGES							= "maps/" + "heroicinfo" + "/";
		public const string BUNDLE_ATLAS_PORTRAIT							= "textures/"+"atlas/"+"portrait/";
		public const string BUNDLE_PREFIX 									= "textures/" + "album" + "/";
		public const string CHARACTER_PREFIX 								= "SW_Album_" + "Character" + "_";


		#region Folder Names
		
		public const string JSON_FOLDER_ONLINE =							"Json/";
		public const string SWRVE_FOLDER_ONLINE=							"Swrve/";
		public const string PROMOTION_FOLDER_ONLINE =						"Promotion/";
		public const string BUNDLES_FOLDER_ONLINE =							"Bundles/";
		public const string LEVELS_FOLDER_ONLINE =							"Levels/";
		public const string TRANSLATION_FOLDER_ONLINE =						"Translation/";
		#endregion

		//Atlas keys
		public const string LOADING_IMAGE_BUNDLE_KEY 						= "loadingscreen" + "/";
		public const string LOADING_IMAGE_MAP_POSTFIX 						= "_Loading";
		public const string LOADING_DEFAULT_IMAGE 							= "Generic_Loading";
		/// <summary>
		/// Recorded as the current loading bundle whenever the generic image from Resources is
		/// used.
		/// </summary>
		public const string LOADING_DEFAULT_BUNDLE 							= "loadingscreen" + "/" + "generic";

		public const string NEW_MISSION_KEY 								= "new_mission";
		public const string COMING_SOON_KEY 								= "coming_soon";
		public const string LEVEL_KEY 										= "level";
		public const string MAX_LEVEL_KEY 									= "character_maxlevel";

		//Tutorial
		public const string TAG_TUTORIAL_BUTTON 							= "TutorialButton";


		//License
		public const string ANDROID_LICENSE_KEY 							= "YOUR_ANDROID_LICENSE_KEY";


		#endregion

		#region Paths
		/// <summary>
		/// Static and null until Awake builds them from Application.persistentDataPath, so code
		/// that reads them earlier gets null.
		/// </summary>
		public static string JSON_PERSISTENT_FULL_PATH;
		public static string LEVELS_PERSISTENT_FULL_PATH;
		public static string TRANSLATION_PERSISTENT_FULL_PATH;
		public static string FTUE_PERSISTENT_FULL_PATH;
		public static string TEMP_PERSISTENT_FULL_PATH;

		/// <summary>
		/// Built from Application.dataPath plus the Resources folder and the relative paths defined
		/// above.
		/// </summary>
		public static string JSON_RESOURCES_FULL_PATH;
		public static string ITEMS_RESOURCES_FULL_PATH;
		public static string CHARACTERS_FULL_PATH;
		public static string LEVELS_FULL_PATH;

		public static string LAYOUTS_BUNDLES_PATH;
		public static string LAYOUTS_IN_BUILD_PATH;
		public static string MUSIC_BUNDLES_PATH;
		public static string MUSIC_IN_BUILD_PATH;

		#endregion

		[Header("References")]
		public CloudManager cloudManager;
		public SWMemoryCard memoryCard;
		public RewardController rewardController;
		public HealthController healthController;
		public CurrencyController currencyController;
		public ItemController itemController;
		/// <summary>
		/// Untyped. IsSystemReady waits until it is non-null, so isReady never becomes true while
		/// it stays null.
		/// </summary>
		public System.Object gameLevels;
		public TutorialsManager tutorialsManager;
		public TutorialsItemsGenerator tutorialsItemsGenerator;
		public AnalyticsWrapperController analyticsController;
		public CheatController cheatController;
		public ExternalDataController externalDataController;
		public FTUEController FTUEController;
		public TipsController tipsController;
		public Localization localization;
		public GatesController gatesController;
		public C3POAudiosManager c3POAudiosManager;
		public PromotionsController promotionsController;
		[Space]
		public MissionsManager missionsManager;
		public PaymentsManager paymentsManager;
		public SceneManager sceneManager;
		public FlowManagerController flowManagerController;

		public BackButtonController backButtonController;
	
		[Header("Resources")]
		public AtlasLoader atlasLoader;		//BundleResources
		public ColorsAsset colorTypes;		//Resources
		public TileTypeAsset tileTypeAsset;		//Resources
		public Sprite loadingSprite;		//BundleResources

		[Header("Development UI")]
		public bool enableLocalizedTextHighlight;
		public bool enableSwrveUpdate;
		public bool forceLanguage;
		public Localization.ForceLanguagesEnum languangesAvailables;
		/// <summary>
		/// Set only by CheckReady and never cleared. Awake skips InitDordaTo once it is true.
		/// </summary>
		public static bool isReady { get; private set; }

		/// <summary>
		/// Also required by IsSystemReady. Its assetBundles exclusion list decides whether atlas
		/// and loading images come from Resources or from downloaded bundles.
		/// </summary>
		public DataConf configuration;


		/// <summary>
		/// Lets InitDordaTo start the startup coroutine at most once. It is never reset.
		/// </summary>
		private bool isInitializating;

		/// <summary>
		/// Name and bundle of the loaded loading image, and bundle of the custom atlas. They are
		/// kept so the previous bundle can be unloaded on a map change and a reload of the same
		/// image can be skipped.
		/// </summary>
		private string currentLoadingSpriteName = string.Empty;
		private string currentBundleLoadingSprite = string.Empty;
		private string currentBundleCustomAtlas = string.Empty;

		/// <summary>
		/// Handshake between GetSaveGameFromCloud, which waits while the flag is true, and
		/// HandleOnLoadSaveGame, which stores the result and clears the flag.
		/// </summary>
		private bool loadingSaveGameFromCloud=false;
		private string currentCloudSaveGame=string.Empty;

		internal static event Action onDordaToReady;
		/// <summary>
		/// Public wrapper over the internal event. The event is raised once, when CheckReady
		/// succeeds, so a handler added after that is not called for it.
		/// </summary>
		public static event Action OnDordaToReady
		{
			add
			{
				onDordaToReady += value;
			}
			remove
			{
				onDordaToReady -= value;
			}
		}
		
		// Use this for initialization
		void Awake ()
		{
			Debug.enableDebug = false;
			forceLanguage = false;
			// Caps the screen at 1920 pixels high and keeps the aspect ratio. A 1440x2560 screen
			// has ratio 0.5625, which gives 1080x1920 fullscreen. Screens 1920 or shorter are left
			// alone.
			int tempHeight = 1920;
			if(Screen.height > tempHeight)
			{
				float ratio = (float)Screen.width / (float)Screen.height;
				int width =  Mathf.RoundToInt(tempHeight * ratio);
				Screen.SetResolution(width, tempHeight, true);
			}

			enableLocalizedTextHighlight = false;
			Debug.Log(DebugController.Instance);

			#region Paths assigment
			// Filled before InitDordaTo runs, so they are set by the time any component
			// initialized there starts.
			JSON_PERSISTENT_FULL_PATH = Application.persistentDataPath + "/" + JSON_PATH;
			LEVELS_PERSISTENT_FULL_PATH = Application.persistentDataPath + "/" + "Levels/";
			TRANSLATION_PERSISTENT_FULL_PATH = Application.persistentDataPath + "/" + "Translation/";
			TEMP_PERSISTENT_FULL_PATH = Application.persistentDataPath + "/" + "TempCytera/";
			FTUE_PERSISTENT_FULL_PATH = Application.persistentDataPath + "/" + "FTUE/";

			JSON_RESOURCES_FULL_PATH =Application.dataPath + "/Resources/" + JSON_PATH;
			ITEMS_RESOURCES_FULL_PATH =Application.dataPath + "/Resources/" + ITEMS_PATH;
			CHARACTERS_FULL_PATH =Application.dataPath + "/Resources/" + PUZZLE_PATH + "Characters/";
			LEVELS_FULL_PATH =Application.dataPath + "/Resources/" + PUZZLE_PATH + "Levels/";

			LAYOUTS_BUNDLES_PATH = Application.dataPath + "/Data/Assets Bundles Data/Layouts/";
			LAYOUTS_IN_BUILD_PATH = Application.dataPath + "/Data/InBuild/Layouts/";
			MUSIC_BUNDLES_PATH = Application.dataPath + "/Data/Assets Bundles Data/Soundfx/Planet/";
			MUSIC_IN_BUILD_PATH = Application.dataPath + "/Data/InBuild/Soundfx/Planet/";

			#endregion

			// Startup runs only while isReady is false.
			if(!isReady)
			{
				InitDordaTo();
			}
		}
		
		protected override void OnDestroy()
		{;
			base.OnDestroy();
		}
		
		/// <summary>
		/// Calls InitDordaTo again. Localization is re-initialized and disk space rechecked, but
		/// isInitializating stops the coroutine from starting twice.
		/// </summary>
		private void HandleOnMemoryCardReady()
		{
			InitDordaTo();
		}

		/// <summary>
		/// Returns false when less than 2 MB is free, after showing a localized OK dialog.
		/// WindowManager is initialized first if needed, with its root placed at y 10000.
		/// InitDordaTo stops when this check fails.
		/// </summary>
		private bool CheckSpace()
		{
			if(ElmeNex.DiskSpacePlugin.AvailableSpaceMb < 2.0f)//Mb
			{

				if(!WindowManager.Instance.Initialized)
				{
					WindowManager.Instance.Init(WindowId.Splash,new Vector3(0,10000,0));
				}
				var windowConfig = new WindowViewConfiguration(new List<object>() {localization.Get("no_space_title"), localization.Get("no_space_savegame") });
				WindowManager.Instance.NavigateTo(WindowId.DialogOkPopup, windowConfig, NavigationActionPriority.ExecuteWhenReady);
				return false;
			}
			else
				return true;
		}

		public void InitDordaTo()
		{
			// Localization comes first because CheckSpace fetches its dialog text through
			// localization.Get.
			localization.InitComponent(enableLocalizedTextHighlight);
			if(!CheckSpace())
				return;

			if (!isInitializating)
			{
				isInitializating=true;
				StartCoroutine(InitAsyncDordaTo());
			}
		}

		IEnumerator InitAsyncDordaTo()
		{
			// Ends at once if startup has already completed.
			if (!isReady)
			{
				//InitCommonUtils
				yield return StartCoroutine(externalDataController.InitComponent());

				//InitComponets
				cloudManager.InitComponent();

				Debug.Log("[DordaTo] GetSaveGameFromCloud START");
				// Waits until the cloud download callback fires, so the memory card below receives
				// the downloaded save, or null when there was none.
				yield return StartCoroutine(GetSaveGameFromCloud());
				Debug.Log("[DordaTo] GetSaveGameFromCloud FINISH");

				memoryCard.InitComponent(currentCloudSaveGame);
				c3POAudiosManager.InitComponent();
				rewardController.InitComponent();				
				itemController.InitComponent();
				healthController.InitComponent();
				currencyController.InitComponent();
				tutorialsManager.InitComponent();
				tipsController.InitComponent();
				tutorialsItemsGenerator.InitComponent();
				gatesController.InitComponent();
				flowManagerController.InitComponent();
				promotionsController.Initcomponent();
				

				// Analytics is the only reference checked for null here. When present, its SDK's
				// resource-update callback is forwarded to externalDataController.ResourcesLoaded.
				if (analyticsController != null)
				{
					analyticsController.InitComponent();
					analyticsController.analyticsManager.analyticsSwerve.SDK.ResourcesUpdatedCallback += externalDataController.ResourcesLoaded;
				}

				LoadAtlas();
				colorTypes = Resources.Load<ColorsAsset>(COLOR_TYPE_PATH);
				tileTypeAsset = Resources.Load<TileTypeAsset>(TILE_TYPE_PATH);
				paymentsManager.InitComponent();
				// LoadAtlas must run first because it creates atlasLoader. This object needs at
				// least one child to parent it under.
				atlasLoader.transform.SetParent(this.transform.GetChild(0));
				// Loading the initial data and initializing the controllers after it wait until
				// external data has arrived.
				yield return StartCoroutine(externalDataController.WaitForData());
				memoryCard.LoadInitialData();
				FTUEController.InitComponent();

				MasterSoundManager.Instance.Init();

				missionsManager.InitComponent();

				// Forces the generic loading image, so no map bundle is requested during startup.
				UpdateLoadingImageBackgroud(true);

				sceneManager.InitComponent();

				backButtonController.InitComponent();
				//InitComponents
				StartCoroutine(CheckReady());
				//Save SWerve Version
				PlayerPrefs.SetString(APP_VERSION_KEY, Application.version);
				PlayerPrefs.Save();

				memoryCard.user.AddBoot();
				SaveGame();
			}
		}
		/// <summary>
		/// Relies on cloudManager.LoadSaveGame invoking HandleOnLoadSaveGame, because only that
		/// clears the flag and ends the loop. One extra frame is yielded after the loop.
		/// </summary>
		IEnumerator GetSaveGameFromCloud()
		{
			loadingSaveGameFromCloud=true;
			StartCoroutine(cloudManager.LoadSaveGame(HandleOnLoadSaveGame));
			while (loadingSaveGameFromCloud)
			{
				yield return null;
			}
			yield return null;
		}

		void HandleOnLoadSaveGame(string fileContent)
		{
			// Null and empty contents both become null, so memoryCard sees a single value meaning
			// no cloud save.
			if(string.IsNullOrEmpty(fileContent))
			{
				currentCloudSaveGame = null;
			}
			else
			{
				currentCloudSaveGame = fileContent;
			}
			loadingSaveGameFromCloud = false;
		}

		public void SaveGame()
		{		
			// Stays null unless the singleton instance and its cloudManager both exist, and the
			// local save is then written without a cloud id.
			string saveGameId = null;
			if(Singleton<DordaTo>.IsInstanceValid && Singleton<DordaTo>.Instance.cloudManager != null)
			{
				saveGameId = Singleton<DordaTo>.Instance.cloudManager.GetSaveGameCloudId();
			}

			memoryCard.SaveGame(saveGameId);

			//Check if it cloud synched
			if(cloudManager.IsSynchronized())
			{
				string fileContent = memoryCard.GetSerializedString();
				StartCoroutine(cloudManager.StoreSaveGame(fileContent, HandleOnSaveSaveGame));
			}
			else
			{
				Debug.Log("[DordaTo] Not syncronized with cloud. Not saving");
			}
		}

		/// <summary>
		/// The upload result is ignored.
		/// </summary>
		void HandleOnSaveSaveGame(bool success)
		{
		}
		
		#region Loading Resources

		#region Atlas

		/// <summary>
		/// Instantiates the AtlasLoader prefab from Game/Thumbnails/ and gives it the custom
		/// sprites from the Resources atlas as the starting set.
		/// </summary>
		private void LoadAtlas()
		{
			atlasLoader = Instantiate(Resources.Load(THUMBNAILS_PATH +"AtlasLoader") as GameObject).GetComponent<AtlasLoader>();
			atlasLoader.customSprites = (Resources.Load(CUSTOM_ATLAS_NAME) as GameObject).GetComponent<CustomAtlasGameLoader>().sprite;
		}

		/// <summary>
		/// Switches the custom sprites to the current map's atlas. The bundle recorded by the last
		/// call is unloaded unless none was recorded or it is excluded, and then one of three
		/// sources is chosen.
		/// </summary>
		public void UpdateAtlas()
		{
			if(memoryCard.user.GetCurrentMap().ToLower() == JAKKULEVEL0_MAP.ToLower())
				return;

			string customAtlasBundlekey = CUSTOM_ATLAS_BUNDLE_KEY + memoryCard.user.GetCurrentMap().ToLower();
			if (currentBundleCustomAtlas != string.Empty &&!configuration.assetBundles.IsAtlasExcluded(currentBundleCustomAtlas))
			{
				AssetBundleDownloadManager.UnloadAssetBundle(currentBundleCustomAtlas);
			}
			// Excluded atlases come from Resources. The key is still recorded, so the next call's
			// exclusion check skips unloading it.
			if (configuration.assetBundles.IsAtlasExcluded(customAtlasBundlekey))
			{
				atlasLoader.customSprites = (Resources.Load(CUSTOM_ATLAS_NAME) as GameObject).GetComponent<CustomAtlasGameLoader>().sprite;
				currentBundleCustomAtlas = customAtlasBundlekey;
			}
			else if (PlayerPrefs.GetInt(customAtlasBundlekey, 0) == 1)
			{
				// Chosen when PlayerPrefs holds 1 under the bundle key. The sprites change only
				// when the asynchronous load calls back.
				currentBundleCustomAtlas = customAtlasBundlekey;
				Singleton<RenneZoUtils>.Instance.GetAssetFromBundleAsync<GameObject>(customAtlasBundlekey, CUSTOM_ATLAS_NAME, (go) => { atlasLoader.customSprites = go.GetComponent<CustomAtlasGameLoader>().sprite; });
			}
			else
			{
				// Otherwise the Resources atlas is used and no bundle is recorded, so the next
				// call unloads nothing.
				atlasLoader.customSprites = (Resources.Load(CUSTOM_ATLAS_NAME) as GameObject).GetComponent<CustomAtlasGameLoader>().sprite;
				currentBundleCustomAtlas = string.Empty;
			}

		}

		/// <summary>
		/// Chooses the loading-screen sprite for the current map, reusing or unloading the previous
		/// bundle. With forceGeneric it loads the generic image from Resources and returns at once.
		/// </summary>
		public void UpdateLoadingImageBackgroud(bool forceGeneric = false)
		{
			if(forceGeneric)
			{
				loadingSprite = Resources.Load<Sprite>(LOADING_DEFAULT_IMAGE);
				currentBundleLoadingSprite = LOADING_DEFAULT_BUNDLE;
				currentLoadingSpriteName = LOADING_DEFAULT_IMAGE;
				return;
			}
			
			string currentMap = Singleton<DordaTo>.Instance.memoryCard.user.GetCurrentMap();
			if(currentMap.ToLower() == JAKKULEVEL0_MAP.ToLower())
				return;
			
			string bundle = LOADING_IMAGE_BUNDLE_KEY + currentMap.ToLower(); 
			string imageName = currentMap + LOADING_IMAGE_MAP_POSTFIX;

			// The same image is already loaded, so there is nothing to do.
			if(imageName == currentLoadingSpriteName)
				return;

			// Unloads the previous bundle only when an image was loaded, its bundle differs from
			// the new one, and it is not excluded.
			if(currentLoadingSpriteName != string.Empty && currentBundleLoadingSprite != bundle && !Singleton<DordaTo>.Instance.configuration.assetBundles.IsAtlasExcluded(currentBundleLoadingSprite))
			{
				AssetBundleDownloadManager.UnloadAssetBundle(currentBundleLoadingSprite);
			}
			// Excluded bundles are read from Resources under the image name.
			if(Singleton<DordaTo>.Instance.configuration.assetBundles.IsAtlasExcluded(bundle))
			{
				loadingSprite = Resources.Load<Sprite>(imageName);
				currentLoadingSpriteName = imageName;
			}
			else
			{
				// Loaded as a Texture2D and wrapped in a sprite that covers the whole texture with
				// a centered pivot. A null result falls back to the generic image.
				Singleton<RenneZoUtils>.Instance.GetAssetFromBundleAsync<Texture2D>(bundle, imageName, (sprite) => {

				if(sprite != null)
				{
					currentLoadingSpriteName = imageName;
					currentBundleLoadingSprite = bundle;
					loadingSprite = Sprite.Create(sprite, new Rect(0.0f, 0.0f,sprite.width, sprite.height), new Vector2(0.5f, 0.5f));
				}
				else
				{
					loadingSprite = Resources.Load<Sprite>(LOADING_DEFAULT_IMAGE);
					currentBundleLoadingSprite = LOADING_DEFAULT_BUNDLE;
					currentLoadingSpriteName = LOADING_DEFAULT_IMAGE;
				}
			});

			}
		}
		
		#endregion
		
		#endregion

		/// <summary>
		/// Polls once per frame, logging each time, until IsSystemReady passes.
		/// </summary>
		private IEnumerator CheckReady()
		{
			while (!IsSystemReady())
			{
				Debug.Log("CHECK READY");
				yield return null;
			}

			isReady = true;
			if (onDordaToReady != null)
			{
				onDordaToReady();
			}
		}

		private bool IsSystemReady()
		{
			return (externalDataController.externalDataReady && gameLevels != null && configuration != null);
		}

		#region Auxiliar Methods
		/// <summary>
		/// Concatenates its arguments, so (ITEMS_PATH, "Gems", REWARDS_TYPE) gives
		/// "Game/Items/Gems_Reward".
		/// </summary>
		public static string DecompilePath(string path, string key, string type)
		{
			return string.Format("{0}{1}{2}", path, key, type);
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Returns null rather than an empty array when nothing is subscribed.
		/// </summary>
		public static System.Delegate[] GetSubscriptions()
		{
			if (onDordaToReady != null)
			{
				return onDordaToReady.GetInvocationList();
			}
			return null;
		}

		#endregion
	}
}
