/*
 * Base for character actions that are configured through a serializable data object, stored as
 * string-keyed dictionaries and driven by outside calls to OnEnter, OnUpdate and finish. A
 * subclass builds its data in InitData. InitComponent can then hold execution behind a static
 * board event, clearing CanExecute until that event first fires. Finishing clears the executing
 * flag, can write a flag into the owning Character's shared temporal data, and notifies through
 * OnFinishAction. DestroyComponent removes the event subscription and destroys the whole game
 * object, and it also runs from Unity's OnDestroy.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public abstract class AbstractAction : MonoBehaviour
{
    [Serializable]
    public class AbstractActionData
    {
        /// <summary>
        /// Names the shared data slots an action can refer to; GetKeyString turns each value into
        /// its string key.
        /// </summary>
        [Serializable]
        public enum ActionKey
        {
            currentBoardPiece,
            prevBoardPiece,
            nextBoardPiece,
            boardSize
        }

        /// <summary>
        /// Board event that InitComponent waits for before the action may run; None lets it run at
        /// once.
        /// </summary>
        public enum BoardEvents
        {
            None,
            OnBoardInitiated,
            OnGameStarted,
            OnNewMove
        }

        public string actionName = string.Empty;
        public float enterAfterDelay = 0;

        public BoardEvents executeOnEvent = BoardEvents.None;

        public int executeAfterLoops = 0;
        public string executeOnKey = string.Empty;
        public bool destroyAfterExecute = false;

        public string keyForManageData = string.Empty;

        /// <summary>
        /// Key written as true into the character's temporal data when the action finishes; an
        /// empty string writes nothing.
        /// </summary>
        public string keySettedOnFinish = string.Empty;

        /// <summary>
        /// Hidden from the inspector and reset by InitFlags; subclasses override InitFlags to raise
        /// them, as AnimationActionData does for needAnimator.
        /// </summary>
        [HideInInspector]
        public bool showInLevelEditor = false;
        [HideInInspector]
        public bool needAnimator = false;
        protected CharacterAnimator animtorController;

        protected bool isShowingInEditor = false;

        /// <summary>
        /// Copy constructor used by InitData implementations, so the runtime data is a separate
        /// object from the inspector data; the editor flags, animator and isShowingInEditor are not
        /// copied.
        /// </summary>
        public AbstractActionData(AbstractActionData other)
        {
            this.actionName = other.actionName;
            this.enterAfterDelay = other.enterAfterDelay;
            this.destroyAfterExecute = other.destroyAfterExecute;
            this.executeAfterLoops = other.executeAfterLoops;
            this.executeOnKey = other.executeOnKey;
            this.executeOnEvent = other.executeOnEvent;
            this.keyForManageData = other.keyForManageData;
            this.keySettedOnFinish = other.keySettedOnFinish;
        }
        public AbstractActionData()
        {
            this.actionName = string.Empty;
            this.enterAfterDelay = 0;
            this.destroyAfterExecute = false;
            this.executeAfterLoops = 0;
            this.executeOnKey = string.Empty;
            this.executeOnEvent = BoardEvents.None;
            this.keyForManageData = string.Empty;
            this.keySettedOnFinish = string.Empty;
        }

        public virtual void InitFlags()
        {
            showInLevelEditor = false;
            needAnimator = false;
        }
        public virtual void ShowingInEditor()
        {
            isShowingInEditor = true;
        }

        public virtual void SetAnimator(CharacterAnimator _animator)
        {
            animtorController = _animator;
        }

        /// <summary>
        /// Builds a flat dictionary with one entry per field. The enum is stored as its int value
        /// so Deserialize can cast it back, and subclasses add their own keys to this dictionary.
        /// </summary>
        public virtual Dictionary<string, object> Serialize()
        {
            return new Dictionary<string, object>
            {
                { "actionName", actionName },
                { "enterAfterDelay", enterAfterDelay },
                { "destroyAfterExecute", destroyAfterExecute },
                { "executeAfterLoops", executeAfterLoops },
                { "executeOnKey", executeOnKey },
                { "executeOnEvent", (int)executeOnEvent },
                { "keyForManageData", keyForManageData },
                { "keySettedOnFinish", keySettedOnFinish }
            };
        }
        public virtual void Deserialize(object jsonData)
        {
            // The argument must be the dictionary form produced by Serialize; any other type makes
            // this cast throw InvalidCastException.
            var data = (Dictionary<string, object>)jsonData;
            // Each key is read with a default value that matches the field's initial value.
            actionName = ObnoNex.Utils.RenneZoUtils.TryGetValue(data, "actionName", string.Empty);
            enterAfterDelay = ObnoNex.Utils.RenneZoUtils.TryGetValue(data, "enterAfterDelay", 0f);
            executeAfterLoops = ObnoNex.Utils.RenneZoUtils.TryGetValue(data, "executeAfterLoops", 0);
            executeOnKey = ObnoNex.Utils.RenneZoUtils.TryGetValue(data, "executeOnKey", string.Empty);
            executeOnEvent = (BoardEvents)ObnoNex.Utils.RenneZoUtils.TryGetValue(data, "executeOnEvent", 0);
            destroyAfterExecute = ObnoNex.Utils.RenneZoUtils.TryGetValue(data, "destroyAfterExecute", false);
            keyForManageData = ObnoNex.Utils.RenneZoUtils.TryGetValue(data, "keyForManageData", string.Empty);
            keySettedOnFinish = ObnoNex.Utils.RenneZoUtils.TryGetValue(data, "keySettedOnFinish", string.Empty);
        }

        public virtual string GetName()
        {
            // An unnamed action shows its runtime type name, for example
            // AbstractAction+AbstractActionData for the base data type, because nested types print
            // with a plus sign.
            return string.IsNullOrEmpty(actionName) ? this.GetType().ToString() : actionName;
        }

        /// <summary>
        /// Describes which tiles count as a match: by tile type, or by color when isByColor is set,
        /// with optional rejection of blocked or empty board pieces.
        /// </summary>
        [Serializable]
        public class TileSpawnInfo
        {
            [TileType]
            public int tileType;
            public bool isByColor = false;
            [Colors]
            public int tileColor;
            public bool excludeBlocked = true;
            public bool excludeEmpty = true;
            /// <summary>
            /// The default depends on the path: true here and when deserialized, but false when the
            /// parameterized constructor is called without that argument.
            /// </summary>
            public bool findTriggersIfColor = true;

            public TileSpawnInfo()
            {

            }
            public TileSpawnInfo(int _tileType, bool _isByColor, int _tileColor, bool _excludeBlocked = true, bool _excludeEmpty = true, bool _findTriggersIfColor = false)
            {
                tileType = _tileType;
                isByColor = _isByColor;
                tileColor = _tileColor;
                excludeBlocked = _excludeBlocked;
                excludeEmpty = _excludeEmpty;
                findTriggersIfColor = _findTriggersIfColor;
            }

            public TileSpawnInfo(TileSpawnInfo other)
            {
                this.tileType = other.tileType;
                this.tileColor = other.tileColor;
                this.isByColor = other.isByColor;
                this.excludeBlocked = other.excludeBlocked;
                this.excludeEmpty = other.excludeEmpty;
                this.findTriggersIfColor = other.findTriggersIfColor;
            }

            public Dictionary<string, object> Serialize()
            {
                return new Dictionary<string, object>
                {
                    { "tileType", tileType },
                    { "isByColor", isByColor },
                    { "tileColor", tileColor },
                    { "excludeBlocked", excludeBlocked },
                    { "excludeEmpty", excludeEmpty },
                    { "findTriggersIfColor", findTriggersIfColor }
                };
            }

            public void Deserialize(object jsonData)
            {
                var data = (Dictionary<string, object>)jsonData;
                tileType = ObnoNex.Utils.RenneZoUtils.TryGetValue(data, "tileType", 0);
                isByColor = ObnoNex.Utils.RenneZoUtils.TryGetValue(data, "isByColor", false);
                tileColor = ObnoNex.Utils.RenneZoUtils.TryGetValue(data, "tileColor", 0);
                excludeBlocked = ObnoNex.Utils.RenneZoUtils.TryGetValue(data, "excludeBlocked", true);
                excludeEmpty = ObnoNex.Utils.RenneZoUtils.TryGetValue(data, "excludeEmpty", true);
                findTriggersIfColor = ObnoNex.Utils.RenneZoUtils.TryGetValue(data, "findTriggersIfColor", true);
            }

            /// <summary>
            /// Example: with isByColor true, tileColor 2 and findTriggersIfColor false, a colored
            /// tile of color 2 matches only if its type also equals tileType. With
            /// findTriggersIfColor true, any color-2 tile matches whatever its type. A tile that
            /// cannot have a color is compared by type alone.
            /// </summary>
            public bool IsSameTile(AbstractTile other)
            {
                bool result = false;
                if (other != null)
                {
                    if (isByColor && other.canHaveColor)
                    {
                        if (tileColor.Equals(other.tileColor))
                        {
                            if (!findTriggersIfColor)
                            {
                                if (other.GetTileType().Equals(tileType))
                                {
                                    result = true;
                                }
                            }
                            else
                            {
                                result = true;
                            }
                        }
                    }
                    else if (other.GetTileType().Equals(tileType))
                    {
                        result = true;
                    }
                }

                // board is dereferenced below only when result is already true, and that requires
                // other to be non-null.
                Match3BoardPiece board = other != null ? other.BoardPiece as Match3BoardPiece : null;

                // The exclusion filters run last, so a tile that matched is still rejected if its
                // board piece is blocked or empty.
                if (result && excludeBlocked)
                {
                    result = !board.IsBlocked;
                }
                if (result && excludeEmpty)
                {
                    result = !board.IsEmpty;
                }

                return result;
            }
        }
    }

    /// <summary>
    /// Shared keys for the character's temporal data; GetKeyString maps the ActionKey values onto
    /// four of them.
    /// </summary>
    public static string boardPathKey = "boardPath";
    public static string prevBoardPieceKey = "prevBoardPiece";
    public static string boardPieceKey = "boardPiece";
    public static string nextBoardPieceKey = "nextBoardPiece";
    public static string sizeOnBoardKey = "sizeOnBoard";
    public static string changeStateKey = "changedState";

    /// <summary>
    /// Runtime data that the subclass assigns in InitData; members that read it assume
    /// InitComponent has already run.
    /// </summary>
    [HideInInspector]
    public AbstractActionData data;

    /// <summary>
    /// Raised by RaiseOnFinishAction, at most once per execution, because that method checks the
    /// executing flag.
    /// </summary>
    public Action OnFinishAction;
    public Action OnDataInitialized;

    /// <summary>
    /// Found through GetComponentInParent on first access, a search that includes this object
    /// itself, and looked up again on each access while none is found.
    /// </summary>
    Character character;
    public Character Character
    {
        get
        {
            if (character == null)
            {
                character = GetComponentInParent<Character>();
            }
            return character;
        }
    }

    /// <summary>
    /// Starts true. InitComponent clears it when a board event is set, the matching event handler
    /// sets it back, and no code shown clears it again.
    /// </summary>
    bool canExecute = true;
    public bool CanExecute
    {
        get
        {
            return canExecute;
        }
    }

    protected bool executing = false;
    public bool IsExecuting
    {
        get
        {
            return executing;
        }
    }

    bool initiated = false;
    public bool IsInitiated
    {
        get
        {
            return initiated;
        }
    }

    public abstract void InitData();

    /// <summary>
    /// Order matters: InitData must create data before the callback and the event check read it,
    /// and IsInitiated turns true only at the end.
    /// </summary>
    public virtual void InitComponent()
    {
        InitData();
        if (OnDataInitialized != null)
        {
            OnDataInitialized();
        }

        // Exactly one static event is subscribed, chosen by executeOnEvent, and DestroyComponent
        // removes that same handler.
        if (data.executeOnEvent != AbstractActionData.BoardEvents.None)
        {
            canExecute = false;
            switch (data.executeOnEvent)
            {
                case AbstractActionData.BoardEvents.OnBoardInitiated:
                    Match3Logic.OnLevelLoaded += Match3Logic_OnLevelLoaded;
                    break;
                case AbstractActionData.BoardEvents.OnGameStarted:
                    Match3Logic.OnStartGame += Match3Logic_OnStartGame;
                    break;
                case AbstractActionData.BoardEvents.OnNewMove:
                    Match3TurnDirector.OnNewMove += Match3TurnDirector_OnNewMove;
                    break;
                default:
                    break;
            }
        }

        initiated = true;
    }

    void OnDestroy()
    {
        DestroyComponent();
    }

    /// <summary>
    /// Clears IsInitiated, unsubscribes the handler picked by the same switch as InitComponent, and
    /// destroys the entire game object, not just this component.
    /// </summary>
    public virtual void DestroyComponent()
    {
        initiated = false;
        // Unity's overloaded comparison makes a destroyed component equal to null, so this block
        // is skipped once the component is gone.
        if (this != null)
        {
            if (data != null && data.executeOnEvent != AbstractActionData.BoardEvents.None)
            {
                switch (data.executeOnEvent)
                {
                    case AbstractActionData.BoardEvents.OnBoardInitiated:
                        Match3Logic.OnLevelLoaded -= Match3Logic_OnLevelLoaded;
                        break;
                    case AbstractActionData.BoardEvents.OnGameStarted:
                        Match3Logic.OnStartGame -= Match3Logic_OnStartGame;
                        break;
                    case AbstractActionData.BoardEvents.OnNewMove:
                        Match3TurnDirector.OnNewMove -= Match3TurnDirector_OnNewMove;
                        break;
                    default:
                        break;
                }
            }
            Destroy(this.gameObject);
        }
    }

    public abstract Dictionary<string, object> Serialize();
    public abstract void Deserialize(object jsonData);

    /// <summary>
    /// Only marks the action as executing; subclasses extend it to start their own work.
    /// </summary>
    public virtual void OnEnter()
    {
        if (!executing)
        {
            executing = true;
        }
    }

    public virtual void OnUpdate()
    {

    }

    public virtual void OnExit()
    {

    }

    public virtual string GetName()
    {
        return string.IsNullOrEmpty(data.actionName) ? this.GetType().ToString() : data.actionName;
    }

    public virtual void ForcedStateExit()
    {
        executing = false;
    }
    public virtual void ForcedStateEnter()
    {
        executing = true;
    }
    /// <summary>
    /// Because executing is cleared before the callback, a second call does nothing, including one
    /// made from inside the callback, unless OnEnter or ForcedStateEnter ran again first.
    /// </summary>
    public virtual void RaiseOnFinishAction()
    {
        if (executing)
        {
            executing = false;

            // Publishes completion into the character's shared temporal data, where other actions
            // can test the key.
            if (!string.IsNullOrEmpty(data.keySettedOnFinish))
            {
                SetTemporalData(data.keySettedOnFinish, true);
            }
            if (OnFinishAction != null)
            {
                OnFinishAction();
            }
        }
    }

    /// <summary>
    /// The three handlers below only allow execution; their event arguments are ignored.
    /// </summary>
    private void Match3Logic_OnLevelLoaded()
    {
        canExecute = true;
    }

    private void Match3Logic_OnStartGame(int level)
    {
        canExecute = true;
    }

    private void Match3TurnDirector_OnNewMove(AbstractTile tileA, AbstractTile tileB)
    {
        canExecute = true;
    }

    /// <summary>
    /// Temporal data lives on the Character's CharacterActions, so these helpers need a Character
    /// in the parents that has a CharacterActions among its children.
    /// </summary>
    protected void SetTemporalData(string key, object value)
    {
        Character.Actions.SetTemporalData(key, value);
    }

    protected object GetTemporalData(string key)
    {
        return Character.Actions.GetTemporalData(key);
    }
    protected T GetTemporalData<T>(string key, T value)
    {
        return Character.Actions.GetTemporalData<T>(key, value);
    }

    /// <summary>
    /// Example: ActionKey.prevBoardPiece returns the current value of prevBoardPieceKey; a value
    /// outside the four cases returns an empty string.
    /// </summary>
    public static string GetKeyString(AbstractActionData.ActionKey key)
    {
        string result = string.Empty;
        switch (key)
        {
            case AbstractActionData.ActionKey.currentBoardPiece:
                result = boardPieceKey;
                break;
            case AbstractActionData.ActionKey.prevBoardPiece:
                result = prevBoardPieceKey;
                break;
            case AbstractActionData.ActionKey.nextBoardPiece:
                result = nextBoardPieceKey;
                break;
            case AbstractActionData.ActionKey.boardSize:
                result = sizeOnBoardKey;
                break;
            default:
                break;
        }
        return result;
    }

}
