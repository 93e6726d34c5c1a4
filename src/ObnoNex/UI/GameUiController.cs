/*
 * Drives the match-3 game HUD. It ties the board logic's static events to UI reactions: the
 * remaining-move labels, the score counter and progress bar, the goal frames and the power-up
 * buttons and glows. It also sends end-of-game outcomes to popups through the WindowManager. Awake
 * gathers sibling components and opens the game window; InitComponent must then be called to hook
 * board events, start score polling, pick the goal layout and set up power-ups, and OnDestroy
 * removes those hooks. Win, lose and free-fall handlers share the haveWon and
 * alreadyShowingEndPanel flags so that only one end popup is requested, and a win popup waits
 * until the WindowManager is ready.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.blackBoard;
using ObnoNex.Game.Match3Engine.GameFlow;
using ObnoNex.Game.Match3Engine.LevelControllers;

namespace ObnoNex.UI
{
    // Components neccessaries to work with the GameUI.
    [RequireComponent(typeof(ScoreSpawner))]
	[RequireComponent(typeof(GameUiAudioLibrary))]

    public class GameUiController : MonoBehaviour
    {
        #region Constants

        /// <summary>
        /// Trigger names sent to entries of powerUpsSelectedAnimators by PlayPowerUpGlowAnimation
        /// and StopPowerUpGlowAnimation. They need matching trigger parameters on those animator
        /// controllers for the glow to change.
        /// </summary>
        private const string POWER_UPS_GLOW_ANIMATOR_TRIGGER = "Glow";
        private const string POWER_UPS_DISABLE_GLOW_ANIMATOR_TRIGGER = "DisableGlow";

        #endregion

        #region Variables

        /// <summary>
        /// Camera using by the non-ingame elements
        /// </summary>
        [Header("References")]
        public Camera uiCamera;
        /// <summary>
        /// Parent of the board win condition UI Panels
        /// </summary>
        public Transform UIPanelsFather;
        /// <summary>
        /// Bottom HUD Container GameObject
        /// </summary>
        public GameObject bottomContainer;

        /// <summary>
        /// HUD Container GameObject, it contains things like playButton or remainingMoves
        /// </summary>
        public GameObject pausebuttonContainer;

        /// <summary>
        /// Initialised at the end of InitComponent, after every board event has been hooked.
        /// </summary>
        public InBoardMessageController inBoardMessageController;

        /// <summary>
        /// Root HUD animator. DoShowGameUI, CancelShowGameUI and DoHideGameUI drive it through the
        /// Enter bool, the QuickEnter and Exit triggers, and a direct jump to the Out state.
        /// </summary>
        public Animator gameUiAnimator;

        #region UI Label & Bars

        /// <summary>
        /// UI TextMeshProUGUI for remaining turns
        /// </summary>
        [Space (5f)]
        [Header("UI labels and bars")]
        public TMPro.TextMeshProUGUI remainingMoves;
        /// <summary>
        /// Shown instead of remainingMoves once five or fewer moves remain. Both labels get the
        /// same value on every move, so switching between them never shows a stale number.
        /// </summary>
        public TMPro.TextMeshProUGUI remainingMovesRed;

        /// <summary>
        /// Text using to show the level number.
        /// </summary>
        public LocalizeNonRomanicSelector levelText;
        #endregion

        /// <summary>
        /// GetCollectTypeConfig searches these for the entry whose goalNum equals the counted
        /// number of goals. The first match supplies the score label, progress bar, goal frame
        /// prefab and anchors for a collect layout.
        /// </summary>
        [Space(5f)]
        [Header("Collect")]
        /// <summary>
        /// It contains all the porperties that depends of the goal type
        /// </summary>
        public CollectTypeConfig[] collectTypesConfig;

        #region Turns
        /// <summary>
        /// Turns indicator in the top of the black percentage panel
        /// </summary>
        [Space(5f)]
		[Header("Turns")]
		public GameObject turnsIndicator;
        /// <summary>
        /// The time that the icon animation waits before start the next animation
        /// </summary>
        public float animTimeForEachTurnAded;
        #endregion
        
		#region UI counter Panels
        /// <summary>
        /// Prefab that contains the win contition UI panel using at the begin of the game.
        /// </summary>
        [Space(5f)]
        [Header("UI Counter panels")]
		public GameObject UICounterPanelPrefab;
        /// <summary>
        /// Instantiated once for each SequenceWinCondition by CreateAndInitializeSequenceWinCondUI,
        /// and placed in the next free goal frame anchor.
        /// </summary>
        public GameObject SequenceUIPanelPrefab;
        /// <summary>
        /// A scene panel that is reused, not instantiated. A battle-mode win condition activates it
        /// and initialises it with both player keys and the current tiles to reach.
        /// </summary>
        public VersusGoalFrameUI VersusUIPanel;
        /// <summary>
        /// List of anchors where you can put a UICounter Panel
        /// </summary>
		public Transform[] characterUiAnchors;
		
		#endregion

		#region droid powerUp on UI
        /// <summary>
        /// Gameobject that contains the animation of the droid that plays when you use a powerup
        /// </summary>
		[Space(5f)]
        [Header("DroidPowerUp")]
        public Transform droidPowerUpTransform;
		#endregion

		#region Power Ups
        /// <summary>
        /// List of Power Ups Gamobjects that contains all the eviroment to be displayed on the UI
        /// </summary>
        public GameObject[] powerUpsGameObjects;

        /// <summary>
        /// Power Ups Animators to play when selected/unselected
        /// </summary>
        public Animator[] powerUpsSelectedAnimators;

        /// <summary>
        /// Power Ups Animators to play when selected/unselected
        /// </summary>
        public TMPro.TextMeshProUGUI[] powerUpsSelectedTexts;

        /// <summary>
        /// Power Ups Cancel Button.
        /// </summary>
        public Button powerUpsCancelButton;

        /// <summary>
        /// PowerUps Popup controller.
        /// </summary>
        public PowerUpPopUpController powerUpPopUpController;
        #endregion

        /// <summary>
        /// If the component is initialized
        /// </summary>
        public bool isReady = false;

        /// <summary>
        /// Config to determine how much time the game is going to wait to show the endpanel after you lose the game.
        /// </summary>
        [Space(5f)]
        [Header("Settings")]
        public float timeToShowSoftLose = 2f;

        /// <summary>
        /// Fetched from the same GameObject in Awake. Its state changes are watched until the idle
        /// state is reached, and then OnGameUIPanelShowed fires.
        /// </summary>
        [HideInInspector]
        public AnimatorObserver uiAnimatorObserver;

        #endregion

        #region Events
        /// <summary>
        /// Raised at the end of Awake, after the WindowManager has been told to show the game
        /// window.
        /// </summary>
        public static event System.Action OnGameUiLoaded;
        /// <summary>
        /// Raised near the end of InitComponent, just before isReady is set.
        /// </summary>
        public static event System.Action OnSWUiInitialized;
        /// <summary>
        /// Raised by UpdateTurnsAnimated with the number of turns added, unless the game is already
        /// won.
        /// </summary>
        public static event System.Action<int> OnUiTurnsNeedRefresh;
        /// <summary>
        /// Raised the first time the UI animator reports animatorIdleState, because the handler
        /// then removes itself.
        /// </summary>
        public static event System.Action OnGameUIPanelShowed;
        /// <summary>
        /// Raised when the moves counter switches to its red last-turns label.
        /// </summary>
        public static event System.Action OnSetAsLastTurns;

        #endregion

        #region Damn Shitty protected and private vars
        /// <summary>
        /// Cast from Match3Manager.WinConditions in InitializeMultipleWinCondition. SetGoalType and
        /// UpdateProgressBar depend on it having been assigned there first.
        /// </summary>
        protected MultipleWinConditions multipleWinConditions;

        /// <summary>
        /// Current list where theare all the curren win conditions.
        /// </summary>
        protected List<AbstractWinCondition> currentWinConditions;

        /// <summary>
        /// Score actual using to display on the UI
        /// </summary>
        protected int actualScore;

        /// <summary>
        /// Score using to add to the UI. CounterTweener use this score to do the animation to the actualScore
        /// </summary>
        protected int currentScore;

        /// <summary>
        /// Stops a second end popup from being requested. It is set by a win request or a soft-lose
        /// request, and cleared only when a reached lose condition is solved.
        /// </summary>
        protected bool alreadyShowingEndPanel = false;

        /// <summary>
        /// The score value the ScoreUpdater loop last drew into the progress bar. It is compared on
        /// every tick so that unchanged scores skip the redraw.
        /// </summary>
        private float latestScore;

        /// <summary>
        /// If you have won the game and doesnt have more moves, now you can go for the panel
        /// </summary>
        private bool haveWon;

        /// <summary>
        /// Decided once by SetGoalType. Goal frames are created only when it is COLLECT.
        /// </summary>
        GoalType goalType;
        /// <summary>
        /// Latches the first time the score reaches the target, so WaitForCounterToUpdateToChange
        /// starts at most once per controller.
        /// </summary>
        bool hasReachedScore;
        /// <summary>
        /// Counts DisablePowerUpsInput calls that have not yet been matched by EnablePowerUpsInput.
        /// Input comes back only when the count drops to zero.
        /// </summary>
        int powerUpsInputLock = 0;
        Image progressBar;
        CounterTweener scoreLabel;
        private WaitForSeconds waitForSecondsProgressBar;
        /// <summary>
        /// Moves shown on the previous update. It starts at int.MaxValue so the first update counts
        /// as coming from above five.
        /// </summary>
        int movesLeftLastTime = int.MaxValue;
        /// <summary>
        /// The wanted score visibility. It is kept even before goalScore exists, so that
        /// SetGoalType can apply it later.
        /// </summary>
        bool mustShowScore = true;
        /// <summary>
        /// Indexes of power-ups that are glowing now. The use-count listener is added when a glow
        /// with a positive quantity leaves this list with exactly one entry, and removed when the
        /// list becomes empty.
        /// </summary>
        List<int> powerUpGlowing = new List<int>();

        /// <summary>
        /// Set together with specificTileToUIOverride by OverrideSpecificTileToUI. While it is on,
        /// every new goal frame has all its animBulkDurations replaced.
        /// </summary>
        private bool isOverrideSendSpecificTileToUIData;
        private TravelToUISpeeds specificTileToUIOverride;
        /// <summary>
        /// Goal frames grouped by win condition. The length of a condition's list picks the
        /// thumbnail for its next frame and tells whether a sequential goal already has a frame.
        /// ClearGoalFrames does not empty it.
        /// </summary>
        private Dictionary<AbstractWinCondition, List<GameObject>> goalFramesByWinConditionDict = new Dictionary<AbstractWinCondition, List<GameObject>>();

        /// <summary>
        /// Set when a win popup was wanted while the WindowManager was not ready or had a popup
        /// open. WindowManagerStateChanged uses it once the manager reports ready.
        /// </summary>
        private bool waitingForWindowManagerToBeReadyToShowWinPopup;
        /// <summary>
        /// Copied from the matching CollectTypeConfig. Frames beyond the anchor count are still
        /// instantiated but are never parented to an anchor.
        /// </summary>
        private GameObject appliedGoalPrefab;
        private List<Transform> appliedGoalFrameAnchors;

        /// <summary>
        /// Set at the end of Awake and read through IsInitialized. It is separate from isReady,
        /// which InitComponent sets.
        /// </summary>
        protected bool initialized = false;

        private GameUIScoreGamoObject goalScore;
        /// <summary>
        /// Full animator state path that HandleAnimatorObserverChangeState compares against to
        /// detect that the entry animation has finished.
        /// </summary>
        public string animatorIdleState = "Base Layer.UI_Idle";
        #endregion

        #region Properties
        public ScoreSpawner scoreSpawner
        {
            get;
            set;
        }

        public GameUiAudioLibrary audioLibrary
        {
            get;
            set;
        }

        public bool turnsPanelIsLocked
        {
            get;
            set;
        }

		/// <summary>
		/// It contains all the objects that represents the progress of the gameplay
		/// </summary>
		public List<GameObject> goalFrames
		{
			get;
			set;
		}

		/// <summary>
		/// Any goalsGameObjects
		/// </summary>
		public List<GameObject> goalsGameObjects
		{
			get;
			set;
		}

		public bool avoidWinPopup
		{
			get;
			set;
		}

        public bool IsInitialized { get { return initialized; } }

        public List<AbstractWinCondition> CurrentWinConditions { get { return currentWinConditions; } }
        #endregion

        #region Mono Architecture

        /// <summary>
        /// Caches components and collections first, because later calls use them without null
        /// checks. If the WindowManager is not yet initialised, it is initialised on the game
        /// window; otherwise it navigates there. A missing observer or a missing WindowManager is
        /// only logged.
        /// </summary>
        void Awake()
        {
			// One instance is shared by every ScoreUpdater tick, so the 0.1 second wait allocates
			// nothing inside the loop.
			waitForSecondsProgressBar = new WaitForSeconds(0.1f);
            currentWinConditions = new List<AbstractWinCondition>();
            goalFrames = new List<GameObject>();
            goalsGameObjects = new List<GameObject>();
            scoreSpawner = GetComponent<ScoreSpawner>();
            audioLibrary = GetComponent<GameUiAudioLibrary>();
            uiAnimatorObserver = GetComponent<AnimatorObserver>();
            if(uiAnimatorObserver == null)
            {
                Debug.LogError("[GameUiController] - Awake: Unable to get the AnimatorObserver");
            }
            else
            {
                // Stays subscribed until the idle state is seen; the handler then unsubscribes
                // itself.
                uiAnimatorObserver.OnStateChange.AddListener(HandleAnimatorObserverChangeState);
            }

            if(WindowManager.Instance == null)
            {
                Debug.LogError("[GameUiController] - Awake: WindowManager.Instance is NULL");
            }
            else
            {
                if (!WindowManager.Instance.Initialized)
                {
                    WindowManager.Instance.Init(WindowId.GameMain, new Vector3(0, 10000, 0), null);
                }
                else
                {
                    WindowManager.Instance.NavigateTo(WindowId.GameMain);
                }
            }

            // Marked done even when the observer or the WindowManager was missing, since those
            // cases only log an error.
            initialized = true;

            if(OnGameUiLoaded != null)
            {
                OnGameUiLoaded();
            }
        }
        #endregion

        #region Initialization

        /// <summary>
        /// Must run after Awake, once Match3Manager has its board logic. Without that logic the
        /// component disables itself and hooks nothing. The order inside matters: win conditions
        /// are read before SetGoalType counts them, and the goal layout is chosen before board
        /// events can ask for goal frames.
        /// </summary>
        public void InitComponent()
		{
            if (Singleton<Match3Manager>.Instance.logic == null)
            {
                Debug.LogError("[ERROR] No Match3Board found. This component will be disabled");
                enabled = false;
                return;
            }
            
            turnsPanelIsLocked = false;

            // Registers plain bool-returning callbacks that the game logic invokes at its own
            // points in the flow.
            SWGame.Instance.Logic.AddActionBeforeFreeFall(ShowFinishPanelBeforeFreeFall);
            SWGame.Instance.Logic.AddActionLoseConditionReached(DelayedShowSoftLosePanel);
			// Polls the score every 0.1 seconds for the controller's lifetime. OnDestroy stops it
			// with StopAllCoroutines.
			StartCoroutine(ScoreUpdater());

            // Relies on the lose condition being a LoseMoves; any other type makes this cast
            // throw.
            remainingMoves.text = ((LoseMoves)Singleton<Match3Manager>.Instance.LoseCondition).RemainingMoves.ToString();

            if(levelText != null)
            {
                // The displayed number is LevelNumber plus LevelNumberToStart from the blackboard;
                // for example, 4 plus 1 shows level 5.
                levelText.text = Singleton<DordaTo>.Instance.localization.GetFormatted("level", Singleton<BlackBoard>.Instance.LevelNumber + Singleton<BlackBoard>.Instance.LevelNumberToStart);
            }

            InitializeMultipleWinCondition();
            SetGoalType();

            // Only power-ups on active children are initialised, because GetComponentsInChildren
            // is called without includeInactive.
            InitializePowerUps();

            // Board events
            Match3Logic.OnLoseGame += HandleOnLoseGame;
            Match3Logic.OnTryToWinGame += HandleOnTryToWinGame;
            Match3Logic.OnWinGame += HandleOnWinGame;
            Match3Logic.OnLoseConditionReached += HandleOnLoseConditionReached;
            Match3Logic.OnLoseConditionReachedSolved += HandleOnLoseConditionReachedSolved;
            Match3Logic.OnShowObjectivePanel += HandleOnShowObjectiveMatch3Engine;

            Match3Logic.OnFreeFallFinished += HandleOnFreeFallFinished;
            ScoreSystem.OnScoreUpdated += HandleOnScoreUpdated;
            AbstractWinCondition.OnNewStarReached += HandleOnNewStarReached;

            Match3Logic.OnEndBoard += HandleOnEndBoard;
            Match3Logic.OnShowBoard += HandleOnShowBoard;
            AbstractWinCondition.OnCreateAndInitializeGoalInfo += HandleOnCreateAndInitializeGoalInfo;
            BoardShuffleController.OnBoardShuffleFailed += HandleOnBoardShuffleFailed;
            // The same handler that refreshes turns also receives the turn count from finished
            // pipe effects.
            PipeEffect.OnPipeEffectFinished += UpdateTurnsAnimated;

            inBoardMessageController.InitComponent();

            if(OnSWUiInitialized != null)
            {
                OnSWUiInitialized();
            }

			isReady = true;
		}

        #endregion

        #region OnEnable y OnDisable

        private void OnEnable()
        {
            if(WindowManager.IsInstanceValid) // needed to avoid "Try to get WindowManager.Instance during the destruction"
            {
                // This subscription follows the component's enabled state, so a deferred win popup
                // can only appear while this controller is enabled.
                WindowManager.Instance.OnStateChanged += WindowManagerStateChanged;
            }

        }

        private void OnDisable()
        {
            if (WindowManager.IsInstanceValid)
            {
                WindowManager.Instance.OnStateChanged -= WindowManagerStateChanged;
            }
        }

        #endregion

        #region OnDestroy
        void OnDestroy()
        {
            // HandleOnEndBoard also removes the move handler for each board. This covers a board
            // that is still active when the object is destroyed.
            if (Match3Manager.IsInstanceValid && Singleton<Match3Manager>.Instance.LoseCondition != null)
			{
				((LoseMoves)Singleton<Match3Manager>.Instance.LoseCondition).OnMoveSetted -= HandleOnMoveSetted;
			}
            // Resets the static power-up input flag, so locks taken during this scene do not carry
            // over.
            ResetPowerUpsInput(this);
            // Board events
            Match3Logic.OnLoseGame-= HandleOnLoseGame;
			Match3Logic.OnTryToWinGame -= HandleOnTryToWinGame;
			Match3Logic.OnWinGame-= HandleOnWinGame;
			Match3Logic.OnLoseConditionReached -= HandleOnLoseConditionReached;
            Match3Logic.OnLoseConditionReachedSolved -= HandleOnLoseConditionReachedSolved;
            Match3Logic.OnShowObjectivePanel -= HandleOnShowObjectiveMatch3Engine;

            ScoreSystem.OnScoreUpdated -= HandleOnScoreUpdated;
            AbstractWinCondition.OnNewStarReached -= HandleOnNewStarReached;
			Match3Logic.OnFreeFallFinished -= HandleOnFreeFallFinished;

			Match3Logic.OnEndBoard -= HandleOnEndBoard;
			Match3Logic.OnShowBoard -= HandleOnShowBoard;
			AbstractWinCondition.OnCreateAndInitializeGoalInfo -= HandleOnCreateAndInitializeGoalInfo;
			BoardShuffleController.OnBoardShuffleFailed -= HandleOnBoardShuffleFailed;
			PipeEffect.OnPipeEffectFinished -= UpdateTurnsAnimated;

            if (uiAnimatorObserver != null)
            {
                uiAnimatorObserver.OnStateChange.RemoveListener(HandleAnimatorObserverChangeState); 
            }
            
            // Only glow handling adds this handler; removing a C# event handler that was never
            // added has no effect.
            PowerUps.Abstract.CommonPowerUp.OnUsesCounterUpdated -= HandleOnUsesCounterUpdated;
            
            StopAllCoroutines();
        }
        #endregion

        #region Handle Events

        private void HandleOnBoardShuffleFailed()
        {
            // Queued with ExecuteWhenReady, so the no-matches dialog waits until the WindowManager
            // can take it.
            WindowManager.Instance.NavigateTo(WindowId.DialogPopup, new WindowViewConfiguration(WindowContext.Dialog_NoPossibleMatchedFound, new List<object>()), NavigationActionPriority.ExecuteWhenReady);
        }

        /// <summary>
        /// Runs when a board appears. It draws the progress bar, starts listening to that board's
        /// move changes, and then tells Match3Manager the level UI is ready.
        /// </summary>
        private void HandleOnShowBoard(float delayedTime, float durationTime)
        {

            UpdateProgressBar();
            ((LoseMoves)Singleton<Match3Manager>.Instance.ActiveBoard.loseCondition).OnMoveSetted += HandleOnMoveSetted;
            Singleton<Match3Manager>.Instance.LaunchOnLevelUIInitialized();
        }

        /// <summary>
        /// Pairs with HandleOnShowBoard: it stops move updates for the finished board and destroys
        /// its goal frames.
        /// </summary>
        private void HandleOnEndBoard()
        {
            ((LoseMoves)Singleton<Match3Manager>.Instance.ActiveBoard.loseCondition).OnMoveSetted -= HandleOnMoveSetted;
            ClearGoalFrames();
        }

        /// <summary>
        /// Acts only after a win, once cascades have settled. It either opens the win popup or,
        /// when avoidWinPopup is set, leaves for the droid bay. If the WindowManager is not ready
        /// or a popup is open, the request is parked and WindowManagerStateChanged completes it
        /// later.
        /// </summary>
        public void HandleOnFreeFallFinished()
		{
            if (haveWon)
			{
                if (!avoidWinPopup)
                {
    				if (!alreadyShowingEndPanel)
    				{
    					alreadyShowingEndPanel = true;

                        if (WindowManager.Instance.IsReady && WindowManager.Instance.CurrentPopup == null)
                        {
                            WindowManager.Instance.NavigateTo(WindowId.WinPopup);
                        }
                        else
                        {
                            waitingForWindowManagerToBeReadyToShowWinPopup = true;
                        }
    				}
                    else
					{
						// A repeated end-panel request while one is pending is only logged.
						Debug.LogError("Alguien ha intentado lanzar un Win/Lose Panel cuando ya se habia solicitado un Win/Lose Panel");
					}
				}
				else
				{
					ObnoNex.Utils.RenneZoUtils.Instance.GoToDroidBayFromGame();
				}
			}
		}

        private void HandleOnLoseGame()
        {
            haveWon = false;
        }

        private void HandleOnTryToWinGame()
        {
            DeactivateAllPowerUps();
        }

        /// <summary>
        /// Sets the flag that HandleOnFreeFallFinished waits for, and switches back to the normal
        /// moves label in case the red one was showing.
        /// </summary>
        public void HandleOnWinGame()
        {
            haveWon = true;
            SetTurnCounterAsNormal();
        }


        /// <summary>
        /// Power-up buttons stay off until HandleOnLoseConditionReachedSolved turns them back on.
        /// </summary>
        private void HandleOnLoseConditionReached()
        {
            DeactivateAllPowerUps();
        }

        /// <summary>
        /// Solving a reached lose condition reopens the end-panel guard and re-enables the power-up
        /// buttons.
        /// </summary>
        private void HandleOnLoseConditionReachedSolved()
        {
            alreadyShowingEndPanel = false;
            ActivateAllPowerUps();
        }

        private void HandleOnShowObjectiveMatch3Engine()
        {
            WindowManager.Instance.NavigateTo(WindowId.ObjectivePopup);
        }

        /// <summary>
        /// Sends the live score to the counter tween, and does nothing when the collect config
        /// supplied no score label. The first time the score meets the target, a coroutine sends
        /// the score again once the tween has caught up. For example, with a target of 1000 and a
        /// jump to 1200, the label animates, and when its counter passes 1000 the coroutine sets it
        /// to the current score.
        /// </summary>
        void HandleOnScoreUpdated()
        {
            if(scoreLabel == null)
            {
                return;
            }
            // Relies on WinConditions being an SWMultipleWinCondition.
            int targetScore = ((SWMultipleWinCondition)Singleton<Match3Manager>.Instance.WinConditions).targetScore;
            actualScore = Singleton<Match3Manager>.Instance.scoreSystem.Score;
            if (actualScore >= targetScore && !hasReachedScore) {
                StartCoroutine(WaitForCounterToUpdateToChange(targetScore));
                hasReachedScore = true;
            }
            scoreLabel.SetCounter(actualScore);
        }

        /// <summary>
        /// Checks every frame until the animated counter reaches the target, then sets the counter
        /// to the latest score so it settles on the live value.
        /// </summary>
        IEnumerator WaitForCounterToUpdateToChange(int _targetScore)
        {
            while(scoreLabel.currentCounter < _targetScore)
            {
                yield return null;
            }
            actualScore = Singleton<Match3Manager>.Instance.scoreSystem.Score;
            scoreLabel.SetCounter(actualScore);
            yield return null;
        }

        private void HandleOnNewStarReached(int count)
        {
        }

        /// <summary>
        /// Writes the remaining moves into both labels. It switches to the red label only when the
        /// count goes from above five to five or fewer outside free fall. For example, 6 then 5
        /// switches, while a later 4 does not, because movesLeftLastTime is then 5. A drop to five
        /// during free fall is not switched later unless the count first rises above five again.
        /// </summary>
        void HandleOnMoveSetted()
        {
            remainingMoves.text = ((LoseMoves)Singleton<Match3Manager>.Instance.LoseCondition).RemainingMoves.ToString();
            remainingMovesRed.text = ((LoseMoves)Singleton<Match3Manager>.Instance.LoseCondition).RemainingMoves.ToString();
            if(((LoseMoves)Singleton<Match3Manager>.Instance.LoseCondition).RemainingMoves<=5 &&
                Singleton<Match3Manager>.Instance.logic.fsm.GetCurrentState() != Singleton<Match3Manager>.Instance.logic.freeFallState 
                && movesLeftLastTime > 5 )
            {
                SetTurnCounterAsLastTurns();
            }
            movesLeftLastTime = ((LoseMoves)Singleton<Match3Manager>.Instance.LoseCondition).RemainingMoves;
        }

        /// <summary>
        /// Builds the goal UI for one win condition based on its type. Sequence conditions get a
        /// sequence panel, sequential collect goals get one frame per tile pair, and battle mode
        /// uses the versus panel. Any other condition gets one frame whose thumbnail index is the
        /// number of frames already made for that condition.
        /// </summary>
        private void HandleOnCreateAndInitializeGoalInfo(AbstractWinCondition winCond, string text, bool usesSendSpecific, DestroyTilesPair _tilePair)
        {
            if(winCond is SequenceWinCondition)
            {
                CreateAndInitializeSequenceWinCondUI();
            }
            else if (winCond is WinCollectTilesSequential)
            {
                int extraCount = 0;
                foreach (var item in (winCond as WinCollectTilesSequential).destroyTiles)
                {
                    // Only the first pair shows its remaining count; for example, a number of 10
                    // with current 3 shows 7. Later pairs show a question mark.
                    CreateAndInitializeGoalFrame(winCond, item.specificTileThumbnail, extraCount == 0 ? ((item.number-item.current)).ToString() : "?", true, item);
                    extraCount++;
                }
            }
            else if(winCond is SWBattleModeWinCondition)
            {
                VersusUIPanel.gameObject.SetActive(true);
                var winCondBattle = winCond as SWBattleModeWinCondition;
                string[] playersKeys = { winCondBattle.player01Key, winCondBattle.player02Key };
                VersusUIPanel.InitComponent(playersKeys, winCondBattle.GetCurrentTilesToReach());
                goalsGameObjects.Add(VersusUIPanel.gameObject);
            }
            else
            {
                int amountOfElements = 0;
                List<GameObject> frames;
                // The first frame for a condition uses thumbnail 0, the second uses 1, and so on.
                if (goalFramesByWinConditionDict.TryGetValue(winCond, out frames))
                {
                    amountOfElements = frames.Count;
                }
                CreateAndInitializeGoalFrame(winCond, winCond.GetThumbnail(amountOfElements), text, usesSendSpecific, _tilePair);
            }
        }

        #endregion

        #region Initialize Power UPs
        /// <summary>
        /// Each power-up found under this object is initialised once, when InitComponent runs.
        /// </summary>
        private void InitializePowerUps()
		{
			PowerUps.Abstract.AbstractPowerUp[] components = GetComponentsInChildren<PowerUps.Abstract.AbstractPowerUp>();

			foreach(PowerUps.Abstract.AbstractPowerUp powerUp in components)
			{
				powerUp.InitComponent();
			}
		}
		#endregion

        #region Game UI StateMachine

        /// <summary>
        /// Re-runs the status check and the use refresh on each power-up found under this object.
        /// </summary>
        public void CheckPowerUpStatus()
        {
			PowerUps.Abstract.AbstractPowerUp[] components = GetComponentsInChildren<PowerUps.Abstract.AbstractPowerUp>();

			foreach(PowerUps.Abstract.AbstractPowerUp powerUp in components)
			{
				powerUp.CheckPowerUpStatus();
				powerUp.UpdateUses();
			}
        }

        /// <summary>
        /// Clears Enter. With force, it also jumps the animator straight to the Out state instead
        /// of waiting for a transition.
        /// </summary>
        public void CancelShowGameUI(bool force = true)
        {
            gameUiAnimator.SetBool("Enter", false);
            if(force)
            {
                gameUiAnimator.Play("Out");
            }
        }
         
        /// <summary>
        /// quickEntry fires the QuickEnter trigger; otherwise Enter is held true until a cancel or
        /// a hide clears it.
        /// </summary>
        public void DoShowGameUI (bool quickEntry = false)
        {
            if(quickEntry)
            {
                gameUiAnimator.SetTrigger("QuickEnter");
                
            }
            else
            {
                gameUiAnimator.SetBool("Enter", true);
            }
        }

        /// <summary>
        /// Clears Enter without forcing Out, then fires Exit so the animator leaves through its own
        /// transitions.
        /// </summary>
        public void DoHideGameUI()
        {
            CancelShowGameUI(false);
            gameUiAnimator.SetTrigger("Exit");
        }
        #endregion
        
        #region New GameUI Goal FastFixSolutionStuff

        /// <summary>
        /// Picks VERSUS for a single battle-mode condition and COLLECT for more than one condition;
        /// a single condition of any other type leaves goalType as it was. For COLLECT, it counts
        /// goal slots to choose a CollectTypeConfig and applies that config's score label, progress
        /// bar, frame prefab and anchors. For example, a WinCollectTiles with three tile pairs plus
        /// one sequential goal gives 4 slots. If no config matches, nothing is applied.
        /// </summary>
        private void SetGoalType()
        {
            if(multipleWinConditions.GetWinConditions().Length == 1)
            {
                
                if((multipleWinConditions.GetWinConditions()[0] as SWBattleModeWinCondition) != null)
                {
                    goalType = GoalType.VERSUS;
                }
            }
            else
            {
                goalType = GoalType.COLLECT;
            }

            if(goalType == GoalType.COLLECT)
            {
                int goalNum = 0;
                foreach (var temp in multipleWinConditions.GetWinConditions())
                {
                    // A sequential collect goal counts as one slot, however many tile pairs it
                    // holds.
                    if (temp is WinCollectTilesSequential)
                    {
                        goalNum++;
                    }
                    else if (temp is WinCollectTiles)
                    {
                        goalNum += ((WinCollectTiles)temp).destroyTiles.Length;
                    }
                    else if (temp is WinDestroyTiles)
                    {
                        goalNum += ((WinDestroyTiles)temp).destroyTiles.Length;
                    }
                    else
                    {
                        goalNum += 1;
                    }
                }
                CollectTypeConfig typeConfig = GetCollectTypeConfig(goalNum);
                if(typeConfig == null)
                {
                    return;
                }

                CounterTweener counterTweener   = typeConfig.scoreLabel;
                GameObject _progressBarGameObject      = typeConfig.progressBarGameObject;
                Image _progressBarImage         = typeConfig.progressBarImage;
                GameObject _goalFramePrefab     = typeConfig.goalFramePrefab;
                List<Transform> _goalFrameAnchors    = typeConfig.goalFrameAnchors;
                if (_progressBarGameObject != null)
                {
                    _progressBarGameObject.SetActive(true);
                }
                if (counterTweener != null)
                {
                    scoreLabel = counterTweener;
                }
                if (_progressBarImage != null)
                {
                    progressBar = _progressBarImage;
                }
                if (_goalFramePrefab != null)
                {
                    appliedGoalPrefab = _goalFramePrefab;
                }
                if (_goalFrameAnchors != null)
                {
                    appliedGoalFrameAnchors = _goalFrameAnchors;
                    if (appliedGoalFrameAnchors != null)
                    {
                        if (appliedGoalFrameAnchors.Count > 0)
                        {
                            // Activates the container that holds the anchors, found as the first
                            // anchor's parent.
                            appliedGoalFrameAnchors[0].parent.gameObject.SetActive(true);
                        }
                    }
                }
                // Relies on the config's progress bar object carrying a GameUIScoreGamoObject. The
                // stored mustShowScore is applied so that an earlier ShowScoreContainer call still
                // takes effect.
                goalScore = typeConfig.progressBarGameObject.GetComponent<GameUIScoreGamoObject>();
                goalScore.SetScoreGOVisible(mustShowScore);
            }

        }

        /// <summary>
        /// Can be called before or after SetGoalType; the value is kept and applied once goalScore
        /// exists.
        /// </summary>
        public void ShowScoreContainer(bool visible)
        {
            mustShowScore = visible;
            if (goalScore != null) {
                goalScore.SetScoreGOVisible(mustShowScore);
            }
        }

        /// <summary>
        /// Linear search that returns the first entry whose goalNum matches. It returns null when
        /// nothing matches or the array is unset.
        /// </summary>
        private CollectTypeConfig GetCollectTypeConfig(int goalNum)
        {
            if(collectTypesConfig == null)
            {
                return null;
            }
            for (int i = 0; i < collectTypesConfig.Length; i++)
            {
                if(collectTypesConfig[i].goalNum == goalNum)
                {
                    return collectTypesConfig[i];
                }
            }

            return null;
        }
        #endregion

        #region Management of Anchors and UICounter components

        /// <summary>
        /// An anchor counts as free when it has no children. The first free one in array order is
        /// returned, or null with an error log.
        /// </summary>
        public Transform GetAnchorAvailable()
        {
            for (int i = 0; i < characterUiAnchors.Length; i++)
            {
                if (characterUiAnchors[i].childCount == 0)
                {
                    return characterUiAnchors[i];
                }
            }
            Debug.LogError("No UIPanels anchors left, returning null");

            return null;
        }
        /// <summary>
        /// The panel is parented under UIPanelsFather and its local scale is then reset to one,
        /// because SetParent keeps world scale by default.
        /// </summary>
        public UICounterPanel InstantiateUICounterPanel(UICounterPanelData panelData)
        {
            // Instantiate and initialize the UICounterPanel
            GameObject item = Instantiate(UICounterPanelPrefab);
            item.GetComponent<RectTransform>().SetParent(UIPanelsFather);
            item.GetComponent<RectTransform>().localScale = Vector3.one;
            UICounterPanel panel = item.GetComponent<UICounterPanel>();
            panel.InitComponent(panelData);
            
            return panel;
        } 
        /// <summary>
        /// Same parenting as InstantiateUICounterPanel, followed by the counter's own Init.
        /// </summary>
        public UICounter CreateNewUICounter(UICounter prefab)
        {
            UICounter uiCounter = Instantiate(prefab.gameObject).GetComponent<UICounter>();
            uiCounter.RectTransform.SetParent(UIPanelsFather);
            uiCounter.RectTransform.localScale = Vector3.one;
            uiCounter.Init();
            return uiCounter;
        }
        #endregion

        #region PowerUps Control
		/// <summary>
		/// Each call adds one lock and turns off the static AbstractPowerUp input flag. Sender is
		/// not used, so locks are counted rather than tracked per caller.
		/// </summary>
		public void DisablePowerUpsInput (object Sender)
		{
			powerUpsInputLock ++;

            if(powerUpsInputLock > 0)
            {
                ObnoNex.PowerUps.Abstract.AbstractPowerUp.isPowerUpsInputEnabled = false;
            }
        }

		/// <summary>
		/// Removes one lock, and restores input only when the count reaches zero. The counter is
		/// clamped at zero so extra enables build no credit. For example, two disables and one
		/// enable keep input off, and a second enable turns it back on.
		/// </summary>
		public void EnablePowerUpsInput (object Sender)
		{
			powerUpsInputLock --;
            if(powerUpsInputLock<=0)
            {
                powerUpsInputLock = 0;
                ObnoNex.PowerUps.Abstract.AbstractPowerUp.isPowerUpsInputEnabled = true;
            }
		}

        /// <summary>
        /// Drops every outstanding lock at once and re-enables input, no matter who took the locks.
        /// </summary>
        public void ResetPowerUpsInput(object Sender)
        {
            powerUpsInputLock = 0;
            ObnoNex.PowerUps.Abstract.AbstractPowerUp.isPowerUpsInputEnabled = true;
        }

        /// <summary>
        /// Answers from this controller's lock count, not from the static flag.
        /// </summary>
        public bool IsPowerUpsInputEnabled()
        {
            if (powerUpsInputLock>0)
            {
                return false;
            }
            return true;
        }

        #endregion

        #region Turns

        /// <summary>
        /// Ignored after a win. Otherwise it notifies listeners with the turns added and, unless
        /// turnsPanelIsLocked is set, starts UpdateTurnsText.
        /// </summary>
        public void UpdateTurnsAnimated(int turnsToAdd)
        {
            if (haveWon){
                return;
			}

			if(OnUiTurnsNeedRefresh != null)
			{
				OnUiTurnsNeedRefresh(turnsToAdd);
			}

			if(!turnsPanelIsLocked)
			{
				StartCoroutine(UpdateTurnsText(turnsToAdd));
			}
        }

        /// <summary>
        /// Waits one frame and then ends.
        /// </summary>
        IEnumerator UpdateTurnsText(int turnsToAdd)
        {
            yield return null;
        }

        /// <summary>
        /// Swaps to the red moves label and raises OnSetAsLastTurns; SetTurnCounterAsNormal swaps
        /// back.
        /// </summary>
        void SetTurnCounterAsLastTurns()
        {
            remainingMoves.gameObject.SetActive(false);
            remainingMovesRed.gameObject.SetActive(true);

            if(OnSetAsLastTurns != null)
            {
                OnSetAsLastTurns();
            }
        }

        void SetTurnCounterAsNormal()
        {
            remainingMoves.gameObject.SetActive(true);
            remainingMovesRed.gameObject.SetActive(false);
        }
        #endregion

        #region Panels logic

        /// <summary>
        /// Called by the game logic before free fall. It queues the free-fall popup with a fixed
        /// message and returns true.
        /// </summary>
        bool ShowFinishPanelBeforeFreeFall()
        {
            object arg1 = "You\'ve matched all the tiles";

            List<object> multiplePopupArgs = new List<object> { arg1 };

            WindowViewConfiguration config = new WindowViewConfiguration(multiplePopupArgs);
            WindowManager.Instance.NavigateTo(WindowId.FreeFallPopup, config, NavigationActionPriority.ExecuteWhenReady);
            return true;
        }

        /// <summary>
        /// Opens the consumable extra-moves popup when the player owns at least one ExtraMoves
        /// item. Otherwise it opens the payments soft-lose store.
        /// </summary>
        private void ShowSoftLosePanel()
		{
			//Get ExtraMove ItemCount
            var extraMoveItemCount = Singleton<DordaTo>.Instance.itemController.GetConsumibleQuantiy("ExtraMoves");
			if(extraMoveItemCount>0)
			{
				List<object> args = new List<object>();

				WindowViewConfiguration config = new WindowViewConfiguration(args);
                WindowManager.Instance.NavigateTo(WindowId.SoftLosePopupConsumable, config);
			}
			else
			{
				Singleton<DordaTo>.Instance.paymentsManager.ShowSoftLoseVirtualStore();
			}
		}

		/// <summary>
		/// Schedules ShowSoftLosePanel after timeToShowSoftLose seconds and marks an end panel as
		/// pending straight away, so no win popup can be requested during the delay.
		/// </summary>
		public bool DelayedShowSoftLosePanel()
		{
			Singleton<Utils.RenneZoUtils>.Instance.Invoke(this, ShowSoftLosePanel, timeToShowSoftLose, false);
            alreadyShowingEndPanel = true;

			return false;  // "fake" return to use the game flow logic structure
		}

		#endregion

		#region Multiple Win Condition

		/// <summary>
		/// Appends every listed condition to currentWinConditions, which Awake created empty.
		/// </summary>
		private void InitializeMultipleWinCondition()
		{
			multipleWinConditions = Singleton<Match3Manager>.Instance.WinConditions as MultipleWinConditions;
			foreach (AbstractWinCondition winCond in multipleWinConditions.winConditionsList)
			{
				currentWinConditions.Add(winCond);
			}
		}

		#endregion

		#region Pause Method
		/// <summary>
		/// Closes the pause popup if it is the current popup. Otherwise it opens the popup only
		/// while the board is in its playing state and the WindowManager is ready, so pause
		/// requests during cascades or navigation are ignored.
		/// </summary>
		public void TogglePausePanel()
		{
            if(WindowManager.Instance.CurrentPopup != null && WindowManager.Instance.CurrentPopup.WindowId == WindowId.PausePopup)
            {
                WindowManager.Instance.ClosePopup(WindowId.PausePopup, NavigationActionPriority.ExecuteIfReady);
            }
            else if(Singleton<Match3Manager>.Instance.logic.fsm.GetCurrentState() == Singleton<Match3Manager>.Instance.logic.playingGameState && WindowManager.Instance.IsReady)
            {
                NavigateToPausePopup();
            }
		}

        protected void NavigateToPausePopup()
		{
            WindowManager.Instance.NavigateTo(WindowId.PausePopup, new WindowViewConfiguration(WindowContext.UI_Android, new List<object>()));
		}

        /// <summary>
        /// When the app goes to the background with no popup open and a pause button container
        /// present, the pause popup is opened through the same playing-state checks.
        /// </summary>
        void OnApplicationPause(bool paused)
        {
            if (paused && pausebuttonContainer != null && WindowManager.Instance.CurrentPopup == null)
            {
                TogglePausePanel();
            }
        }
        #endregion

        #region Goal Frame

        /// <summary>
        /// Works only for a COLLECT layout that has a frame prefab. The new frame is added to
        /// goalFrames, goalsGameObjects and the per-condition dictionary before it is anchored, so
        /// its index (goalFrames.Count - 1) picks both its anchor and the value passed to
        /// InitComponent. For example, the third frame gets index 2 and the third anchor.
        /// </summary>
        public void CreateAndInitializeGoalFrame(AbstractWinCondition winCond, Sprite spr, string text, bool usesSendSpecific = false, DestroyTilesPair _tilePair = null)
        {
            if (appliedGoalPrefab == null || goalType != GoalType.COLLECT)
            {
                return;
            }

            GoalFrame gf = Instantiate(appliedGoalPrefab).GetComponent<GoalFrame>();
            // Speeds are overridden before InitComponent runs on the frame.
            CheckOverrideSpeeds(gf);

            goalFrames.Add(gf.gameObject);
            goalsGameObjects.Add(gf.gameObject);
            List<GameObject> frames;
            if (!goalFramesByWinConditionDict.TryGetValue(winCond, out frames))
            {
                frames = new List<GameObject>();
                goalFramesByWinConditionDict.Add(winCond, frames);
            }
            frames.Add(gf.gameObject);
            ConfigureGoalFrame();
            gf.InitComponent(winCond, spr, text, usesSendSpecific, _tilePair, goalFrames.Count - 1);
            // Only the first frame of a sequential goal keeps its tile sender; its later
            // frames are shut down.
            if (winCond is WinCollectTilesSequential && frames.Count > 1)
            {
                gf.DesubscribeAndShutDownSpecificTileSender();
            }
        }

        /// <summary>
        /// Affects only frames created after this call; frames that already exist keep their
        /// speeds.
        /// </summary>
        public void OverrideSpecificTileToUI(TravelToUISpeeds _specificTileToUIOverride)
        {
            specificTileToUIOverride = _specificTileToUIOverride;
            isOverrideSendSpecificTileToUIData = true;
        }

        /// <summary>
        /// When an override is set, the frame must have a SendSpecificTileToUI component.
        /// </summary>
        void CheckOverrideSpeeds(GoalFrame frame)
        {
            if (isOverrideSendSpecificTileToUIData)
            {
                SendSpecificTileToUI sendSpecTileToUI = frame.GetComponent<SendSpecificTileToUI>();
                for (int i = 0; i < sendSpecTileToUI.animBulkDurations.Count; i++)
                {
                    sendSpecTileToUI.animBulkDurations[i] = specificTileToUIOverride;
                }
            }
        }

        /// <summary>
        /// Parents the most recently added frame to the anchor with the same index. Frames past the
        /// last anchor stay where they were instantiated.
        /// </summary>
        void ConfigureGoalFrame()
        {
            if (appliedGoalFrameAnchors == null)
            {
                return;
            }
            int index = goalFrames.Count - 1;
            if (index < appliedGoalFrameAnchors.Count)
            {
                SetParent(goalFrames[index].transform as RectTransform, appliedGoalFrameAnchors[index] as RectTransform);
            }
        }

        /// <summary>
        /// Places the child at its anchors with no offset, copies the parent's size delta and
        /// resets the child's scale, so it fills the anchor's rect.
        /// </summary>
        public void SetParent(RectTransform son, RectTransform father)
        {
            son.SetParent(father);
            son.anchoredPosition3D = Vector3.zero;
            son.sizeDelta = father.sizeDelta;
            son.localScale = Vector3.one;
        }
        
        /// <summary>
        /// Destroys everything in goalFrames, including sequence panels. goalsGameObjects is only
        /// cleared, so the versus panel stays in the scene.
        /// </summary>
        public void ClearGoalFrames()
        {
            foreach (GameObject item in goalFrames){
                Destroy(item);
            }
            goalFrames.Clear();
            goalsGameObjects.Clear();
        }

        /// <summary>
        /// Sequence panels go into goalFrames but not into goalsGameObjects or the per-condition
        /// dictionary, and they take the next anchor like any other frame. This path does not check
        /// goalType or the frame prefab.
        /// </summary>
        void CreateAndInitializeSequenceWinCondUI()
        {
            SequenceWinCondUI seqUIPanel = Instantiate(SequenceUIPanelPrefab).GetComponent<SequenceWinCondUI>();
            goalFrames.Add(seqUIPanel.gameObject);
            ConfigureGoalFrame();
            seqUIPanel.InitComponent();

        }

        /// <summary>
        /// Returns the shared parent of the anchors, or null while no layout with anchors has been
        /// applied.
        /// </summary>
        public GameObject GetAppliedGoalFrameParent()
        {
            if (appliedGoalFrameAnchors != null && appliedGoalFrameAnchors.Count > 0)
            {
                return appliedGoalFrameAnchors[0].parent.gameObject;
            }
            return null;
        }
        #endregion

        #region Progress Bar
        /// <summary>
        /// The fill is the score divided by the target, clamped to the range 0 to 1 by Mathf.Lerp.
        /// For example, 750 of 1000 gives 0.75, and 1200 of 1000 gives 1.
        /// </summary>
        void UpdateProgressBar()
        {
            if(multipleWinConditions == null)
            {
                Debug.LogError("no multiple Win Conditions");
                return;
            }
            if (progressBar != null)
            {
                progressBar.fillAmount = Mathf.Lerp(0, 1, ((float)actualScore) / ((float)((SWMultipleWinCondition)Singleton<Match3Manager>.Instance.WinConditions).targetScore));
            }
        }

        /// <summary>
        /// Redraws the bar only when actualScore has changed since the last tick;
        /// HandleOnScoreUpdated writes actualScore.
        /// </summary>
        IEnumerator ScoreUpdater()
        {
            while (true){
                yield return waitForSecondsProgressBar;
                if(latestScore != actualScore)
                {
                    UpdateProgressBar();
                    latestScore = actualScore;
                }
            }
        }
        #endregion

        public void HideScoreContainter()
        {

        }

        /// <summary>
        /// Finishes a win popup that HandleOnFreeFallFinished deferred, once the manager is ready
        /// and no popup is open.
        /// </summary>
        void WindowManagerStateChanged(bool ready)
        {
            if(ready && waitingForWindowManagerToBeReadyToShowWinPopup && WindowManager.Instance.CurrentPopup == null)
            {
                waitingForWindowManagerToBeReadyToShowWinPopup = false;
                WindowManager.Instance.NavigateTo(WindowId.WinPopup);
            }
        }


        #region Power UPs 
        /// <summary>
        /// Makes the button interactable unless the power-up is locked, and starts its glow when
        /// asked.
        /// </summary>
        public void ActivatePowerUp(int index, bool playGlow = false)
        {
            ApplyPowerUpActivation(index, true);
            if(playGlow)
            {
                PlayPowerUpGlowAnimation(index);
            }
        }

        public void DeactivatePowerUp(int index)
        {
            ApplyPowerUpActivation(index, false);
        }
        
        /// <summary>
        /// Used when a solved lose condition resumes play; locked power-ups are skipped.
        /// </summary>
        public void ActivateAllPowerUps()
        {
            if(powerUpsGameObjects == null)
            {
                return;
            }
            for (int i = 0; i < powerUpsGameObjects.Length; i++)
            {
                ApplyPowerUpActivation(i, true);
            }  
        }

        /// <summary>
        /// Used when the game tries to win and when the lose condition is reached.
        /// </summary>
        public void DeactivateAllPowerUps()
        {
            if(powerUpsGameObjects == null)
            {
                return;
            }
            for (int i = 0; i < powerUpsGameObjects.Length; i++)
            {
                ApplyPowerUpActivation(i, false);
            }            
        }

        /// <summary>
        /// Bounds-checked accessor that returns null for an unset array or a bad index instead of
        /// throwing.
        /// </summary>
        public GameObject GetPowerUpGameObject(int index)
        {
            if(powerUpsGameObjects == null || index < 0 || index >= powerUpsGameObjects.Length)
            {
                return null;
            }

            return powerUpsGameObjects[index];
        }

        public int GetPowerUpGameObjectCount ()
        {
            if (powerUpsGameObjects == null)
            {
                return 0;
            }

            return powerUpsGameObjects.Length;
        }

        public void ShowPowerUpCancelButton()
        {
            if(powerUpsCancelButton == null)
            {
                return;
            }
            powerUpsCancelButton.gameObject.SetActive(true);
        }

        public void HidePowerUpCancelButton()
        {
            if (powerUpsCancelButton == null)
            {
                return;
            }
            powerUpsCancelButton.gameObject.SetActive(false);
        }
        #endregion
        
        /// <summary>
        /// Raises OnGameUIPanelShowed at most once per subscription, removing itself the first time
        /// the idle state appears.
        /// </summary>
        void HandleAnimatorObserverChangeState (string state)
        {
            if(state == animatorIdleState)
            {
                uiAnimatorObserver.OnStateChange.RemoveListener(HandleAnimatorObserverChangeState);
                if(OnGameUIPanelShowed != null)
                {
                    OnGameUIPanelShowed();
                }
            }
        }

        /// <summary>
        /// Skips missing objects, power-ups whose ButtonGraphicSwaper reports LOCKED, and objects
        /// without a Button. Locked power-ups therefore keep whatever interactable state they
        /// already had.
        /// </summary>
        void ApplyPowerUpActivation(int powerUpIndex, bool activation)
        {
            GameObject powerUp = GetPowerUpGameObject(powerUpIndex);
            if(powerUp == null)
            {
                return;
            }
            if(IsLockedPowerUp(powerUp))
            {
                return;
            }
            Button button = powerUp.GetComponent<Button>();
            if(button == null)
            {
                return;
            }
            button.interactable = activation;
        }

        /// <summary>
        /// A power-up with no swapper counts as unlocked.
        /// </summary>
        bool IsLockedPowerUp(GameObject gameObject)
        {
            ButtonGraphicSwaper buttonSwaper = gameObject.GetComponent<ButtonGraphicSwaper>();
            if (buttonSwaper == null)
            {
                return false;
            }
            return buttonSwaper.currentStatus == SwaperStatus.LOCKED;
        }

        /// <summary>
        /// Reads the Button's interactable flag. It returns false for an invalid index or a missing
        /// Button.
        /// </summary>
        bool GetPowerUpActivation(int powerUpIndex)
        {
            GameObject powerUp = GetPowerUpGameObject(powerUpIndex);
            if (powerUp == null)
            {
                return false;
            }
            Button button = powerUp.GetComponent<Button>();
            if (button == null)
            {
                return false;
            }
            return button.interactable;
        }

        #region PowerUPs Glow Animations

        /// <summary>
        /// Starts a glow only once per index; a repeat call while the index is glowing does
        /// nothing, even with a new quantity. A positive quantity writes that number into the
        /// selected text. If that glow is the only one running, it also subscribes to use-count
        /// updates so the number follows later uses.
        /// </summary>
        public void PlayPowerUpGlowAnimation(int index, int quantity = -1)
        {
            if (powerUpsSelectedAnimators == null || index < 0 || index >= powerUpsSelectedAnimators.Length)
            {
                return;
            }

            Animator anim = powerUpsSelectedAnimators[index];
            if (anim == null)
            {
                return;
            }

            if (!powerUpGlowing.Contains(index))
            {
                powerUpGlowing.Add(index);
                if(quantity > 0)
                {
                    if(powerUpGlowing.Count == 1)
                    {
                        PowerUps.Abstract.CommonPowerUp.OnUsesCounterUpdated += HandleOnUsesCounterUpdated;
                    }
                    SetSelectedPowerUpQuantity(index, quantity);
                }
                anim.SetTrigger(POWER_UPS_GLOW_ANIMATOR_TRIGGER);
            }
        }

        /// <summary>
        /// Sends the disable trigger only if the index is glowing, and drops the use-count
        /// subscription when no glows remain.
        /// </summary>
        public void StopPowerUpGlowAnimation(int index)
        {
            if (powerUpsSelectedAnimators == null || index < 0 || index >= powerUpsSelectedAnimators.Length)
            {
                return;
            }
            Animator anim = powerUpsSelectedAnimators[index];
            if (anim == null)
            {
                return;
            }
            if (powerUpGlowing.Contains(index))
            {
                anim.SetTrigger(POWER_UPS_DISABLE_GLOW_ANIMATOR_TRIGGER);
                powerUpGlowing.Remove(index);
                if(powerUpGlowing.Count == 0)
                {
                    PowerUps.Abstract.CommonPowerUp.OnUsesCounterUpdated -= HandleOnUsesCounterUpdated;
                }
            }
        }

        /// <summary>
        /// An unknown key maps to -1, which is never in the glowing list, so the update is ignored.
        /// </summary>
        void HandleOnUsesCounterUpdated(string powerUpKey, int counter)
        {
            int index = GetPowerUpIndexFromKey(powerUpKey);
            if(powerUpGlowing.Contains(index))
            {
                SetSelectedPowerUpQuantity(index, counter);
            }
        }

        /// <summary>
        /// Turns off the label's Localize component, if it has one, before writing the number;
        /// nothing here turns it back on.
        /// </summary>
        void SetSelectedPowerUpQuantity(int index, int quantity)
        {
            if(index < 0 || index >= powerUpsSelectedTexts.Length)
            {
                return;
            }
            var text = powerUpsSelectedTexts[index];
            if(text != null)
            {
                Localize localize = text.GetComponent<Localize>();
                if(localize != null)
                {
                    localize.enabled = false;
                }
                text.text = quantity.ToString();
            }
        }

        /// <summary>
        /// Compares CommonPowerUp.powerUpKey in array order. Objects without that component are
        /// skipped, and -1 means no match.
        /// </summary>
        int GetPowerUpIndexFromKey(string powerUpKey)
        {
            ObnoNex.PowerUps.Abstract.CommonPowerUp powerUp;
            for (int i = 0; i < powerUpsGameObjects.Length; i++)
            {
                powerUp = powerUpsGameObjects[i].GetComponent<ObnoNex.PowerUps.Abstract.CommonPowerUp>();
                if(powerUp == null)
                {
                    continue;
                }
                if(powerUp.powerUpKey == powerUpKey)
                {
                    return i;
                }
            }
            return -1;
        }
        #endregion
    }
}
