/*
 * Shows the level-complete panel after a win. When the window is about to show, Initialize picks
 * the mission or normal panel variant and fills its reward slots for the current difficulty. It
 * then starts a coroutine that counts the score label up, writes the level and tier labels and
 * spawns confetti. For the mission panel it also shows how many mission tiles were gained.
 * appliedPanel is the shared state that every later step writes into, so ConfigurePanel must run
 * first, and a null appliedPanel makes the rest of Initialize skip. Retry and Exit navigate back,
 * and Exit raises the static win events for other listeners.
 */
namespace ObnoNex.UI.Windows
{
    using Core.Json.Levels;
    using ElmeNex.Core.Utils;
    using Game.Match3Engine.GameFlow;
    using ObnoNex.AppManager;
    using ObnoNex.blackBoard;
    using ObnoNex.Game.Match3Engine;
    using ObnoNex.RewardsSystem;
    using ObnoNex.Utils;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using TMPro;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;
    using CharacterLevelCollectTileMissionData = ObnoNex.Missions.Data.CharacterLevelCollectTileMissionData;
    using CollectTileData = ObnoNex.Missions.Data.CollectTileData;

    /// <summary>
    /// Inspector-set widget references for one variant of the win panel, found by id. rewardsText
    /// and rewardsIcon are parallel arrays filled slot by slot when there are several rewards;
    /// singleRewardText and singleRewardIcon serve the one-reward case.
    /// </summary>
    [Serializable]
    public class WinPanelReferences
    {
        public string id;
        public GameObject panelGO;
        public LocalizeNonRomanicSelector levelCompleteLabel;
        public Text tierLabel;
        public Text scoreCounter;
        public Animator buttonCollectAnimator;

        [Header("Rewards")]
        public Text[] rewardsText;
        public Image[] rewardsIcon;
        public Text singleRewardText;
        public Text noRewardText;
        public Image singleRewardIcon;
        public GameObject separator;
    }

    public class WinPanelWindowLogic : GamePanelWindowLogic
    {
        #region Const

        /// <summary>
        /// Ids matched against WinPanelReferences.id to find the normal and mission variants.
        /// </summary>
        public const string NORMAL_PANEL_ID = "NORMAL_PANEL";
        public const string MISSION_PANEL_ID = "MISSION_PANEL";

        #endregion

        #region Inspector

        [Header("Rewards Config")]
        [SerializeField] string noRewardStringText = "winpopup_no_rewards";
        /// <summary>
        /// Name of the repeating sound played while the score counts up. It is also stopped on hide
        /// in case counting is cut short.
        /// </summary>
        [SerializeField] protected string myCountAudioEvent = "UI_Counting";

        [Header("References")]
        [SerializeField] public WinPanelReferences[] winPanels;

        [Header("Missions References")]
        [SerializeField] protected GameObject missionGO;
        [SerializeField] protected TextMeshProUGUI missionTileAmountLabel;
        [SerializeField] protected Image missionTileIcon;

        [SerializeField] private GameObject confetiPrefab;
        [SerializeField] private Transform confetiPosition;

        /// <summary>
        /// Panel variant chosen by ConfigurePanel; null when no entry in winPanels has the needed
        /// id.
        /// </summary>
        private WinPanelReferences appliedPanel;
        /// <summary>
        /// True when the current level has an active collect-tile mission and unsaved collected
        /// tiles exist.
        /// </summary>
        private bool hasMission;
        /// <summary>
        /// Running value shown by the score count-up, advanced each frame until it reaches the
        /// final score.
        /// </summary>
        private int auxScore;
        /// <summary>
        /// Loop flag for IncrementScoreLabel, cleared once auxScore reaches the score.
        /// </summary>
        private bool incrementing;

        #endregion

        #region Events
        public static event Action OnWinPopupShowed;
        public static event Action OnWinExit;
        public static event Action OnWinCustom;
        #endregion

        #region Base Methods
        protected void OnDestroy()
        {
            // Stops the score count-up if the window is destroyed mid-animation.
            StopAllCoroutines();
        }

        protected void Initialize()
        {
            ConfigurePanel();

            if (appliedPanel == null)
                return;

            LoadLevelRewardInfo();

            StartCoroutine(IncrementScoreLabel(Singleton<Match3Manager>.Instance.scoreSystem.Score));

            // The displayed level number is LevelNumber plus LevelNumberToStart, formatted into
            // the localized game_level_complete string.
            appliedPanel.levelCompleteLabel.text = string.Format(Singleton<DordaTo>.Instance.localization.Get("game_level_complete"), (Singleton<BlackBoard>.Instance.LevelNumber + Singleton<BlackBoard>.Instance.LevelNumberToStart).ToString());

            string tier = string.Empty;

            // Only Normal and Expert map to a tier name; any other difficulty leaves the tier
            // label empty.
            switch (Singleton<BlackBoard>.Instance.Difficulty)
            {
                case BlackBoard.DifficultEnum.Normal:
                    tier = Singleton<DordaTo>.Instance.localization.Get("game_difficulty_tier1");
                    break;

                case BlackBoard.DifficultEnum.Expert:
                    tier = Singleton<DordaTo>.Instance.localization.Get("game_difficulty_tier2");
                    break;

                default:
                    break;
            }

            appliedPanel.tierLabel.text = tier.ToUpper();

            if (appliedPanel.noRewardText != null)
            {
                appliedPanel.noRewardText.text = Singleton<DordaTo>.Instance.localization.Get(noRewardStringText);
            }

            SpawnConfeti();

            if (hasMission)
            {
                ConfigureMission();
            }
        }
        #endregion

        #region Panel Configuration Methods
        /// <summary>
        /// Chooses the panel variant. The mission panel needs at least one active collect-tile
        /// mission for this chapter and level, plus a positive count from
        /// GetCurrentCollectedTilesNotSaved; otherwise the normal panel is used. The chosen panel
        /// is activated and the other deactivated, each only if the panel and its panelGO exist.
        /// </summary>
        private void ConfigurePanel()
        {
            string chapterName = Singleton<BlackBoard>.Instance.chapterName;
            int episodeNumber = Singleton<BlackBoard>.Instance.LevelNumber;

            WinPanelReferences normalPanel = GetPanelReferences(NORMAL_PANEL_ID);
            WinPanelReferences missionPanel = GetPanelReferences(MISSION_PANEL_ID);

            int currentCollectedTiles = Singleton<DordaTo>.Instance.missionsManager.GetCurrentCollectedTilesNotSaved();

            List<CharacterLevelCollectTileMissionData> levelCollectTileMissions = Singleton<DordaTo>.Instance.missionsManager.GetCurrentActiveCollectTileMissionDatasForLevel(chapterName, episodeNumber, false);

            hasMission = levelCollectTileMissions != null && levelCollectTileMissions.Count > 0 && currentCollectedTiles > 0;

            if (hasMission)
            {
                if (normalPanel != null && normalPanel.panelGO != null)
                {
                    normalPanel.panelGO.SetActive(false);
                }

                if (missionPanel != null && missionPanel.panelGO != null)
                {
                    missionPanel.panelGO.SetActive(true);
                }

                appliedPanel = missionPanel;
            }
            else
            {
                if (normalPanel != null && normalPanel.panelGO != null)
                {
                    normalPanel.panelGO.SetActive(true);
                }

                if (missionPanel != null && missionPanel.panelGO != null)
                {
                    missionPanel.panelGO.SetActive(false);
                }

                appliedPanel = normalPanel;
            }
        }

        /// <summary>
        /// Linear search that returns the first winPanels entry whose id equals panelId. Null
        /// entries and entries without an id are skipped. It returns null for an empty id, a
        /// missing array or no match.
        /// </summary>
        private WinPanelReferences GetPanelReferences(string panelId)
        {
            if (string.IsNullOrEmpty(panelId) || winPanels == null)
                return null;

            WinPanelReferences panel;

            for (int i = 0; i < winPanels.Length; i++)
            {
                panel = winPanels[i];

                if (panel == null || string.IsNullOrEmpty(panel.id))
                    continue;

                if (panel.id == panelId)
                    return panel;
            }

            return null;
        }

        private void SpawnConfeti()
        {
            // The confetti is parented under the match's fxPool and placed at confetiPosition's
            // world position.
            GameObject go = Instantiate(confetiPrefab);
            go.transform.SetParent(Singleton<Match3Manager>.Instance.fxPool);
            go.transform.position = confetiPosition.position;
        }

        /// <summary>
        /// Shows the tiles gained this level for the first collect-tile mission and its first tile
        /// type; any missing piece hides missionGO instead. The amount is the collected count minus
        /// the previous count, each taken from the first entry of tileTypesCollected and
        /// previousTileTypesCollected, or 0 when that list is empty. For example, previous 5 and
        /// collected 12 give the label "+7", while 12 and 12 give 0 and hide the block.
        /// </summary>
        private void ConfigureMission()
        {
            string chapterName = Singleton<BlackBoard>.Instance.chapterName;
            int episodeNumber = Singleton<BlackBoard>.Instance.LevelNumber;

            List<CharacterLevelCollectTileMissionData> levelCollectTileMissions = Singleton<DordaTo>.Instance.missionsManager.GetCurrentActiveCollectTileMissionDatasForLevel(chapterName, episodeNumber, false);

            bool hasMission = levelCollectTileMissions != null && levelCollectTileMissions.Count > 0;

            if (!hasMission)
            {
                if (missionGO != null)
                {
                    missionGO.SetActive(false);
                }

                return;
            }

            CharacterLevelCollectTileMissionData mission = levelCollectTileMissions[0];

            if (mission == null)
            {
                if (missionGO != null)
                {
                    missionGO.SetActive(false);
                }

                return;
            }

            List<CollectTileData> tileTypesToCollect = mission.tileTypesToCollect;

            if (tileTypesToCollect == null || tileTypesToCollect.Count == 0)
            {
                if (missionGO != null)
                {
                    missionGO.SetActive(false);
                }

                return;
            }

            CollectTileData tileToCollect = tileTypesToCollect[0];

            if (tileToCollect == null)
            {
                if (missionGO != null)
                {
                    missionGO.SetActive(false);
                }

                return;
            }

            int previousCollectedCount = 0;

            List<CollectTileData> previousTileTypesCollected = mission.previousTileTypesCollected;

            if (previousTileTypesCollected != null && previousTileTypesCollected.Count > 0)
            {
                CollectTileData previousCollectTileData = previousTileTypesCollected[0];
                previousCollectedCount = previousCollectTileData.count;
            }

            int collectedCount = 0;

            List<CollectTileData> tileTypesCollected = mission.tileTypesCollected;

            if (tileTypesCollected != null && tileTypesCollected.Count > 0)
            {
                CollectTileData collectTileData = tileTypesCollected[0];
                collectedCount = collectTileData.count;
            }

            int amountToShow = collectedCount - previousCollectedCount;

            if (amountToShow <= 0)
            {
                if (missionGO != null)
                {
                    missionGO.SetActive(false);
                }

                return;
            }

            if (missionGO != null)
            {
                missionGO.SetActive(true);
            }

            if (missionTileAmountLabel != null)
            {
                missionTileAmountLabel.text = "+" + amountToShow.ToString();
            }

            if (missionTileIcon != null)
            {
                // The icon sprite is looked up by the tile's icon name with ".png" appended.
                missionTileIcon.sprite = Singleton<DordaTo>.Instance.atlasLoader.GetGameSpriteFromAtlas(tileToCollect.icon + ".png");
            }
        }
        #endregion

        #region Rewards Config Methods
        /// <summary>
        /// Counts the score label up from auxScore. Each frame adds ceil(Score × deltaTime × 0.5),
        /// clamped to 0..Score, so the step grows with the total and the count takes roughly two
        /// seconds whatever the score. With Score 1000 at 60 fps, each frame adds ceil(8.33) = 9. A
        /// Score of 0 ends the loop after one frame. The final label is always set to the exact
        /// score before the sound stops.
        /// </summary>
        IEnumerator IncrementScoreLabel(int score)
        {
            incrementing = true;

            Singleton<SWGame>.Instance.UI.audioLibrary.StartRepetitiveSound(myCountAudioEvent);

            while (incrementing)
            {
                SetScoreLabel(auxScore);

                yield return null;

                auxScore = Mathf.Clamp(auxScore + Mathf.CeilToInt((Singleton<Match3Manager>.Instance.scoreSystem.Score * Time.deltaTime) * 0.5f), 0, Singleton<Match3Manager>.Instance.scoreSystem.Score);

                if (auxScore >= Singleton<Match3Manager>.Instance.scoreSystem.Score)
                {
                    incrementing = false;
                }
            }

            SetScoreLabel(Singleton<Match3Manager>.Instance.scoreSystem.Score);

            Singleton<SWGame>.Instance.UI.audioLibrary.StopRepetitiveSound(myCountAudioEvent);
        }

        /// <summary>
        /// Hides every reward widget of the applied panel, so that LoadLevelRewardInfo can switch
        /// on only the ones it needs.
        /// </summary>
        protected void DisableRewardInfo()
        {
            if (appliedPanel == null)
                return;

            appliedPanel.singleRewardText.gameObject.SetActive(false);
            appliedPanel.singleRewardIcon.gameObject.SetActive(false);

            for (int i = 0; i < appliedPanel.rewardsText.Length; i++)
            {
                appliedPanel.rewardsText[i].gameObject.SetActive(false);
            }

            for (int i = 0; i < appliedPanel.rewardsIcon.Length; i++)
            {
                appliedPanel.rewardsIcon[i].gameObject.SetActive(false);
            }

            if (appliedPanel.noRewardText != null)
            {
                appliedPanel.noRewardText.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// More than one reward uses the indexed slots and the separator, exactly one uses the
        /// single slot, and none leaves everything hidden. When the level was already completed,
        /// the no-reward text is shown instead of any reward and the separator is hidden.
        /// </summary>
        protected void LoadLevelRewardInfo()
        {
            if (appliedPanel == null)
                return;

            DisableRewardInfo();

            Level levelData = Singleton<BlackBoard>.Instance.Level;

            List<Reward> rewardsForDifficulty = GetRewardsFromDifficulty(levelData);

            // Multiple
            if (rewardsForDifficulty.Count > 1)
            {
                int i = 0;

                appliedPanel.separator.SetActive(true);

                if (Singleton<BlackBoard>.Instance.wasAlreadyCompleted)
                {
                    if (appliedPanel.noRewardText != null)
                    {
                        appliedPanel.noRewardText.gameObject.SetActive(true);
                    }

                    appliedPanel.separator.SetActive(false);
                }
                else
                {
                    foreach (Reward reward in rewardsForDifficulty)
                    {
                        // Slot i takes the i-th reward in list order; its sprite comes from the
                        // reward name mapped through GetSpriteNameFromKey.
                        appliedPanel.rewardsText[i].gameObject.SetActive(true);
                        appliedPanel.rewardsIcon[i].gameObject.SetActive(true);

                        appliedPanel.rewardsText[i].text = Singleton<BlackBoard>.Instance.wasAlreadyCompleted ? "0" : reward.quantity.ToString();
                        appliedPanel.rewardsIcon[i].sprite =
                        Singleton<DordaTo>.Instance.atlasLoader.GetUISpriteFromAtlas(
                            Singleton<DordaTo>.Instance.configuration.settings.GetSpriteNameFromKey(reward.name));

                        i++;
                    }
                }
            }
            // Single
            else
            {
                appliedPanel.separator.SetActive(false);

                if (Singleton<BlackBoard>.Instance.wasAlreadyCompleted)
                {
                    if (appliedPanel.noRewardText != null)
                    {
                        appliedPanel.noRewardText.gameObject.SetActive(true);
                    }
                }
                else if (rewardsForDifficulty.Count > 0)
                {
                    appliedPanel.singleRewardText.gameObject.SetActive(true);
                    appliedPanel.singleRewardIcon.gameObject.SetActive(true);

                    appliedPanel.singleRewardText.text = rewardsForDifficulty[0].quantity.ToString();
                    appliedPanel.singleRewardIcon.sprite = Singleton<DordaTo>.Instance.atlasLoader.GetUISpriteFromAtlas(Singleton<DordaTo>.Instance.configuration.settings.GetSpriteNameFromKey(rewardsForDifficulty[0].name));
                }
            }
        }

        /// <summary>
        /// Normal difficulty reads tier1, while Expert and any other value read tier2. Rewards with
        /// quantity 0 are dropped, and the rest are copied into new Reward objects holding name,
        /// quantity and family. The counts checked by LoadLevelRewardInfo therefore cover only
        /// rewards worth showing.
        /// </summary>
        private List<Reward> GetRewardsFromDifficulty(Level levelData)
        {
            List<Reward> rewardList;

            switch (Singleton<BlackBoard>.Instance.Difficulty)
            {
                case BlackBoard.DifficultEnum.Normal:
                    rewardList = levelData.tier1; 
                    break;

                case BlackBoard.DifficultEnum.Expert:
                default:
                    rewardList = levelData.tier2; 
                    break;
            }

            List<Reward> rewardListToReturn = new List<Reward>();
            Reward newReward;

            foreach (Reward reward in rewardList)
            {
                if (reward.quantity == 0)
                    continue;

                newReward = new Reward();
                newReward.name = reward.name;
                newReward.quantity = reward.quantity;
                newReward.family = reward.family;
                rewardListToReturn.Add(newReward);
            }

            return rewardListToReturn;
        }

        /// <summary>
        /// Formats through the localization's GetNumberFormatted, and does nothing until a panel is
        /// applied.
        /// </summary>
        private void SetScoreLabel(int score)
        {
            if (appliedPanel == null)
                return;

            appliedPanel.scoreCounter.text = Singleton<DordaTo>.Instance.localization.GetNumberFormatted(score);
        }

        public override void Retry()
        {
            base.Retry();

            // pendingRetry comes from the base class; back navigation only happens when base.Retry
            // left it set.
            if (pendingRetry)
            {
                Singleton<WindowManager>.Instance.Back(force:true, navigationActionPriority:NavigationActionPriority.ExecuteIfReady);
            }
        }

        /// <summary>
        /// Stores an exit action that calls GoToDroidBayFromGame unless SWGame has a custom exit,
        /// then forces back navigation. After that, OnWinCustom fires only with a custom exit, and
        /// OnWinExit fires in every case.
        /// </summary>
        public override void Exit()
        {
            base.Exit();

            exitAction = () =>
            {
                if (!Singleton<SWGame>.Instance.haveCustomExit)
                {
                    Singleton<RenneZoUtils>.Instance.GoToDroidBayFromGame();
                }
            };

            Singleton<WindowManager>.Instance.Back(force:true, navigationActionPriority:NavigationActionPriority.ExecuteIfReady);

            if (Singleton<SWGame>.Instance.haveCustomExit)
            {
                if (OnWinCustom != null)
                    OnWinCustom();

            }

            if (OnWinExit != null)
            {
                OnWinExit();
            }
        }
        #endregion

        #region Window Callbacks
        protected override void WindowPreShow(Window window, bool forward)
        {
            // Initialize runs before the base pre-show, so the panel content is set before the
            // window starts showing.
            Initialize();

            base.WindowPreShow(window, forward);

        }

        protected override void WindowPreHide(Window window, bool forward)
        {
            base.WindowPreHide(window, forward);

            // Cuts the count-up short. The coroutine's own StopRepetitiveSound would not run in
            // that case, so the sound is stopped here as well.
            StopAllCoroutines();

            Singleton<SWGame>.Instance.UI.audioLibrary.StopRepetitiveSound(myCountAudioEvent);
        }

        protected override void WindowShown(Window window)

        {
            if (appliedPanel != null && appliedPanel.buttonCollectAnimator != null)
            {
                // Sets the collect button's "Loop" animation trigger once the window is shown,
                // before listeners of OnWinPopupShowed are told.
                appliedPanel.buttonCollectAnimator.SetTrigger("Loop");
            }

            base.WindowShown(window);

            if (OnWinPopupShowed != null)
            {
                OnWinPopupShowed();
            }


        }
        #endregion
    }

}
