/*
 * Drives the droid bay HUD window: the currency and lives counters, the chapter selector, mission
 * badges, character mission icons, a motivator banner and promotion banners. Start reads the
 * current DroidBayFSM state and subscribes to health, currency, cheat, FSM and missions-popup
 * events, and OnDestroy removes the same handlers. Each currency or lives event refreshes its own
 * counter, while an FSM state change runs UpdateUI. UpdateUI always refreshes the counters; only
 * when the droid bay FSM exists, no map FSM exists and minimalist mode is off does it go on to
 * apply the window state, read the selected memory and update mission info. Update polls the
 * health timer and the promotion banner timer every frame.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using Core.Json;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine.SceneManagement;
using ElmeNex.Core.Utils;
using ObnoNex.Missions.Data;
using ObnoNex.AppManager;
using ObnoNex.blackBoard;
using ObnoNex.DroidBay;
using ObnoNex.Game;
using ObnoNex.HealthSystem;
using ObnoNex.Maps;
using ObnoNex.RewardsSystem;
using ObnoNex.RewardsSystem.Rewards;
using ObnoNex.SceneManagement;
using ObnoNex.UI;
using ObnoNex.Utils;
using DebugTools;
using ElmeNex;

namespace ObnoNex.UI.Windows
{
  public class DroidBayWindow : WindowViewConfigurator
  {

    #region InspectorFields

    [Header("References")]

    [SerializeField] private Text droidName;

    [SerializeField] private Text droidDescription;

    [SerializeField] private TextMeshProUGUI livesCounter;

    [SerializeField] private Text livesTimer;

    [SerializeField] private Text unlimitedLivesTimer;

    [SerializeField] private TextMeshProUGUI hardCoinsCounter;

    [SerializeField] private TextMeshProUGUI softCoinsCounter;

    [SerializeField] private ParticleSystem shardsParticles;

    [SerializeField] private GameObject shardsFrame;

    [SerializeField] private GameObject[] selectorArrows;

    [SerializeField] private GameObject lockedGraphic;
    /// <summary>
    /// Public, so other code can reach it; UpdateSelection keeps it hidden unless the selected
    /// chapter is unlocked, its levels are downloaded and its bundles are ready.
    /// </summary>
    public Button goButton;
    [SerializeField] private GameObject commingSoon;
    [SerializeField] private Button backButton;

    [SerializeField] private Button optionsButton;

    [SerializeField] private Button albumButton;

    [Space]
    [SerializeField] private TextMeshProUGUI lockedChapterInfoTextMeshPro;
    [SerializeField] private Text lockedChapterInfoTextNonRomanic;
    /// <summary>
    /// Localization key for the locked-chapter message; it is formatted with a "memory_" key built
    /// from the chapter that must be completed first.
    /// </summary>
    [SerializeField] private string lockedChapterInfoText;

    [Header("Containers")]
    [SerializeField] private RectTransform gemsTransform;
    [SerializeField] private RectTransform livesTransform;
    [SerializeField] private RectTransform unlimitedLivesTransform;
    [SerializeField] private RectTransform shardsTransform;
    [SerializeField] private RectTransform optionsTransform;
    [SerializeField] private RectTransform paginationTransform;
    [SerializeField] private RectTransform memoryNameTransform;
    [SerializeField] private RectTransform bannerTransform;
    [SerializeField] private RectTransform promotionButtonTransform;
    [Header("Progress Bar")]
    [Space]
    public GameObject progressBarGo;
    public Image progressBarImage;
    public TextMeshProUGUI progressBarText;

    [Header("Top Panel")]

    [SerializeField] private RectTransform topLeftPanel;
    [SerializeField] private Animator topLeftPanelAnimator;
    [SerializeField] private Button livesButton;
    [SerializeField] private Button memoryDiscButton;
    [SerializeField] private Button gemsButton;

    [Header("Gem Icon References")]
    public Transform gemsIconTransform;

    public Transform gemsBezierTransform;

    public GameObject gemParticle1;

    public GameObject gemParticle2;

    public Animator gemAnimator;

    [Header("Motivator References")]
    public LocalizeNonRomanicSelector[] motivatorText;
    public Animator motivatorAnimator;

    [Header("Shard References")]
    public Transform shardIconTransform;

    [Header("Battery References")]
    public Transform batteriesIconTransform;

    [Header("Album References")]
    public Transform albumIconTransform;
    public GameObject albumNotification;
    public TextMeshProUGUI albumNotificationText;

    [Header("PowerUp References")]
    public Transform powerUpIconTransform;

    #region Missions

    [Header("Mission References")]
    public GameObject missionsButton;
    public GameObject missionsButtonIcon;
    public Animator missionsButtonAnimator;

    [SerializeField]
    private GameObject missionsButtonNotificationsContent;

    [SerializeField]
    private TextMeshProUGUI missionsButtonNotificationsCountText;

    [SerializeField]
    private GameObject goButtonNotificationsContent;

    [SerializeField]
    private TextMeshProUGUI goButtonNotificationsCountText;

    [SerializeField]
    private TextMeshProUGUI mapPercentageText;

    [SerializeField]
    private Text mapPercentageTextNonRomanic;

    [SerializeField]
    private Image mapPercentageBarImage;

    [SerializeField]
    private GameObject characterIconInfoPrefab;

    [SerializeField]
    private RectTransform characterIconInfoContent;

    [SerializeField] private Animator missionAnimator;

    #endregion

    #endregion

    #region Mission Button Provisional

    /// <summary>
    /// When true, UpdateSoftCoinsCounter leaves the shard counter text untouched, so an external
    /// animation can drive the number without being overwritten by reward or cheat events.
    /// </summary>
    public bool DisableUpdateForSoftCoinsCounter { get; set; }


    #endregion

    #region InternalFieldsAndTypes

    /// <summary>
    /// One named window state and the objects that belong only to it; ApplyWindowState turns these
    /// on as a group and turns off the objects of every other state.
    /// </summary>
    [Serializable]
    public class DroidBayWindowState
    {
      public WindowStateEnum name;

      /// <summary>
      /// An object listed under several states ends up as the last matching entry in windowStates
      /// leaves it, because ApplyWindowState walks the array in order.
      /// </summary>
      public List<GameObject> objectsExclusive;
    }

    /// <summary>
    /// Map names compared to the user's current map in UpdateSelection; a match suppresses the
    /// character mission icons once.
    /// </summary>
    public List<string> worldsToHideCharacterPortraits;

    /// <summary>
    /// Looked up by name in GetWindowState, which throws when a requested state is missing.
    /// Minimalist edits the objects of index 0 directly.
    /// </summary>
    public DroidBayWindowState[] windowStates;

    /// <summary>
    /// Set only by ApplyWindowState; ShowArrows reads it, so it must not be called before Start has
    /// configured a state.
    /// </summary>
    private DroidBayWindowState currentWindowState;

    private DroidMemoryData currentMemoryData;

    private string healthText = string.Empty;

    /// <summary>
    /// Set by Minimalist so that ShowArrows can no longer bring the selector arrows back.
    /// </summary>
    private bool arrowsAreLocked = false;

    public enum WindowStateEnum
    {
      DroidBay = 0,
      Loading = 1,
      Planet = 2,
      Unloading = 3
    }

    private bool isUnlimitedTime = false;
    /// <summary>
    /// Previous frame's unlimited flag; UpdateHealth swaps the lives and unlimited-lives panels
    /// only when the flag differs from this value. Both start false, so a first frame without
    /// unlimited lives leaves the panels as they are in the scene.
    /// </summary>
    private bool cachedUnlimitedTime = false;

    /// <summary>
    /// Blocks character icon generation. When it was set by the world check in UpdateSelection,
    /// disabledNow is also set, and the next UpdateCharacter or InitCharacters call clears both, so
    /// that suppression lasts one pass. Minimalist sets only this flag, so its suppression stays.
    /// </summary>
    private bool disableCharacterIcons = false;
    private bool disabledNow = false;

    private Button missionButton;

    private bool showingMissionButton;

    private List<GameObject> charactersIconInfoInstances = new List<GameObject>();

    public bool ShowingMissionButton
    {
      get { return showingMissionButton; }
    }

    /// <summary>
    /// Starts at the 2.5 second period, so the first banner check runs as soon as the startup delay
    /// in promotionToShow has passed.
    /// </summary>
    private float promotionTimer = 2.5f;

    /// <summary>
    /// Seconds accumulated before banner checks begin; UpdateBanners waits until this reaches 0.25.
    /// </summary>
    private float promotionToShow = 0;

    private int currentPromotion = 0;

    private bool isMinimalist = false;

    /// <summary>
    /// Set by Minimalist; stops ApplyWindowState from turning the options button back on.
    /// </summary>
    private bool unableOptions = false;

    #endregion


    public enum WindowMotivatorsEnum
    {
      LeftToLeft,
      LeftToRight,
      RightToRight,
      RightToLeft
    }

    /// <summary>
    /// True between an accepted ShowMotivator call and MotivatorEnded; while true, further
    /// ShowMotivator calls are refused.
    /// </summary>
    public bool isMotivatorWorking;
    public string motivatorId;
    /// <summary>
    /// Raised by MotivatorEnded with the id that was passed to the matching ShowMotivator call.
    /// </summary>
    public static event Action<string> OnMotivatorEnded;

    #region Unity Methods

    void Awake()
    {

      // Both percentage labels start hidden; UpdateCompletedMissions later shows the one that fits
      // the active script, or neither if the chapter is locked.
      mapPercentageText.gameObject.SetActive(false);
      mapPercentageTextNonRomanic.gameObject.SetActive(false);

    }

    private int activeNotificationsCached;

    void Start()
    {
      // Cached for DisableTopButtons and EnableTopButtons, so those must not run before Start.
      missionButton = missionsButton.GetComponent<Button>();

      // Applies the window state that matches the FSM before any event arrives, so the layout is
      // right on the first frame.
      ConfigureByDroidBayFSMState();

      HealthController.OnTimerReachedZero += HandleOnTimerReachedZero;
      HealthController.OnLivesValueChanged += HandleOnLivesValueChanged;
      // The cheat events further down are routed to the same handlers as the reward events, so
      // cheat changes refresh the counters and play the shard particles too.
      HardCoinsReward.OnCreditRewardReached += HandleOnCurrencyValueChanged;
      SoftCoinsReward.OnMemoryShardRewardReached += HandleOnMemoryShardRewardReached;
      DroidBayFSM.OnDroidBayFSMChangedState += HandleOnDroidBayFSMChangedState;
      MissionsPopupWindowLogic.OnCloseMissionsPanel += HandleOnCloseMissionsPanel;
      CheatController.OnHardCoinsValueChanged += HandleOnCurrencyValueChanged;
      CheatController.OnSoftCoinsValueChanged += HandleOnMemoryShardRewardReached;

      UpdateAlbumNotification();
    }

    void Update()
    {
      UpdateHealth();
      UpdateBanners();
    }


    private void UpdateHealth()
    {
      // The health controller returns the timer text and reports through the out flag whether
      // unlimited lives are active; the flag picks which panel and which label receive the text.
      healthText = Singleton<DordaTo>.Instance.healthController.HealthTimeToString(out isUnlimitedTime);
      if (isUnlimitedTime != cachedUnlimitedTime)
      {
        if (isUnlimitedTime)
        {
          livesTransform.gameObject.SetActive(false);
          unlimitedLivesTransform.gameObject.SetActive(true);
        }
        else
        {
          livesTransform.gameObject.SetActive(true);
          unlimitedLivesTransform.gameObject.SetActive(false);
        }
      }

      if (isUnlimitedTime)
      {
        unlimitedLivesTimer.text = healthText;
      }
      else
      {
        livesTimer.text = healthText;
      }

      cachedUnlimitedTime = isUnlimitedTime;
    }

    private void UpdateBanners()
    {
      // Two timers: a one-off 0.25 second startup delay, then a 2.5 second cycle. At 60 fps the
      // delay ends after about 15 frames. From then on, whenever a banner exists, the banner
      // container is shown if no interstitial popup is active and hidden if one is.
      if (promotionToShow < 0.25f)
      {
        promotionToShow += Time.deltaTime;
      }
      else
      {
        // Nothing happens until AddPromotionBanners has created at least one banner.
        if (promotionsBannerGo != null && promotionsBannerGo.Count > 0)
        {
          if (promotionTimer < 2.5f)
          {
            promotionTimer += Time.deltaTime;
          }
          else
          {
            promotionTimer = 0;
            if (Singleton<WindowManager>.Instance.GetActiveWindow(WindowId.InterstitialPopup) == null)
            {
              bannerTransform.gameObject.SetActive(true);
            }
            else
            {
              bannerTransform.gameObject.SetActive(false);
            }
          }
        }
      }
    }

    void OnDestroy()
    {
      // Each handler is removed from the same static event it was added to in Start; static events
      // would otherwise keep this destroyed window referenced and keep calling into it.
      HealthController.OnTimerReachedZero -= HandleOnTimerReachedZero;
      HealthController.OnLivesValueChanged -= HandleOnLivesValueChanged;
      HardCoinsReward.OnCreditRewardReached -= HandleOnCurrencyValueChanged;
      SoftCoinsReward.OnMemoryShardRewardReached -= HandleOnMemoryShardRewardReached;
      DroidBayFSM.OnDroidBayFSMChangedState -= HandleOnDroidBayFSMChangedState;
      MissionsPopupWindowLogic.OnCloseMissionsPanel -= HandleOnCloseMissionsPanel;
      CheatController.OnHardCoinsValueChanged -= HandleOnCurrencyValueChanged;
      CheatController.OnSoftCoinsValueChanged -= HandleOnMemoryShardRewardReached;
    }

    #endregion

    #region Event Handlers

    private void HandleOnTimerReachedZero()
    {

      UpdateLivesCounter();
    }

    private void HandleOnLivesValueChanged()
    {

      UpdateLivesCounter();
    }

    private void HandleOnCurrencyValueChanged()
    {

      UpdateHardCoinsCounter();
    }

    private void HandleOnMemoryShardRewardReached()
    {

      UpdateSoftCoinsCounter();
      // Shard particles play on every shard change, including cheat changes, even when
      // DisableUpdateForSoftCoinsCounter holds the counter text.
      PlayShardParticles();
    }

    private void HandleOnDroidBayFSMChangedState()
    {

      // The window state and selection are rebuilt from the FSM on every FSM change, not only the
      // counters.
      UpdateUI();
    }

    private void HandleOnCloseMissionsPanel()
    {
      // ShowMissionsButton returns early if the button is already marked as shown, so repeated
      // closes add nothing.
      ShowMissionsButton();
    }

    #endregion

    #region UI Updates

    private void UpdateHardCoinsCounter()
    {

      // Both counters go through the localization number formatter, so separators follow the
      // active language rather than a fixed format.
      hardCoinsCounter.text = Singleton<DordaTo>.Instance.localization.GetNumberFormatted(Singleton<DordaTo>.Instance.currencyController.HardCoins);
    }

    private void UpdateSoftCoinsCounter()
    {
      if (!DisableUpdateForSoftCoinsCounter)
      {
        softCoinsCounter.text = Singleton<DordaTo>.Instance.localization.GetNumberFormatted(Singleton<DordaTo>.Instance.currencyController.SoftCoins);
      }
    }

    private void UpdateLivesCounter()
    {

      livesCounter.text = Singleton<DordaTo>.Instance.healthController.PrintLivesLeft();
    }

    #endregion

    #region Particle Systems

    private void PlayShardParticles()
    {

      if (shardsParticles != null)
      {
        shardsParticles.Play(true);
      }
    }

    #endregion

    #region PublicMethods

    public void ShowArrows()
    {
      if (arrowsAreLocked)
      {
        return;
      }
      // The arrows come back only when the first arrow belongs to the current state's object list.
      // Minimalist removes the arrows from state 0, so after that this check fails for that state.
      if (currentWindowState.objectsExclusive.Contains(selectorArrows[0]))
      {
        foreach (GameObject arrow in selectorArrows)
        {
          arrow.SetActive(true);
        }
      }
    }

    public void HideArrows()
    {
      foreach (GameObject arrow in selectorArrows)
      {
        arrow.SetActive(false);
      }
    }

    #endregion

    #region PrivateMethods

    /// <summary>
    /// Linear search by name; the first match wins if two entries share a name, and a missing name
    /// throws.
    /// </summary>
    private DroidBayWindowState GetWindowState(WindowStateEnum _name)
    {
      for (int i = 0; i < windowStates.Length; ++i)
      {
        if (windowStates[i].name == _name)
        {
          return windowStates[i];
        }
      }
      throw new Exception("Window State " + _name + " not found");
    }

    private void ApplyWindowState(DroidBayWindowState _windowState)
    {
      for (int i = 0; i < windowStates.Length; ++i)
      {
        if (windowStates[i] == _windowState)
        {
          // Null entries are skipped, so a destroyed or unassigned object in a state list does not
          // stop the others from being toggled.
          foreach (GameObject gameObjectToActive in windowStates[i].objectsExclusive)
          {
            if (gameObjectToActive != null)
            {
              gameObjectToActive.SetActive(true);
            }
          }
        }
        else
        {
          foreach (GameObject gameObjectToDisable in windowStates[i].objectsExclusive)
          {
            if (gameObjectToDisable != null)
            {
              gameObjectToDisable.SetActive(false);
            }
          }
        }
      }
      // The back and options buttons are visible only in the DroidBay and Planet states, hidden
      // while loading or unloading. The options button is left alone once Minimalist has set
      // unableOptions.
      bool showLeftBackButton = (_windowState.name == WindowStateEnum.DroidBay || _windowState.name == WindowStateEnum.Planet);
      backButton.gameObject.SetActive(showLeftBackButton);
      if (!unableOptions)
      {
        optionsButton.gameObject.SetActive(showLeftBackButton);
      }
      currentWindowState = _windowState;
    }

    #region UpdateState

    public void UpdateAsDroidBayState()
    {

      ApplyWindowState(GetWindowState(WindowStateEnum.DroidBay));
    }

    public void UpdateAsLoadingState()
    {

      ApplyWindowState(GetWindowState(WindowStateEnum.Loading));
      // Loading disables the top panel buttons; neither the planet state nor the droid bay state
      // re-enables them here.
      InteractableTopPanelButtons(false);
      // The "InMap" bool and the "Entry"/"Exit" triggers must exist on the assigned animators;
      // loading sets InMap true and plays Exit, while unloading reverses both.
      topLeftPanelAnimator.SetBool("InMap", true);
      missionAnimator.SetTrigger("Exit");
    }

    public void UpdateAsPlanetState()
    {

      ApplyWindowState(GetWindowState(WindowStateEnum.Planet));
    }

    public void UpdateAsUnloadingState()
    {

      ApplyWindowState(GetWindowState(WindowStateEnum.Unloading));
      topLeftPanelAnimator.SetBool("InMap", false);
      missionAnimator.SetTrigger("Entry");
    }

    private void UpdateSelection()
    {
      // Reads the memory currently selected in the FSM; UpdateCompletedMissions later relies on
      // this field being set here.
      currentMemoryData = DroidBayFSM.Instance.CurrentMemoryData;
      bool chapterLocked = currentMemoryData.Locked;
      ChapterSettings chapter = Singleton<DordaTo>.Instance.configuration.progression.GetChapterInfo(currentMemoryData.memoryName);
      bool areBundlesReady = false;

      // Bundles count as ready when the chapter is already loaded, when it has no bundle list at
      // all, or when its listed bundles need no download.
      if (Singleton<DordaTo>.Instance.configuration.assetBundles.IsChapterLoaded(chapter.name))
      {
        areBundlesReady = true;
      }
      else
      {
        BundlesPerPlanet bundlesPerPlanet = Singleton<DordaTo>.Instance.configuration.assetBundles.GetBundlesPerChapter(chapter.name);
        if (bundlesPerPlanet == null)
        {
          areBundlesReady = true;
        }
        else
        {
          areBundlesReady = !Singleton<DordaTo>.Instance.configuration.assetBundles.NeedDownloadPlanetAssets(chapter.name, bundlesPerPlanet.bundlesNeeded);
        }
      }
      // The go button is hidden first and only the asynchronous callback below can show it again,
      // so it stays hidden for locked chapters and until the level check answers.
      goButton.gameObject.SetActive(false);
      commingSoon.SetActive(chapter.isComingSoon);
      if (!chapterLocked)
      {
        Singleton<DordaTo>.Instance.externalDataController.bundlesController.AreLevelsDownloaded(chapter.name, (areDownloaded) =>
        {
          // Cases: levels downloaded and bundles ready shows go and hides the progress bar; levels
          // missing with bundles ready shows the progress bar; when bundles are not ready neither
          // is changed.
          if (areDownloaded)
          {
            if (areBundlesReady)
            {
              progressBarGo.SetActive(false);
              goButton.gameObject.SetActive(true);
            }
          }
          else
          {
            if (areBundlesReady)
            {
              progressBarGo.SetActive(true);
            }
          }

        }
        );
      }
      if (chapterLocked && !chapter.isComingSoon)
      {

        // Builds the localization parameter from the prerequisite chapter name in lower case; for
        // a previous chapter named "Forest" the parameter is "memory_forest".
        string previousMemory = "memory_" + chapter.previousChapterCompleted.ToLower();

        // Romanic languages use the TextMeshPro label and others use the legacy Text label;
        // exactly one of the two is left active.
        if (Singleton<DordaTo>.Instance.localization.IsRomanic)
        {
          lockedChapterInfoTextMeshPro.gameObject.SetActive(chapterLocked);
          lockedChapterInfoTextMeshPro.text = Singleton<DordaTo>.Instance.localization.GetFormattedWithParamsLocalization(lockedChapterInfoText, previousMemory, true);

          lockedChapterInfoTextNonRomanic.gameObject.SetActive(false);
        }
        else
        {
          lockedChapterInfoTextNonRomanic.gameObject.SetActive(chapterLocked);
          lockedChapterInfoTextNonRomanic.text = Singleton<DordaTo>.Instance.localization.GetFormattedWithParamsLocalization(lockedChapterInfoText, previousMemory, true);

          lockedChapterInfoTextMeshPro.gameObject.SetActive(false);
        }

      }
      else
      {
        lockedChapterInfoTextNonRomanic.gameObject.SetActive(false);
        lockedChapterInfoTextMeshPro.gameObject.SetActive(false);
      }
      commingSoon.gameObject.SetActive(chapterLocked);

      lockedGraphic.SetActive(chapterLocked);
      droidName.text = Singleton<DordaTo>.Instance.localization.Get(currentMemoryData.memoryLocalizationKey).ToUpper();
      droidDescription.text = currentMemoryData.memoryDescription;

      // When the user's current map appears in worldsToHideCharacterPortraits, the icons are
      // hidden now and both flags are set so that the next UpdateCharacter pass skips generation
      // once.
      string currentWorld = Singleton<DordaTo>.Instance.memoryCard.user.GetCurrentMap();

      foreach (string world in worldsToHideCharacterPortraits)
      {
        if (world == currentWorld)
        {
          disableCharacterIcons = true;
          disabledNow = true;
          if (characterIconInfoContent != null)
          {
            characterIconInfoContent.gameObject.SetActive(false);
          }
          break;
        }
      }
    }

    IEnumerator UpdateCharacter()
    {
      // Waits frame by frame until the FSM has loaded its portrait atlas, because the icons need
      // it; if the atlas never arrives, the coroutine keeps waiting.
      while (DroidBayFSM.Instance.portraitAtlas == null)
      {
        yield return null;
      }
      // Skips the icons when they are suppressed or when the player has just returned from a game.
      // A one-shot suppression from the world check is cleared here so that the next pass builds
      // the icons again.
      if (disableCharacterIcons || Singleton<BlackBoard>.Instance.cameFromGame)
      {
        if (disabledNow)
        {
          disableCharacterIcons = false;
          disabledNow = false;
        }
        yield break;
      }
      UpdateCharactersMissions();
    }

    #endregion

    private void ConfigureByDroidBayFSMState()
    {
      // Without an FSM the window falls back to the planet state; with an FSM in none of the four
      // checked states, the current state is kept.
      if (DroidBayFSM.IsInstanceValid)
      {
        if (DroidBayFSM.Instance.IsFsmInPlanetState())
        {
          UpdateAsPlanetState();
        }
        else if (DroidBayFSM.Instance.IsFsmInDroidBayState())
        {
          UpdateAsDroidBayState();
        }
        else if (DroidBayFSM.Instance.IsFsmInLoadingState())
        {
          UpdateAsLoadingState();
        }
        else if (DroidBayFSM.Instance.IsFsmInUnloadingState())
        {
          UpdateAsUnloadingState();
        }
      }
      else
      {
        UpdateAsPlanetState();
      }
    }

    public void UpdateUI()
    {

      UpdateHardCoinsCounter();
      UpdateLivesCounter();
      UpdateSoftCoinsCounter();

      // Minimalist mode and a missing FSM stop the update after the counters, so state objects,
      // selection and missions are not touched.
      if (!DroidBayFSM.IsInstanceValid || isMinimalist)
      {
        return;
      }

      ConfigureByDroidBayFSMState();
      UpdateAlbumNotification();

      // Selection and mission info only apply while the droid bay itself is showing, which means
      // no map FSM exists and the FSM is in its DroidBay state.
      if (MapFSM.IsInstanceValid || !DroidBayFSM.Instance.IsFsmInDroidBayState())
      {
        return;
      }
      UpdateSelection();
      // Must run after UpdateSelection, which sets the currentMemoryData used for the percentage
      // display.
      UpdateMissionsInfo();
    }

    /// <summary>
    /// Covers the options button but not the missions or back buttons, unlike DisableTopButtons and
    /// EnableTopButtons below.
    /// </summary>
    public void InteractableTopPanelButtons(bool interactable)
    {
      livesButton.interactable = interactable;
      memoryDiscButton.interactable = interactable;
      gemsButton.interactable = interactable;
      optionsButton.interactable = interactable;
    }

    public void DisableBackButton()
    {
      backButton.interactable = false;
    }


    public void EnableBackButton()
    {
      backButton.interactable = true;
    }

    public void DisableGems()
    {
      gemsTransform.gameObject.SetActive(false);
    }

    public void EnableGems()
    {
      gemsTransform.gameObject.SetActive(true);
    }


    public void DisableLives()
    {
      livesTransform.gameObject.SetActive(false);
    }

    public void EnableLives()
    {
      livesTransform.gameObject.SetActive(true);
    }

    public void DisableShards()
    {
      shardsTransform.gameObject.SetActive(false);
    }

    public void EnableShards()
    {
      shardsTransform.gameObject.SetActive(true);
    }

    public void EnableAlbum()
    {
      albumButton.gameObject.SetActive(true);
    }
    public void DisableAlbum()
    {
      albumButton.gameObject.SetActive(false);
    }

    public void Minimalist()
    {
      // Turns the window into a bare counter strip for good: UpdateUI stops after the counters,
      // ShowArrows is locked, and ApplyWindowState can no longer re-enable the arrows, the go
      // panel, the memory name or the options button.
      isMinimalist = true;
      HideArrows();
      foreach (GameObject g in selectorArrows)
      {
        // Index 0 is edited without a name lookup, so the objects are removed from whichever state
        // comes first in windowStates.
        windowStates[0].objectsExclusive.Remove(g);
      }
      windowStates[0].objectsExclusive.Remove(goButton.transform.parent.gameObject);
      windowStates[0].objectsExclusive.Remove(memoryNameTransform.gameObject);
      arrowsAreLocked = true;
      paginationTransform.gameObject.SetActive(false);
      memoryNameTransform.gameObject.SetActive(false);
      optionsTransform.gameObject.SetActive(false);
      topLeftPanel.gameObject.SetActive(false);
      goButton.transform.parent.gameObject.SetActive(false);
      backButton.gameObject.SetActive(false);
      // Stops the window's own Animator, so animations on it can no longer re-show the objects
      // hidden here.
      GetComponent<Animator>().enabled = false;
      unableOptions = true;

      characterIconInfoContent.transform.parent.gameObject.SetActive(false);
      disableCharacterIcons = true;
    }



    public bool ShowMotivator(string text, WindowMotivatorsEnum motivatorFLow, string id)
    {
      // Only one motivator runs at a time; the return value tells the caller whether its text was
      // shown or refused.
      if (!isMotivatorWorking)
      {
        motivatorId = id;
        isMotivatorWorking = true;
        if (motivatorText != null)
        {
          for (int i = 0; i < motivatorText.Length; i++)
          {
            motivatorText[i].text = text;
          }
        }

        // The animator trigger name is the enum member name, so WindowMotivatorsEnum.LeftToRight
        // fires the "LeftToRight" trigger; each member needs a matching trigger on the animator.
        motivatorAnimator.SetTrigger(motivatorFLow.ToString());
        return true;
      }

      return false;
    }

    /// <summary>
    /// The motivator is marked finished whether or not anything is subscribed to OnMotivatorEnded,
    /// so later ShowMotivator calls are accepted.
    /// </summary>
    public void MotivatorEnded()
    {
      // Subscribers are notified before the id is cleared, so they receive the id of the motivator
      // that has just ended.
      if (OnMotivatorEnded != null)
      {
        OnMotivatorEnded(motivatorId);
      }
      isMotivatorWorking = false;
      motivatorId = string.Empty;
    }
    #endregion

    #region Missions

    public void ShowMissionsButton(bool animate = false)
    {
      // The showingMissionButton flag makes repeated calls do nothing until HideMissionsButton
      // clears it; the animate argument is not read.
      if (showingMissionButton)
      {
        return;
      }
      if (missionsButton == null)
      {
        return;
      }
      missionsButton.SetActive(true);
      // The badge count is the number of completed active missions on the current map.
      ConfigureMissionsButton(Singleton<DordaTo>.Instance.missionsManager.GetCurrentMapCompletedActiveMissionsCount());
      showingMissionButton = true;
    }

    public void HideMissionsButton(bool animate = false)
    {
      if (!showingMissionButton)
      {
        return;
      }
      if (missionsButton == null)
      {
        return;
      }
      missionsButton.SetActive(false);
      showingMissionButton = false;
    }

    private void ConfigureMissionsButton(int activeNotifications)
    {
      // A count above zero shows the badge with the number; zero or a negative count hides it,
      // leaving the old text in place.
      if (activeNotifications > 0)
      {
        if (missionsButtonNotificationsContent != null)
        {
          missionsButtonNotificationsContent.SetActive(true);
        }

        if (missionsButtonNotificationsCountText != null)
        {
          missionsButtonNotificationsCountText.text = activeNotifications.ToString();
        }
      }
      else
      {
        if (missionsButtonNotificationsContent != null)
        {
          missionsButtonNotificationsContent.SetActive(false);
        }
      }
    }

    private void ConfigureGoButtonNotifications(int activeNotifications)
    {

      if (activeNotifications > 0)
      {

        if (goButtonNotificationsContent != null)
        {

          goButtonNotificationsContent.SetActive(true);
        }

        if (goButtonNotificationsCountText != null)
        {

          goButtonNotificationsCountText.text = activeNotifications.ToString();
        }
      }
      else
      {

        if (goButtonNotificationsContent != null)
        {

          goButtonNotificationsContent.SetActive(false);
        }
      }
    }

    private void UpdateMissionsInfo()
    {
      // The map percentage is updated only while the droid bay is active, but the badge counts
      // below are refreshed in every case.
      if (IsDroidBayActive())
      {
        // MAP PERCENTAGE COMPLETION
        UpdateCompletedMissions();
      }
      int currentNumberOfNotifications = Singleton<DordaTo>.Instance.missionsManager.GetCurrentMapCompletedActiveMissionsCount();
      ConfigureMissionsButton(currentNumberOfNotifications);
      ConfigureGoButtonNotifications(currentNumberOfNotifications);
    }

    private void InitCharacters()
    {
      if (IsDroidBayActive() && !disableCharacterIcons)
      {
        if (!Singleton<BlackBoard>.Instance.cameFromMap)
        {
          // Starts the coroutine by its method name; stopping first keeps at most one
          // UpdateCharacter running.
          StopCoroutine("UpdateCharacter");
          StartCoroutine("UpdateCharacter");
        }
      }
      else
      {
        if (disabledNow)
        {
          disableCharacterIcons = false;
          disabledNow = false;
        }
      }
    }

    #region Missions Popup

    public void ShowMissionPopup(bool isDelayed = false, List<string> missionsIdToShow = null, List<string> missionsIdToDisableEntryAnim = null)
    {
      // Returns silently when the window or its logic is missing, or when the logic is not a
      // DroidBayWindowLogic.
      if (Window == null)
      {
        return;
      }
      DroidBayWindowLogic droidWindowLogic = Window.WindowLogic as DroidBayWindowLogic;
      if (droidWindowLogic == null)
      {
        return;
      }

      droidWindowLogic.ShowMissionsPopup(isDelayed, missionsIdToShow, missionsIdToDisableEntryAnim);
    }

    public void HideMissionPopup(bool hideMissionsButtonAfterClose = false)
    {
      (Window.WindowLogic as DroidBayWindowLogic).CloseMissionsPopup(hideMissionsButtonAfterClose);
    }

    #endregion

    private void UpdateCompletedMissions()
    {
      // Does nothing until UpdateSelection has read a memory.
      if (currentMemoryData == null)
      {
        return;
      }
      bool chapterLocked = currentMemoryData.Locked;

      if (!chapterLocked)
      {

        float currentPercentage = 0;
        // The FSM returns the star ratio for the current memory, expected in 0 to 1 because it
        // feeds Image.fillAmount directly, which clamps to that range.
        currentPercentage += DroidBayFSM.Instance.GetPercentageOfStarsArchievedForCurrentMemory();

        if (mapPercentageText != null && mapPercentageTextNonRomanic != null)
        {
          if (Singleton<DordaTo>.Instance.localization.IsRomanic)
          {
            mapPercentageText.text = GetPercentageCompletedFormated(currentPercentage);
            mapPercentageText.gameObject.SetActive(true);
            mapPercentageTextNonRomanic.gameObject.SetActive(false);
          }
          else
          {
            mapPercentageTextNonRomanic.text = GetPercentageCompletedFormated(currentPercentage);
            mapPercentageTextNonRomanic.gameObject.SetActive(true);
            mapPercentageText.gameObject.SetActive(false);
          }
        }

        if (mapPercentageBarImage != null)
        {
          mapPercentageBarImage.gameObject.SetActive(true);
          mapPercentageBarImage.fillAmount = currentPercentage;
        }
      }
      else
      {
        if (mapPercentageText != null)
        {
          mapPercentageText.gameObject.SetActive(false);
        }
        if (mapPercentageTextNonRomanic != null)
        {
          mapPercentageTextNonRomanic.gameObject.SetActive(false);
        }
        if (mapPercentageBarImage != null)
        {
          mapPercentageBarImage.gameObject.SetActive(false);
        }
      }
    }

    private string GetPercentageCompletedFormated(float ratio)
    {
      // Mathf.RoundToInt rounds halves to the even integer: a ratio of 0.456 gives "46", and 0.125
      // gives 12.5, which becomes "12". The localized "percentage_completed" string must contain a
      // {0} placeholder.
      string formattedPercentage = Mathf.RoundToInt(ratio * 100).ToString();
      return string.Format(Singleton<DordaTo>.Instance.localization.Get("percentage_completed"), formattedPercentage);
    }

    private void UpdateCharactersMissions()
    {
      if (characterIconInfoContent != null)
      {
        characterIconInfoContent.gameObject.SetActive(true);
      }
      // Old icons are removed before the list is rebuilt; a null list from the missions manager
      // leaves the container visible but empty.
      ClearCharacterIconInfo();
      List<CharacterMissionsInfoData> currentMapCharactersInfo = Singleton<DordaTo>.Instance.missionsManager.GetCurrentMapCharactersInfoForChapter();
      if (currentMapCharactersInfo == null)
      {
        return;
      }
      for (int i = 0; i < currentMapCharactersInfo.Count; i++)
      {
        CharacterMissionsInfoData currentCharacterInfoData = currentMapCharactersInfo[i];

        GenerateCharacterIconInfo(currentCharacterInfoData);
      }
    }

    private void GenerateCharacterIconInfo(CharacterMissionsInfoData characterIconData)
    {
      if (characterIconData == null || characterIconInfoPrefab == null || characterIconInfoContent == null)
      {
        return;
      }

      GameObject instanceGO = Instantiate(characterIconInfoPrefab);
      // SetParent keeps world values by default, so the scale is reset to 1 afterwards to match
      // the container.
      instanceGO.transform.SetParent(characterIconInfoContent);
      instanceGO.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

      DroidBayCharacterMissionIconController droidBayCharacterMissionIconController = instanceGO.GetComponent<DroidBayCharacterMissionIconController>();
      if (droidBayCharacterMissionIconController == null)
      {
        // A prefab without the icon controller is discarded at once and never tracked in
        // charactersIconInfoInstances.
        Destroy(instanceGO);
        return;
      }
      droidBayCharacterMissionIconController.Configure(characterIconData);

      charactersIconInfoInstances.Add(instanceGO);
    }

    /// <summary>
    /// With clearData false the icons are only hidden and stay in the list, so a later clear or
    /// rebuild still removes them.
    /// </summary>
    public void HideCharacterIconsData(bool clearData = true)
    {
      if (clearData)
      {
        ClearCharacterIconInfo();
      }
      if (characterIconInfoContent != null)
      {
        characterIconInfoContent.gameObject.SetActive(false);
      }
    }

    private void ClearCharacterIconInfo()
    {
      if (charactersIconInfoInstances == null)
      {
        return;
      }
      for (int i = 0; i < charactersIconInfoInstances.Count; i++)
      {
        GameObject instanceGO = charactersIconInfoInstances[i];
        if (instanceGO == null)
        {
          continue;
        }
        // DestroyImmediate removes the icons within this call, so they are already gone when
        // UpdateCharactersMissions adds new ones in the same frame. Entries that Unity already
        // destroyed compare equal to null and are skipped.
        DestroyImmediate(instanceGO);
      }
      charactersIconInfoInstances.Clear();
    }

    #endregion

    /// <summary>
    /// True only when the droid bay FSM exists and no map FSM exists; IsMapActive is true only when
    /// both exist.
    /// </summary>
    private bool IsDroidBayActive()
    {
      bool isActive = false;
      if (DroidBayFSM.IsInstanceValid)
      {
        if (MapFSM.IsInstanceValid)
        {
          isActive = false;
        }
        else
        {
          isActive = true;
        }
      }
      else
      {
        isActive = false;
      }
      return isActive;
    }

    private bool IsMapActive()
    {
      bool isActive = false;
      if (DroidBayFSM.IsInstanceValid)
      {
        if (MapFSM.IsInstanceValid)
        {
          isActive = true;
        }
        else
        {
          isActive = false;
        }
      }
      else
      {
        isActive = false;
      }
      return isActive;
    }

    public void DisableTopButtons(object sender)
    {
      // The sender only appears in the log message, to show which caller toggled the buttons.
      Debug.Log("Droidbay Buttons disabled by " + sender);
      // Needs the missionButton that Start caches; unlike InteractableTopPanelButtons, this covers
      // the missions and back buttons and leaves the options button alone.
      missionButton.interactable = false;
      backButton.interactable = false;
      livesButton.interactable = false;
      gemsButton.interactable = false;
      memoryDiscButton.interactable = false;
    }

    public void EnableTopButtons(object sender)
    {
      Debug.Log("Droidbay Buttons enabled by " + sender);
      missionButton.interactable = true;
      backButton.interactable = true;
      livesButton.interactable = true;
      gemsButton.interactable = true;
      memoryDiscButton.interactable = true;
    }

    public void AlbumButtonClick()
    {
      Window popUp = Singleton<WindowManager>.Instance.GetActiveWindow(WindowId.MissionsPopup);
      // Closes the missions popup first, then queues navigation to the album popup until the
      // window manager is ready.
      HideMissionPopup();
      Singleton<WindowManager>.Instance.NavigateTo(WindowId.AlbumPopup, null, NavigationActionPriority.ExecuteWhenReady);
    }

    public void UpdateAlbumNotification()
    {
      int unlockedCharactersNotSeen = Singleton<DordaTo>.Instance.missionsManager.missionsDataController.GetNumberOfNotSeenUnlockedCharacters();
      // The badge shows the number of unlocked characters not yet seen and is hidden when that
      // number is zero.
      albumNotification.SetActive(unlockedCharactersNotSeen > 0);
      albumNotificationText.text = unlockedCharactersNotSeen.ToString();
    }
    /// <summary>
    /// Tracks the banner instances by promotion key, so the same promotion added twice creates only
    /// one banner; UpdateBanners waits until this dictionary has entries.
    /// </summary>
    private Dictionary<SwrvePromotionJson, GameObject> promotionsBannerGo;
    public void AddPromotionBanners(Dictionary<SwrvePromotionJson, GameObject> _promotions)
    {
      if (promotionsBannerGo == null)
      {
        promotionsBannerGo = new Dictionary<SwrvePromotionJson, GameObject>();
      }
      GameObject go;
      foreach (KeyValuePair<SwrvePromotionJson, GameObject> g in _promotions)
      {
        if (!promotionsBannerGo.ContainsKey(g.Key))
        {
          // Each banner is instantiated under the banner container. Its anchored position, size
          // and scale are then copied from the template so that it matches the template's layout.
          // The template must carry a PromotionConfigurator.
          go = Instantiate(g.Value, bannerTransform);
          (go.transform as RectTransform).anchoredPosition3D = (g.Value.transform as RectTransform).anchoredPosition3D;
          (go.transform as RectTransform).sizeDelta = (g.Value.transform as RectTransform).sizeDelta;
          (go.transform as RectTransform).localScale = (g.Value.transform as RectTransform).localScale;
          go.GetComponent<PromotionConfigurator>().InitComponent(g.Key);
          promotionsBannerGo.Add(g.Key, go);
        }
      }
    }

    public void RemoveAllPromotionsBanner()
    {
      // Walks the children from the end because Destroy is deferred; every child of the container
      // is removed, including any not tracked in the dictionary.
      for (int i = bannerTransform.childCount - 1; i >= 0; i--)
      {
        Destroy(bannerTransform.GetChild(i).gameObject);
      }
      if (promotionsBannerGo != null)
      {
        promotionsBannerGo.Clear();
      }
    }
    public void RemovePromotionBanner(SwrvePromotionJson _promotion)
    {
      if (promotionsBannerGo != null && promotionsBannerGo.ContainsKey(_promotion))
      {
        // Unlike RemoveAllPromotionsBanner, this destroys at once, so the banner disappears within
        // this call.
        DestroyImmediate(promotionsBannerGo[_promotion]);
        promotionsBannerGo.Remove(_promotion);
      }
    }
    /// <summary>
    /// Tracks the promotion button instances by key, mirroring the banner dictionary; the templates
    /// placed under promotionButtonTransform need an InfoConfigurator instead.
    /// </summary>
    private Dictionary<SwrvePromotionJson, GameObject> promotionsButtonGo;
    public void AddPromotionButton(Dictionary<SwrvePromotionJson, GameObject> _promotions)
    {
      if (promotionsButtonGo == null)
      {
        promotionsButtonGo = new Dictionary<SwrvePromotionJson, GameObject>();
      }
      GameObject go;
      foreach (KeyValuePair<SwrvePromotionJson, GameObject> g in _promotions)
      {
        if (!promotionsButtonGo.ContainsKey(g.Key))
        {
          go = Instantiate(g.Value, promotionButtonTransform);
          (go.transform as RectTransform).anchoredPosition3D = (g.Value.transform as RectTransform).anchoredPosition3D;
          (go.transform as RectTransform).sizeDelta = (g.Value.transform as RectTransform).sizeDelta;
          (go.transform as RectTransform).localScale = (g.Value.transform as RectTransform).localScale;
          go.GetComponent<InfoConfigurator>().InitComponent(g.Key);
          promotionsButtonGo.Add(g.Key, go);
        }
      }
    }

    public void RemoveAllPromotionsButton()
    {
      // Destroys every child of the button container from the end and clears the tracking
      // dictionary, so the same promotions can be added again later.
      for (int i = promotionButtonTransform.childCount - 1; i >= 0; i--)
      {
        Destroy(promotionButtonTransform.GetChild(i).gameObject);
      }
      if (promotionsButtonGo != null)
      {
        promotionsButtonGo.Clear();
      }
    }
  }
}
