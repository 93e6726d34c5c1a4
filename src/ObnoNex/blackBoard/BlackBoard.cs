using Core.Json.Levels;
using Core.Performance.Scalability;
using ElmeNex;
using ElmeNex.Core.Utils;
using ObnoNex;
using ObnoNex.AppManager;
using ObnoNex.Utils;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace ObnoNex.blackBoard
{
    public class BlackBoard : PersistentSingleton<BlackBoard>
    {
        public enum DifficultEnum
        {
            Normal,
            Expert,
            Min = 3
        }
		public const string SWRVE_PLATFORM_ID_IOS = "IOS";
		public const string SWRVE_PLATFORM_ID_ANDROID = "ANDROID";
		public const string SWRVE_PLATFORM_ID_AMAZON = "AMAZON";

		[Header("App Settings")]
        [Range(5f, 60f)]
        public int framesPerSecond;
        public QualityConfig.DeviceLevel editorDeviceLevel;

        [Header("Level Settings"), Chapter]
        public string chapterName;
        [SerializeField]
        private int levelNumber;
		[HideInInspector]
		public int LevelNumberToStart = -1;
        public DifficultEnum difficulty;

        public bool wasAlreadyCompleted;

        [Space(5f)]
        public System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<GoalWinConditionData>> goals;

        [Header("Game Settings")]
        public bool cameFromGame;
        public bool cameFromMap;
        public bool isRestart;
        public bool isWin;
        public bool isFarthestLevel;

        [Header("Droid keys")]
        public string droidSelectedName;
        public string droidPowerUpName;

        private Level level;

		public static bool isReady;
        public static bool isLoadingLevel = false;

        public int LevelNumber {
			get { 
				return levelNumber;
			}
			set { 
				levelNumber = value;
			}
		}


		public static event System.Action OnBlackBoardReady;
        public static event System.Action OnBlackBoardDestroyed;


        public DifficultEnum Difficulty
        {
            get
            {
                return difficulty;
            }

            set
            {
                difficulty = value;
            }

        }

        public Level Level
        {
            get
            {
                return level;
            }
            set
            {
                level = value;
                if (value != null)
                {
                    goals = RenneZoUtils.GetLevelGoals(Singleton<DordaTo>.Instance.memoryCard.user.GetCurrentMap(), value);
                }
                else
                {
                    if (goals != null) goals.Clear();
                    goals = null;
                }
            }
        }

        [Header("Analytics Settings")]
        public AnalyticsDMOConfig DMO;
		public SwrvePlaftormsConfig swrvePlatformConfig;

        public AnalyticsSwrveConfig Swrve
        {
            get
            {
                return GetSwrveConfig();
            }
        }

        private EventSystem eventSystem;

        private void Awake()
        {
            eventSystem = GetComponent<EventSystem>();

            // Frame rate
            Application.targetFrameRate = framesPerSecond;
            SceneManager.sceneLoaded += SceneManager_sceneLoaded;

			isReady = true;
			if(OnBlackBoardReady != null) OnBlackBoardReady();
        }

        protected override void OnDestroy()
        {
            if(OnBlackBoardDestroyed != null)
                OnBlackBoardDestroyed();

            SceneManager.sceneLoaded -= SceneManager_sceneLoaded;
            base.OnDestroy();
        }

        private void SceneManager_sceneLoaded(Scene arg0, LoadSceneMode arg1)
        {
            // Invoked once the new level loaded
            isLoadingLevel = false;
        }

        public void Reset()
        {
            LevelNumber = 1;
			LevelNumberToStart = -1;
            wasAlreadyCompleted = false;
            cameFromGame = false;
            isRestart = false;
            isWin = false;
			isFarthestLevel = false; 
            cameFromMap = false;
        }

        public void LockEventSystem() {
            if (DebugController.IsInstanceValid && DebugController.Instance.ShowLogs("LockEventSystem"))
            {
                Debug.Log("<color=cyan>[BlackBoard] LockEventSystem</color>");
            }
            if (eventSystem != null)
            {
                eventSystem.enabled = false;
            }
        }

        public void UnlockEventSystem()
        {
            if (DebugController.IsInstanceValid && DebugController.Instance.ShowLogs("LockEventSystem"))
            {
                Debug.Log("<color=cyan>[BlackBoard] UnlockEventSystem</color>");
            }
            if (eventSystem != null)
            {
                eventSystem.enabled = true;
            }
        }

        private AnalyticsSwrveConfig GetSwrveConfig()
        {
            if(swrvePlatformConfig == null) return null;
            string platformId = GetCurrentPlaformId();
			return swrvePlatformConfig.GetConfig(platformId);
        }

        private string GetCurrentPlaformId(){
            string platformId = SWRVE_PLATFORM_ID_IOS; 
            #if UNITY_IOS
            platformId = SWRVE_PLATFORM_ID_IOS;
            #elif UNITY_ANDROID
            platformId = SWRVE_PLATFORM_ID_ANDROID;
            #endif
            return platformId;
        }
    }

    [System.Serializable]
	public class SwrvePlaftormsConfig
	{
		public SwrvePlaformConfig[] platformsConfig;
		public AnalyticsSwrveConfig GetConfig(string platformId)
		{
			if(string.IsNullOrEmpty(platformId)) return null;

			AnalyticsSwrveConfig config = platformsConfig.Where(swrveConfig => swrveConfig.platformId == platformId).First().platformSwrveConfig;
			return config;
		}
	}
	[System.Serializable]
	public class SwrvePlaformConfig
	{
		public string platformId;
		public AnalyticsSwrveConfig platformSwrveConfig;
	}
}
public class ChapterAttribute : PropertyAttribute
{
}
