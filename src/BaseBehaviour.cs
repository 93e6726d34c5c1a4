/*
 * Runs a character's action as a chain of actor components. Entering the action state blocks
 * input, board shuffling and hints, then starts a coroutine on the action controller. The
 * coroutine runs each actor in list order and waits while that actor's isDoingAction stays true,
 * then returns to idle. Leaving the action state undoes those blocks and re-enables the controller
 * unless the behaviour was disabled or its execution cap is reached. UpdateFromJson copies level
 * data into the destroy condition, counter panel, controller and actors. Actors request board
 * effects through FinalLogicChooser, which maps an enum value to a static event.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using ElmeNex.Core.Utils;
using ElmeNex.Core;
using static ElmeNex.StatesMachine.FSM;
using UnityEngine;
using Core.Json.Levels.CharactersSerializer;
using DG.Tweening;
using ObnoNex.blackBoard;
using ObnoNex.Game.WorldRepresentation.Characters;
using ObnoNex.Game.WorldRepresentation.Characters.Behaviours;
using ObnoNex.Game.WorldRepresentation.Characters.Conditions;

public class BaseBehaviour : AbstractBaseBehaviour
{
    /// <summary>
    /// Names the board effect an actor asks for at the end of its step. None is pinned to 10 and
    /// reaches the default branch of FinalLogicChooser, so it raises nothing.
    /// </summary>
    public enum FinalLogic
    {
        SpawnTile,
        DestroyTile,
        RemoveBoardPiece,
        SteppedShot,
        ExtendBoard,
        ResetTargetUICounter,

        None = 10
    }
    /// <summary>
    /// List order is execution order in LogicChain. Reset fills it automatically from the children.
    /// </summary>
    [Header("Actors in order")]
    public List<AbstractBaseBehaviourActor> behaviourActors;

    /// <summary>
    /// A value of -1 means no cap. Otherwise ExitActionState compares it with
    /// currentActionsExecuted, which LogicChain increments just before going idle. For example,
    /// with 2 the controller is re-enabled after the first chain (1 &lt; 2) but not after the
    /// second (2 &lt; 2 is false).
    /// </summary>
    [HideInInspector]
    public int maxActionsToExecute;
    [SpaceAttribute(5)]
    public bool behaviourBlocksInput = true;

    public static event Action<AbstractBaseBehaviour> OnActorActionPreFinished;
    public static event Action<AbstractBaseBehaviour> OnActionDisabled;
    public static event Action<AbstractBaseBehaviour> OnInputEnabledEarly;

    /// <summary>
    /// These events are raised only through the protected Raise methods, which FinalLogicChooser
    /// selects.
    /// </summary>
    public static event Action<BaseBehaviour, AbstractBoardPiece> OnTileSpawnNeeded;
    public static event Action<BaseBehaviour, AbstractBoardPiece> OnTileDestructionNeeded;
    public static event Action<BaseBehaviour, AbstractBoardPiece> OnBoardPieceRemovalNeeded;
    public static event Action<BaseBehaviour, AbstractBoardPiece, Vector3> OnSteppedShotNeeded;

    public static event Action<BaseBehaviour> OnExtendBoardNeeded;
    public static event Action<BaseBehaviour> OnResetTargetUICounter;

    //DATA STUFF
    [HideInInspector]
    public List<AbstractBoardPiece> targetPieces;
    /// <summary>
    /// MoveCharactersAroundBaseBehaviorActor reads this list to pick which character to move.
    /// </summary>
    [HideInInspector]
    public List<Transform> targetCharacters;

    /// <summary>
    /// Increases at the start of every LogicChain. InitComponent does not reset it.
    /// </summary>
    private int turnCount;
    public int TurnCount { get { return turnCount; } }

    public int position;

    private int currentActionsExecuted;

    /// <summary>
    /// Once DisableBehaviour sets this, EnterActionState and ExitActionState stop toggling the
    /// controller and panel. Only InitComponent clears it again.
    /// </summary>
    private bool isDisabled;
    /// <summary>
    /// Set by EnableInputEarly so that ExitActionState skips a second EnableInput. ExitActionState
    /// clears it, ready for the next action.
    /// </summary>
    private bool hasEnabledInputEarly;

    /// <summary>
    /// Tracks whether the panel is unblocked, so BlockUIPanel and UnBlockUIPanel are each called
    /// once per change rather than on every state transition.
    /// </summary>
    private bool isUIPanelActive;

    /// <summary>
    /// Unity editor callback. Passing true also gathers actors on inactive children, in hierarchy
    /// order.
    /// </summary>
    void Reset()
    {
        behaviourActors = new List<AbstractBaseBehaviourActor>();

        foreach (AbstractBaseBehaviourActor actor in GetComponentsInChildren<AbstractBaseBehaviourActor>(true))
        {
            behaviourActors.Add(actor);
        }
    }

    public override void InitComponent(AbstractCharacterSerializer jsonData, int boardNumber)
    {
        base.InitComponent(jsonData, boardNumber);

        targetPieces = new List<AbstractBoardPiece>();
        currentActionsExecuted = 0;

        isDisabled = false;
        hasEnabledInputEarly = false;
        // Starts from the assumption that the panel is unblocked, so the first EnterActionState
        // blocks it.
        isUIPanelActive = true;

        // Each actor is initialized after this behaviour's own counters and flags are reset.
        foreach (AbstractBaseBehaviourActor actor in behaviourActors)
        {
            actor.InitComponent(jsonData, boardNumber);
        }
    }

    /// <summary>
    /// Only switches the state machine. The real work starts in EnterActionState.
    /// </summary>
    protected override void DoAction()
    {
        ChangeStateToAction();
    }

    public override void Die()
    {
        base.Die();
        myCharacterBehaviour.Die();
        ChangeStateToDead();
    }

    protected override void SeekTarget(List<List<AbstractTile>> candidates) { }

    #region FallBack Json
    public override void UpdateFromJson(AbstractCharacterSerializer jsonData, int boardNumber)
    {
        base.UpdateFromJson(jsonData, boardNumber);

        // Precondition: jsonData must be a CharacterCollectSerializer, otherwise the cast gives
        // null and the next line throws.
        CharacterCollectSerializer serializer = jsonData as CharacterCollectSerializer;
        position = serializer.position;

        // On Expert, and only when not restarting, the destroy count grows by mediumOffset. For
        // example, 20 + 5 gives 25. The new value is written back into the serializer object
        // itself.
        if (!BlackBoard.Instance.isRestart)
            switch (BlackBoard.Instance.Difficulty)
            {
                case BlackBoard.DifficultEnum.Expert:
                    serializer.destroyTilePair.number = serializer.destroyTilePair.number + serializer.recipeOffset.mediumOffset;
                    break;
                default:
                    break;
            }

        // The destroy condition lives on the parent object, not on this one.
        CharacterDestroyTilesCondition destroyTilesCondition = transform.parent.GetComponent<CharacterDestroyTilesCondition>();
        destroyTilesCondition.inmortal = serializer.isInmortal;

        // Only specific-tile pairs set the gem icon. Colour pairs leave the panel's icon
        // unchanged.
        if (!serializer.destroyTilePair.isByColor)
            uICounterPanelConfigurator.uiCounterPanelData.gemIcon = serializer.destroyTilePair.specificTileThumbnail;

        // For an immortal character the tile pair goes to the action controller, and only if it is
        // a CollectTilesActionController. For a mortal character it goes to the condition.
        if (serializer.isInmortal)
        {
            AbstractActionController controller = GetComponent<AbstractActionController>();

            if (controller is CollectTilesActionController)
            {
                (controller as CollectTilesActionController).tilePair = serializer.destroyTilePair;
            }
        }
        else
        {
            destroyTilesCondition.tilePair = serializer.destroyTilePair;
        }

        // Each optional feature flag configures only the matching actors or helper.
        if (serializer.selectTargetIsActive)
        {
            SetSelectTarget(serializer);
        }

        if (serializer.moveCharactersAroundIsActive)
        {
            SetMoveCharactersAround(serializer);
        }

        if (serializer.expandBoardIsActive)
        {
            SetExpandBoard(serializer);
        }

        if (serializer.throwGraphicAtCharacterIsActive)
        {
            SetThrowGraphicAtCharacter(serializer);
        }

        maxActionsToExecute = serializer.maxActionsExecutions;
    }
    #endregion

    protected override void InitActionState()
    {

    }
    protected override void UpdateActionState()
    {

    }
    /// <summary>
    /// Runs in this order: block input if configured, raise the shuffle block, stop hints, disable
    /// the controller and panel, then start the chain.
    /// </summary>
    protected override void EnterActionState(Hashtable _parameters)
    {
        if (behaviourBlocksInput)
        {
            Match3Manager.Instance.tileSwitchInput.DisableInput(this);
        }

        // ShuffleBlock is a counter rather than a flag. Each increment here is paired with one
        // decrement in ExitActionState.
        ++Match3Manager.Instance.boardShuffleController.ShuffleBlock;

        Match3Manager.Instance.hintsController.StopHintTiles(this, false);

        // A disabled behaviour already blocked its controller and panel in DisableBehaviour.
        if (!isDisabled)
        {
            actionController.Disable();

            if ((uiCounterPanel != null) && isUIPanelActive)
            {
                uiCounterPanel.BlockUIPanel();
                isUIPanelActive = false;
            }
        }

        // The coroutine runs on the action controller's MonoBehaviour, not on this component.
        actionController.StartCoroutine(LogicChain());
    }

    protected override void ExitActionState(FSMState _nextState)
    {
        // If EnableInputEarly already re-enabled input, it is not enabled twice. The flag is
        // consumed here instead.
        if (!hasEnabledInputEarly)
        {
            if (behaviourBlocksInput)
            {
                Match3Manager.Instance.tileSwitchInput.EnableInput(this);
            }
        }
        else
        {
            hasEnabledInputEarly = false;
        }

        --Match3Manager.Instance.boardShuffleController.ShuffleBlock;

        Match3Manager.Instance.hintsController.ShowHint(this, false);

        if (OnActorActionPreFinished != null)
        {
            OnActorActionPreFinished(this);
        }

        // The controller and panel come back only if the behaviour is still enabled and the cap is
        // -1 or not yet reached.
        if (!isDisabled)
            if (maxActionsToExecute == -1 || currentActionsExecuted < maxActionsToExecute)
            {
                actionController.Enable();

                if ((uiCounterPanel != null) && !isUIPanelActive)
                {
                    uiCounterPanel.UnBlockUIPanel();
                    isUIPanelActive = true;
                }
            }

        // The character is reported done last, after all unblocking.
        myCharacterBehaviour.RaiseOnCharacterDone();
    }

    /// <summary>
    /// Runs the actors strictly one after another. Each actor must clear isDoingAction, normally
    /// through FinishAction, or the chain waits forever. An actor that finishes inside DoAction
    /// lets the loop move on in the same frame. With an empty list, the chain only waits one frame
    /// before counting and going idle.
    /// </summary>
    IEnumerator LogicChain()
    {
        AbstractBaseBehaviourActor actor = null;
        ++turnCount;

        int i = 0;
        while (i < behaviourActors.Count)
        {
            actor = behaviourActors[i];
            actor.DoAction();

            while (actor.isDoingAction)
            {
                yield return null;
            }
            ++i;
        }

        // Waits one extra frame before counting the execution and leaving the action state.
        yield return null;
        ++currentActionsExecuted;
        ChangeStateToIdle();
    }

    /// <summary>
    /// Disabling lasts until the next InitComponent. It blocks the controller and panel at once and
    /// notifies listeners.
    /// </summary>
    public override void DisableBehaviour()
    {
        base.DisableBehaviour();

        isDisabled = true;

        actionController.Disable();

        if ((uiCounterPanel != null) && isUIPanelActive)
        {
            uiCounterPanel.BlockUIPanel();
            isUIPanelActive = false;
        }

        if (OnActionDisabled != null)
        {
            OnActionDisabled(this);
        }
    }

    /// <summary>
    /// Lets an actor give input back before the chain ends. OnInputEnabledEarly fires only when
    /// this behaviour actually blocks input.
    /// </summary>
    public void EnableInputEarly()
    {
        hasEnabledInputEarly = true;
        if (behaviourBlocksInput)
        {
            Match3Manager.Instance.tileSwitchInput.EnableInput(this);
            if (OnInputEnabledEarly != null)
            {
                OnInputEnabledEarly(this);
            }
        }
    }

    #region Configuration
    /// <summary>
    /// Configures every SelectTargets actor in the list. Both lists are cleared and refilled with
    /// new objects holding copied fields, so repeated calls do not pile up entries.
    /// </summary>
    void SetSelectTarget(AbstractCharacterSerializer data)
    {
        for (int i = 0; i < behaviourActors.Count; ++i)
        {
            if (behaviourActors[i] is SelectTargetsBaseBehaviourActor)
            {
                SelectTargetsBaseBehaviourActor actor = (behaviourActors[i] as SelectTargetsBaseBehaviourActor);

                actor.ammountOfTargets = data.characterSelectTarget.ammountOfTarget;

                actor.useAllBoard = data.characterSelectTarget.useAllBoard;
                actor.priorizeTilesInPossibleMatch = data.characterSelectTarget.priorizeTilesInPossibleMatch;
                actor.targetNormalTilesWhenNoTarget = data.characterSelectTarget.targetNormalTilesWhenNoTarget;

                if (actor.seekTargetsData == null)
                    actor.seekTargetsData = new List<SpecificSenderData>();
                else
                    actor.seekTargetsData.Clear();

                if (actor.zoneFilters == null)
                    actor.zoneFilters = new List<FilterInZone>();
                else
                    actor.zoneFilters.Clear();

                SpecificSenderData sender;
                foreach (SpecificSenderData item in data.characterSelectTarget.seekTargetsData)
                {
                    sender = new SpecificSenderData();

                    sender.ifByColorOnlyNormals = item.ifByColorOnlyNormals;
                    sender.isByColor = item.isByColor;
                    sender.specificColor = item.specificColor;
                    sender.tileType = item.tileType;

                    actor.seekTargetsData.Add(sender);
                }

                FilterInZone filter;
                foreach (FilterInZone item in data.characterSelectTarget.zoneFilters)
                {
                    filter = new FilterInZone();

                    filter.rangeEndCol = item.rangeEndCol;
                    filter.rangeEndRow = item.rangeEndRow;
                    filter.rangeOriginCol = item.rangeOriginCol;
                    filter.rangeOriginRow = item.rangeOriginRow;

                    actor.zoneFilters.Add(filter);
                }
            }
        }
    }

    /// <summary>
    /// totalMovements is set to the number of copied coordinates. The actor reports this number in
    /// its move events.
    /// </summary>
    void SetMoveCharactersAround(AbstractCharacterSerializer data)
    {
        for (int i = 0; i < behaviourActors.Count; ++i)
        {
            if (behaviourActors[i] is MoveCharactersAroundBaseBehaviorActor)
            {
                MoveCharactersAroundBaseBehaviorActor actor = (behaviourActors[i] as MoveCharactersAroundBaseBehaviorActor);

                actor.isRandomOrder = data.charactersMoveCharactersAround.isRandomOrder;

                if (actor.moveCharacterToCoords == null)
                    actor.moveCharacterToCoords = new List<PieceCoords>();
                else
                    actor.moveCharacterToCoords.Clear();

                PieceCoords coords;
                foreach (PieceCoords item in data.charactersMoveCharactersAround.moveCharacterToCoords)
                {
                    coords = new PieceCoords();

                    coords.row = item.row;
                    coords.col = item.col;
                    coords.horizontalOffset = item.horizontalOffset;
                    coords.verticalOffset = item.verticalOffset;

                    actor.moveCharacterToCoords.Add(coords);
                }

                actor.totalMovements = actor.moveCharacterToCoords.Count;
            }
        }
    }

    /// <summary>
    /// Configures the expand helper on this GameObject rather than an actor. It requires that
    /// component to be present.
    /// </summary>
    void SetExpandBoard(AbstractCharacterSerializer data)
    {
        ExpandBoardBaseBehaviourHelper helper = GetComponent<ExpandBoardBaseBehaviourHelper>();

        if (helper.zonesToExpand == null)
            helper.zonesToExpand = new List<FilterInZone>();
        else
            helper.zonesToExpand.Clear();

        FilterInZone filter;
        foreach (FilterInZone item in data.characterExpandBoardSerializer.zonesToExpand)
        {
            filter = new FilterInZone();

            filter.rangeOriginRow = item.rangeOriginRow;
            filter.rangeEndRow = item.rangeEndRow;

            filter.rangeOriginCol = item.rangeOriginCol;
            filter.rangeEndCol = item.rangeEndCol;

            helper.zonesToExpand.Add(filter);
        }
    }

    /// <summary>
    /// Unlike the other setters, this one assigns the serializer's values by reference instead of
    /// copying them.
    /// </summary>
    void SetThrowGraphicAtCharacter(AbstractCharacterSerializer data)
    {
        for (int i = 0; i < behaviourActors.Count; ++i)
        {
            if (behaviourActors[i] is ThrowGraphicAtCharacterBaseBehaviourActor)
            {
                ThrowGraphicAtCharacterBaseBehaviourActor actor = (behaviourActors[i] as ThrowGraphicAtCharacterBaseBehaviourActor);

                actor.actions = data.throwGraphicAtCharacterSerializer.actions;
                actor.turns = data.throwGraphicAtCharacterSerializer.turns;
                actor.parameters = data.throwGraphicAtCharacterSerializer.parameters;
            }
        }
    }
    #endregion

    #region Events
    protected void RaiseTileSpawnNeeded(AbstractBoardPiece targetPiece)
    {
        if (OnTileSpawnNeeded != null)
        {
            OnTileSpawnNeeded(this, targetPiece);
        }
    }

    protected void RaiseTileDestructionNeeded(AbstractBoardPiece targetPiece)
    {
        if (OnTileDestructionNeeded != null)
        {
            OnTileDestructionNeeded(this, targetPiece);
        }
    }

    protected void RaiseBoardPieceRemovalNeeded(AbstractBoardPiece targetPiece)
    {
        if (OnBoardPieceRemovalNeeded != null)
        {
            OnBoardPieceRemovalNeeded(this, targetPiece);
        }
    }

    protected void RaiseSteppedShotNeeded(AbstractBoardPiece targetPiece, Vector3 originPosition)
    {
        if (OnSteppedShotNeeded != null)
        {
            OnSteppedShotNeeded(this, targetPiece, originPosition);
        }
    }

    protected void RaiseExtendBoardNeeded()
    {
        if (OnExtendBoardNeeded != null)
        {
            OnExtendBoardNeeded(this);
        }
    }

    protected void RaiseResetTargetUICounter()
    {
        if (OnResetTargetUICounter != null)
        {
            OnResetTargetUICounter(this);
        }
    }
    #endregion

    /// <summary>
    /// SpawnTile, DestroyTile and RemoveBoardPiece read parameters[0] as a piece; the as-cast
    /// yields null for another type. SteppedShot also needs parameters[1] as a Transform, whose
    /// position becomes the origin. ExtendBoard and ResetTargetUICounter take no parameters.
    /// </summary>
    public void FinalLogicChooser(FinalLogic finalLogic, params object[] parameters)
    {
        switch (finalLogic)
        {
            case FinalLogic.SpawnTile:
                RaiseTileSpawnNeeded(parameters[0] as AbstractBoardPiece);
                break;
            case FinalLogic.DestroyTile:
                RaiseTileDestructionNeeded(parameters[0] as AbstractBoardPiece);
                break;
            case FinalLogic.RemoveBoardPiece:
                RaiseBoardPieceRemovalNeeded(parameters[0] as AbstractBoardPiece);
                break;
            case FinalLogic.SteppedShot:
                RaiseSteppedShotNeeded(parameters[0] as AbstractBoardPiece, (parameters[1] as Transform).position);
                break;
            case FinalLogic.ExtendBoard:
                RaiseExtendBoardNeeded();
                break;
            case FinalLogic.ResetTargetUICounter:
                RaiseResetTargetUICounter();
                break;

            default:
                break;
        }
    }
}
