using ElmeNex.Core.Utils;
using ObnoNex;

using ObnoNex.AppManager;
using ObnoNex.DroidBay;
using ObnoNex.Maps;
using System;
using System.Collections.Generic;

/// <summary>
/// Tutorial map controller.
/// </summary>
public class TutorialMapController : Singleton<TutorialMapController>
{
    /// <summary>
    /// Gets a value indicating whether this instance has map launchers to throw.
    /// </summary>
    /// <value><c>true</c> if this instance has map launchers to throw; otherwise, <c>false</c>.</value>
    public bool HasMapLaunchersToThrow
    {
        // True while at least one launcher is registered and not yet thrown; ExecuteMapTutorials
        // and each map flow pre-check clear the list.
        get
        {
            return mapLaunchers.Count > 0;
        }
    }

    #region Internal Types

    public delegate void OnCameraMovementEndedDelegate();

    #endregion Internal Types

    #region Public Properties

    /// <summary>
    /// Occurs when on camera movement ended.
    /// </summary>
    public event OnCameraMovementEndedDelegate OnCameraMovementEnded;

    /// <summary>
    /// Explicit event to activate/deactivate the map tutorials.
    /// </summary>
    public static Action OnActivateMapTutorial;

    #endregion Public Properties
    #region Variables
    /// <summary>
    /// The is going to node.
    /// </summary>
    private bool isGoingToNode = false;

    /// <summary>
    /// The map controller is input block.
    /// </summary>
    private bool mapInputLocked = false;

    /// <summary>
    /// The UI event system is locked.
    /// </summary>
    private bool eventSystemLocked = false;

    /// <summary>
    /// The registered map tutorial launchers.
    /// </summary>
    private List<AbstractMapTutorialLauncher> mapLaunchers = new List<AbstractMapTutorialLauncher>();
    #endregion Variables

    #region External

    /// <summary>
    /// Called when on destroy by MonoBehaviour.
    /// </summary>
    protected override void OnDestroy()
    {
        // Unsubscribes every handler added in InitComponent so static events do not keep calling a
        // destroyed instance.
        base.OnDestroy();

        MovePathCameraBehaviour.OnAutoMovingEnded -= HandleOnAutoMovingEnded;
        TutorialsManager.OnBeforePlayTutorialItem -= HandleOnBeforePlayTutorialItem;
        TutorialsManager.OnStopTutorialItem -= HandleOnStopTutorialItem;

        // The flow manager may already be torn down during shutdown, so the unsubscribe is
        // guarded.
        if (DordaTo.IsInstanceValid)
        {
            DordaTo.Instance.flowManagerController.mapFlowManager.OnFlowPreChecks -= HandleOnMapFlowPreChecks;
        }

        // Releases the UI event system if this controller still holds it, so a destroy during a
        // tutorial does not leave the UI frozen.
        UnlockInputUI();
    }

    #endregion External

    #region Internal Methods

    /// <summary>
    /// Raises the on camera movement ended event.
    /// </summary>
    private void RaiseOnCameraMovementEnded()
    {
        if (OnCameraMovementEnded != null)
        {
            OnCameraMovementEnded();
        }
    }

    #endregion Internal Methods

    #region Public Methods

    /// <summary>
    /// Inits the component.
    /// </summary>
    public void InitComponent()
    {
        // Must be called once; a second call subscribes each handler again and makes every handler
        // run twice.
        MovePathCameraBehaviour.OnAutoMovingEnded += HandleOnAutoMovingEnded;
        TutorialsManager.OnBeforePlayTutorialItem += HandleOnBeforePlayTutorialItem;
        TutorialsManager.OnStopTutorialItem += HandleOnStopTutorialItem;

        DordaTo.Instance.flowManagerController.mapFlowManager.OnFlowPreChecks += HandleOnMapFlowPreChecks;
    }

    /// <summary>
    /// Locks the map.
    /// </summary>
    public void LockMap()
    {
        // Input is blocked before the nodes are disabled and the UI is locked, so no tap can slip
        // in between.
        LockInputMap();
        ApplyAllNodesActivation(false);
        LockInputUI();
    }

    /// <summary>
    /// Unlocks the map.
    /// </summary>
    /// <param name="unlockInputMap">If set to <c>true</c> unlock input map.</param>
    public void UnlockMap(bool unlockInputMap = true)
    {
        // Nodes are always re-enabled; map input is only released when the caller asks, so a
        // tutorial can keep the map itself frozen while the UI works again.
        ApplyAllNodesActivation(true);

        if (unlockInputMap)
        {
            UnlockInputMap();
        }

        UnlockInputUI();
    }

    /// <summary>
    /// Locks the node.
    /// </summary>
    /// <param name="levelIndex">Level index.</param>
    public void LockNode(int levelIndex)
    {
        ApplyNodeActivation(levelIndex, false);
    }

    /// <summary>
    /// Unlocks the node.
    /// </summary>
    /// <param name="levelIndex">Level index.</param>
    public void UnlockNode(int levelIndex)
    {
        ApplyNodeActivation(levelIndex, true);
    }

    /// <summary>
    /// Locks the camera.
    /// </summary>
    /// <param name="mantainCameraLocked">If set to <c>true</c> mantain camera locked.</param>
    public void LockCamera(bool mantainCameraLocked = false)
    {
        // The parameter is not read; the camera is disabled the same way whatever is passed.
        MapFSM.Instance.moveCameraBehaviour.isEnable = false;
    }

    /// <summary>
    /// Unlocks the camera.
    /// </summary>
    public void UnlockCamera()
    {
        MapFSM.Instance.moveCameraBehaviour.isEnable = true;
    }

    /// <summary>
    /// Locks the input map.
    /// </summary>
    public void LockInputMap()
    {
        // The flag keeps locking idempotent, so DisableInput is issued at most once per lock.
        if (mapInputLocked)
        {
            return;
        }

        // The flag is set even when MapFSM is missing, so a later unlock still clears it without
        // calling into a map that does not exist.
        mapInputLocked = true;

        if (!MapFSM.IsInstanceValid)
        {
            return;
        }

        MapFSM.Instance.DisableInput(this);
    }

    /// <summary>
    /// Unlocks the input map.
    /// </summary>
    public void UnlockInputMap()
    {
        // Only a matching earlier lock is undone, so repeated unlocks do not send extra
        // EnableInput calls.
        if (!mapInputLocked)
        {
            return;
        }

        mapInputLocked = false;

        if (!MapFSM.IsInstanceValid)
        {
            return;
        }

        MapFSM.Instance.EnableInput(this);
    }

    /// <summary>
    /// Goes to node.
    /// </summary>
    /// <param name="nodeLevelIndex">Node level index.</param>
    /// <param name="time">Time.</param>
    public void GoToNode(int nodeLevelIndex, float time = 1f)
    {
        // A negative index means no target node and is ignored.
        if (nodeLevelIndex < 0)
        {
            return;
        }

        // The calls below use MapFSM and DordaTo, so both must be present.
        if (!MapFSM.IsInstanceValid || !DordaTo.IsInstanceValid)
        {
            return;
        }

        // get movement vector for the specified level
        MapFSM.Instance.moveCameraBehaviour.StartAutoMove(
            DordaTo.Instance.configuration.progression.GetNodeDistance(MapFSM.Instance.pathDrawer.name, nodeLevelIndex),
            time);

        // HandleOnAutoMovingEnded only reacts while this flag is set, so only camera moves started
        // here raise OnCameraMovementEnded.
        isGoingToNode = true;
    }

    /// <summary>
    /// Executes the map tutorials.
    /// </summary>
    public void ExecuteMapTutorials()
    {
        if (HasMapLaunchersToThrow)
        {
            // Null entries, for example destroyed launchers, are skipped; the list is then
            // emptied, so each launcher fires at most once.
            for (int i = 0; i < mapLaunchers.Count; i++)
            {
                AbstractMapTutorialLauncher launcher = mapLaunchers[i];
                if (launcher == null)
                {
                    continue;
                }
                launcher.ThrowLauncher();
            }
            mapLaunchers.Clear();
        }
    }
    #endregion Public Methods



    #region Nodes

    /// <summary>
    /// Applies the all nodes activation.
    /// </summary>
    /// <param name="activation">If set to <c>true</c> activation.</param>
    private void ApplyAllNodesActivation(bool activation)
    {
        if (!MapFSM.IsInstanceValid)
        {
            return;
        }
        // Nodes are indexed from 0 to the path drawer's level count minus 1.
        int levelCount = MapFSM.Instance.pathDrawer.GetLevelsCount();
        for (int i = 0; i < levelCount; i++)
        {
            ApplyNodeActivation(i, activation);
        }
    }

    /// <summary>
    /// Applies the node activation.
    /// </summary>
    /// <param name="levelNodeIndex">Level node index.</param>
    /// <param name="activation">If set to <c>true</c> activation.</param>
    private void ApplyNodeActivation(int levelNodeIndex, bool activation)
    {
        if (!MapFSM.IsInstanceValid)
        {
            return;
        }

        ObnoNex.Maps.Bases.Abstract.AbstractLevelButton levelButton = MapFSM.Instance.pathDrawer.GetBaseFromLevelIndex(levelNodeIndex);

        // An index with no level button is ignored, so out-of-range nodes are not an error.
        if (levelButton != null)
        {
            if (activation)
            {
                levelButton.Enable();
            }
            else
            {
                levelButton.Disable();
            }
        }
    }

    #endregion Nodes

    #region UI

    /// <summary>
    /// Locks a input ui.
    /// </summary>
    private void LockInputUI()
    {
        // Same idempotent pattern as the map input lock, tracked with its own flag for the event
        // system.
        if (eventSystemLocked)
        {
            return;
        }

        eventSystemLocked = true;

        if (!ObnoNex.blackBoard.BlackBoard.IsInstanceValid)
        {
            return;
        }

        ObnoNex.blackBoard.BlackBoard.Instance.LockEventSystem();
    }

    /// <summary>
    /// Unlocks the input ui.
    /// </summary>
    private void UnlockInputUI()
    {
        if (!eventSystemLocked)
        {
            return;
        }

        eventSystemLocked = false;

        if (!ObnoNex.blackBoard.BlackBoard.IsInstanceValid)
        {
            return;
        }

        ObnoNex.blackBoard.BlackBoard.Instance.UnlockEventSystem();
    }
    #endregion UI

    #region Handlers

    /// <summary>
    /// Handles the on auto moving ended.
    /// </summary>
    /// <param name="isForced">Is forced flag.</param>
    private void HandleOnAutoMovingEnded(bool isForced)
    {
        // Auto moves not started by GoToNode are ignored.
        if (!isGoingToNode)
        {
            return;
        }

        RaiseOnCameraMovementEnded();

        isGoingToNode = false;
        // Calls EnableInput directly, without touching mapInputLocked, so the flag and the map's
        // input state can disagree after a camera move.
        MapFSM.Instance.EnableInput(this);
    }
    #endregion Handlers

    #region Map Callbacks

    /// <summary>
    /// Raises the on before play tutorial item.
    /// </summary>
    /// <param name="tutorialItem">Tutorial item.</param>
    private void HandleOnBeforePlayTutorialItem(AbstractTutorialItem tutorialItem)
    {
        // Every tutorial item locks the map while it plays and unlocks it when it stops.
        LockMap();
    }

    /// <summary>
    /// Raises the on stop tutorial item.
    /// </summary>
    /// <param name="tutorialItem">Tutorial item.</param>
    private void HandleOnStopTutorialItem(AbstractTutorialItem tutorialItem)
    {
        UnlockMap();
    }

    /// <summary>
    /// Raises the on flow pre checks.
    /// </summary>
    private void HandleOnMapFlowPreChecks()
    {

        // Launchers from an earlier flow are dropped before listeners register again through
        // OnActivateMapTutorial.
        mapLaunchers.Clear();

        if (OnActivateMapTutorial != null)
        {
            OnActivateMapTutorial();
        }
    }

    #endregion Map Callbacks

    #region Map Tutorial System

    /// <summary>
    /// Registers the map launcher.
    /// </summary>
    /// <param name="mapLauncher">Map launcher.</param>
    public void RegisterMapLauncher(AbstractMapTutorialLauncher mapLauncher, FlowActionType initActionType, FlowActionType endActionType)
    {
        // The ShowTutorial action is inserted only for the first launcher; later launchers share
        // it, and their action types are ignored.
        if (mapLaunchers.Count == 0)
        {
            // we add this event to know when to open the tutorials, this event must be executed after all the others postchecks (MapNotificationController 101)
            DordaTo.Instance.flowManagerController.mapFlowManager.InsertAction(new ShowTutorial(null, GetActionType(endActionType)), GetActionType(initActionType));
        }
        // Duplicate registrations are ignored, so one launcher is thrown at most once.
        if (!mapLaunchers.Contains(mapLauncher))
        {
            mapLaunchers.Add(mapLauncher);
        }
    }

    /// <summary>
    /// Unregisters the map launcher.
    /// </summary>
    /// <param name="mapLauncher">Map launcher.</param>
    public void UnregisterMapLauncher(AbstractMapTutorialLauncher mapLauncher)
    {
        if (mapLaunchers.Contains(mapLauncher))
        {
            mapLaunchers.Remove(mapLauncher);
        }
    }

    /// <summary>
    /// Gets the type of the action.
    /// </summary>
    /// <returns>The action type.</returns>
    private Type GetActionType(FlowActionType flowActionType)
    {
        // Unmapped values return null, which InsertAction then receives as the action type.
        Type type = null;
        switch (flowActionType)
        {
            case FlowActionType.LASTPLAYEDLEVELBUTTON:
                type = typeof(UpdateLastPlayedLevelButton);
                break;
            case FlowActionType.SHOW_REWARDS:
                type = typeof(ShowRewards);
                break;
            case FlowActionType.SHOW_RATE:
                type = typeof(ShowRate);
                break;
            case FlowActionType.UNLOCKNEXTLEVELBUTTON:
                type = typeof(UnlockNextLevelButton);
                break;
            case FlowActionType.ANIMATEPATHDRAWER:
                type = typeof(AnimatePathDrawer);
                break;
            case FlowActionType.MOVEMAP:
                type = typeof(MoveMap);
                break;
            case FlowActionType.MAPANIMATION:
                type = typeof(MapAnimation);
                break;
            case FlowActionType.SHOWMISSIONS:
                type = typeof(ShowMissions);
                break;
            case FlowActionType.SHOWCOMINGSOON:
                type = typeof(ShowComingSoon);
                break;
            case FlowActionType.SHOWNEXTPLANET:
                type = typeof(ShowNextPlanet);
                break;
            case FlowActionType.SHOWNEXTLEVEINFO:
                type = typeof(ShowNextLevelInfo);
                break;
            case FlowActionType.ENDPOINT:
                type = typeof(EndPoint);
                break;
            default:
                break;
        }
        return type;
    }
    #endregion Map Tutorial System
}
