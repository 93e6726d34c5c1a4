/*
 * Runs a list of child actions one after another as one composite action, and can loop over them.
 * InitData builds one child GameObject and component from each stored child data. OnEnter starts
 * the walk with NextActionInActionGroup. Each child is entered once CanExecute holds and any enter
 * delay has passed. Its finish event goes to HandleOnFinishActionsGroup, which exits the child,
 * may destroy it and advances. Past the last child the group either wraps or raises its own
 * finish. currentActionIndex is the shared cursor: -1 means no child is running, and CurrentAction
 * reads through it with bounds checks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ElmeNex;
using ElmeNex.Core.Utils;
using ObnoNex.Utils;
using UnityEngine;



public class ActionsGroup : AbstractAction
{

    #region PUBLIC PARAMEPTERS

    /// <summary>
    /// Configuration filled by Deserialize and copied into the runtime data by InitGroupData; its
    /// actionsDatas list is what InitData builds children from.
    /// </summary>
    public ActionsGroupData editorData = new ActionsGroupData();

    #endregion

    #region PROTECTED PARAMEPTERS

    /// <summary>
    /// Incremented each time the cursor runs past the last child, looping or not, and compared with
    /// each child's executeAfterLoops to skip children after enough passes.
    /// </summary>
    protected int executedLoops = 0;

    #endregion

    #region PRIVATE PARAMEPTERS

    /// <summary>
    /// Cursor into Data.actions; -1 before the first child and after the group finishes or is
    /// forced out. NextActionInActionGroup pre-increments it, so -1 leads to child 0.
    /// </summary>
    protected int currentActionIndex = -1;
    public string currentActionName = String.Empty;

    #endregion
    #region PROTECTED METHODS
    protected ActionsGroupData Data
    {
        get
        {
            // Explicit cast of the inherited data field; it is an ActionsGroupData only after
            // InitGroupData has run.
            return (ActionsGroupData)data;
        }
    }

    public AbstractAction CurrentAction
    {
        get
        {

            // Yields null instead of throwing for a missing list, an empty list or an out-of-range
            // index, including the resting value -1.
            return Data != null && Data.actions != null && Data.actions.Count > 0 && currentActionIndex >= 0 && currentActionIndex < Data.actions.Count
               ? Data.actions[currentActionIndex]
               : null;
        }
    }
	#endregion

    #region PUBLIC METHODS
    public void InitGroupData()
    {
        // The copy constructor copies actions and loop but not actionsDatas, which is why InitData
        // iterates editorData.actionsDatas rather than Data.
        data = new ActionsGroupData(editorData);
    }
	public override void InitData()
	{
        InitGroupData();
        foreach (AbstractActionData actionData in editorData.actionsDatas)
        {
            
            // A nested data type's full name has the form Outer+Inner, and the part before '+' is
            // used as the component type: ActionsGroup+ActionsGroupData gives ActionsGroup. If the
            // name does not resolve, type is null and the next line throws.
            String[] complexData = actionData.GetType().ToString().Split('+');
            String firstClassName = complexData[0];
            Type type = Type.GetType(firstClassName);
            var actionObj = new GameObject(type.ToString());
            AbstractAction action = (AbstractAction)actionObj.AddComponent(type);
            // The child is configured by passing its data through Serialize and Deserialize, not
            // by handing over the data object itself.
            Dictionary<string, object> data = actionData.Serialize();
            action.Deserialize(data);
            action.transform.parent = transform;
            
            Data.actions.Add(action);

            // Nested groups only get InitGroupData here, not InitData, so their own children are
            // not built by this call.
            if (!firstClassName.Equals("ActionsGroup"))
            {
                action.InitData();
            }
            else {
                ((ActionsGroup)action).InitGroupData();
            }
		}
	}

    public override void InitComponent()
    {
        // Initialises this component first, then each child in list order; Data.actions must
        // already have been filled by InitData.
        base.InitComponent();
        foreach (AbstractAction action in Data.actions)
        {
            action.InitComponent();
        }

    }

    public override void DestroyComponent()
    {
        // Guards against a group whose data or child list was never set up.
        if(Data != null && Data.actions != null)
        foreach (AbstractAction action in Data.actions)
        {
            action.DestroyComponent();
        }

        // The running child is unsubscribed after all children are torn down; the base teardown
        // runs last.
        if (CurrentAction != null)
        {
            CurrentAction.OnFinishAction -= HandleOnFinishActionsGroup;
        }
        base.DestroyComponent();
    }



    public override void OnEnter()
    {
        // Starts the first child before the base enter logic runs; with an empty, non-looping list
        // the group raises its finish here, still before base.OnEnter.
        NextActionInActionGroup();
        base.OnEnter();
    }

    public override void OnUpdate()
    {
        // Per-frame updates are forwarded only to the child at the cursor.
        base.OnUpdate();
        if (CurrentAction != null)
        {
            CurrentAction.OnUpdate();
        }
    }

    public override void ForcedStateExit()
    {
        // Exits the running child and detaches its finish handler, then parks the cursor at -1 so
        // CurrentAction becomes null; executedLoops is kept.
        base.ForcedStateExit();
        if (CurrentAction != null)
        {
            CurrentAction.ForcedStateExit();
            CurrentAction.OnExit();
            CurrentAction.OnFinishAction -= HandleOnFinishActionsGroup;
        }
        currentActionIndex = -1;
    }
    public override void ForcedStateEnter()
    {
        base.ForcedStateEnter();
        // Forwards the forced enter to the child at the cursor, if there is one.
        if (CurrentAction != null)
        {
            CurrentAction.ForcedStateEnter();
        }
    }

    /// <summary>
    /// Advances the cursor and decides what happens to the child it lands on. A child is started
    /// when its executeOnKey is empty or reads true and it has not passed its executeAfterLoops
    /// limit. A gated child is skipped, right away, or one frame later if it is the last child of a
    /// looping group.
    /// </summary>
    public void NextActionInActionGroup()
    {
        currentActionIndex++;

        // One pass is complete. With 3 children the index goes from 2 to 3, executedLoops goes up
        // by one, and the cursor resets to -1 (finish) or 0 (loop).
        if (currentActionIndex >= Data.actions.Count)
        {
            currentActionIndex = -1;

            executedLoops++;

            if (!Data.loop)
            {
                // Finish execution in this action group
                RaiseOnFinishAction();
                return;
            }
            else
            {
                currentActionIndex = 0;
            }
        }

        // The key is read as a bool with false as the default, so a gated child is skipped until
        // its key holds true.
        if (String.IsNullOrEmpty(CurrentAction.data.executeOnKey) ||
                this.GetTemporalData<bool>(CurrentAction.data.executeOnKey, false))
        {
            // If it is a loop action excuting extra loop skip this action
            if (CurrentAction.data.executeAfterLoops > 0 && executedLoops >= CurrentAction.data.executeAfterLoops)
            {
                // Skipping recurses straight to the next child; once every child is skipped the
                // group finishes instead.
                if (Data.actions.All(a => a.data.executeAfterLoops > 0 && executedLoops >= a.data.executeAfterLoops))
                {
                    // Example: executedLoops is 2 and every child has executeAfterLoops of 1 or 2,
                    // so none can run. The cursor is parked first so RaiseOnFinishAction finishes
                    // the group itself instead of forwarding to a child.
                    currentActionIndex = -1;
                    RaiseOnFinishAction();
                    return;
                }
                NextActionInActionGroup();
                return;
            }

            // Entry goes through a coroutine because the child may have to wait for CanExecute and
            // an enter delay.
            StartCoroutine(ExecuteNextAction());
        }
        else if (Data.loop && currentActionIndex == Data.actions.Count - 1)
        {
            // A looping group skips its gated last child on the next frame, so children that all
            // wait on unset keys are polled once a frame instead of recursing without end.
            StartCoroutine(SkipAfterFrame(CurrentAction));
        }
        else
        {
            // The gated child is treated as finished: it gets OnExit without having been entered,
            // and the cursor moves on in the same call.
            HandleOnFinishActionsGroup();
        }
    }

    private IEnumerator SkipAfterFrame(AbstractAction skipped)
    {
        yield return null;
        // The identity check drops the skip if ChangeState, a forced exit or another finish moved
        // the cursor during the frame.
        if (CurrentAction == skipped) HandleOnFinishActionsGroup();
    }

    private IEnumerator ExecuteNextAction()
    {
        // Polls CanExecute once per frame, then enters the child right away or after
        // enterAfterDelay seconds via DoAfterSeconds.
        while (!CurrentAction.CanExecute)
        {
            yield return null;
        }

        // Wait For Delay if any
        Action callback = delegate ()
        {
            // Re-checked because the cursor may have been parked during the delay. The handler is
            // attached before OnEnter so a child that finishes inside OnEnter is still handled.
            if (CurrentAction != null)
            {
                CurrentAction.OnFinishAction += HandleOnFinishActionsGroup;
                CurrentAction.OnEnter();
            }
        };

        if (CurrentAction.data.enterAfterDelay > 0)
        {
            Singleton<RenneZoUtils>.Instance.DoAfterSeconds(CurrentAction.data.enterAfterDelay, callback);
        }
        else
        {
            callback();
        }

    }

	#endregion

    #region Inherited Methods
    public override String GetName()
    {
        // Joins the group's own name and each child's name with '+', in list order.
        String name = base.GetName();
        foreach (AbstractAction x in Data.actions)
        {

            name += "+" + x.GetName();
        }
        return name;
    }


    /// <summary>
    /// While a child is current, finishing the group is passed on to that child. The group raises
    /// its own finish only when the cursor is parked, with executing set to true first.
    /// </summary>
    public override void RaiseOnFinishAction()
    {
        // If there is not current action, finish the actions group
        if (CurrentAction == null)
        {
            executing = true;
            base.RaiseOnFinishAction();
        }
        else
        {
            CurrentAction.RaiseOnFinishAction();
        }
    }

    #endregion

    #region PRIVATE METHODS
    /// <summary>
    /// Finish handler for children: it exits and unsubscribes the current child, removes it if
    /// destroyAfterExecute is set, then advances. Removal shifts later children down one, so the
    /// cursor steps back. Removing child 1 of 3 leaves the cursor at 0, and the next advance lands
    /// on the former child 2, now at index 1.
    /// </summary>
    private void HandleOnFinishActionsGroup()
    {
        if (CurrentAction != null)
        {
            CurrentAction.OnExit();

            CurrentAction.OnFinishAction -= HandleOnFinishActionsGroup;

            if (CurrentAction.data.destroyAfterExecute)
            {
                CurrentAction.DestroyComponent();
                Data.actions.Remove(CurrentAction);
                currentActionIndex--;
            }

            NextActionInActionGroup();
        }

    }

    /// <summary>
    /// Jumps to the child whose actionName equals stateName. The running child is left through
    /// OnExit and ForcedStateExit first. Nothing happens when no child is current.
    /// </summary>
    public void ChangeState(string stateName)
    {

        for (int i = 0; i < Data.actions.Count; i++)
        {
            AbstractAction actionToChange = Data.actions[i];
            if (actionToChange != null && actionToChange.data.actionName.Equals(stateName) && CurrentAction != null)
            {
                CurrentAction.OnExit();
                CurrentAction.OnFinishAction -= HandleOnFinishActionsGroup;
                CurrentAction.ForcedStateExit();

                int targetIndex = i;
                // If the current child is removed and sat before the target, the target moves down
                // one: current 0 and target 2 give target 1 after removal.
                if (CurrentAction.data.destroyAfterExecute)
                {
                    if (currentActionIndex < i)
                    {
                        targetIndex--;
                    }
                    CurrentAction.DestroyComponent();
                    Data.actions.Remove(CurrentAction);
                    currentActionIndex--;
                }

                // Putting the cursor one before the target lets NextActionInActionGroup's
                // increment land on it, so the target still passes through the key and loop
                // checks.
                currentActionIndex = targetIndex - 1;
                NextActionInActionGroup();

            }
        }
    }
    #endregion



    #region SERIALIZATION CLASS

    /// <summary>
    /// Wraps the data under the runtime class name, for example ActionsGroup, the key
    /// CharacterActions.Deserialize resolves back into a type.
    /// </summary>
    public override Dictionary<string, object> Serialize()
    {
        return new Dictionary<string, object>()
        {
            { GetType().Name, Data.Serialize() }
        };
    }

    public override void Deserialize(object jsonData)
    {
        // Replaces only editorData; the runtime data stays as it is until InitGroupData copies it
        // again.
        editorData = new ActionsGroupData();
        editorData.Deserialize(jsonData);
    }

    /// <summary>
    /// Serializable group settings: the loop flag, the child configurations and the runtime child
    /// components.
    /// </summary>
    [Serializable]
    public class ActionsGroupData : AbstractActionData
    {


        #region Public Parameters

        public bool loop;
        /// <summary>
        /// Runtime child components, filled by InitData and never written by Serialize.
        /// </summary>
        public List<AbstractAction> actions;
        /// <summary>
        /// Child configurations; these are serialized and used by InitData to create children.
        /// </summary>
        public List<AbstractActionData> actionsDatas;

        public Transform parent;

        #endregion
        #region CONSTRUCTOR

        /// <summary>
        /// Copies the given list, so later changes to the caller's list do not reach this data;
        /// actions is not assigned here.
        /// </summary>
        public ActionsGroupData(string name, List<AbstractActionData> _actionsDatas, bool _loop = false)
        {
            actionName = name;


            actionsDatas = new List<AbstractActionData>(_actionsDatas);
            loop = _loop;
        }

        /// <summary>
        /// New list holding the same child components; actionsDatas is not copied.
        /// </summary>
        public ActionsGroupData(ActionsGroupData other) : base(other)
        {
            actions = other.actions != null ? new List<AbstractAction>(other.actions) : new List<AbstractAction>();
            loop = other.loop;
        }

        public ActionsGroupData() : base()
        {
            actions = new List<AbstractAction>();
        }

        #endregion

        #region INHERITED METHODS

        /// <summary>
        /// needAnimator makes a parent group's Deserialize pass its animator to this data, which
        /// SetAnimator then passes on to each child.
        /// </summary>
        public override void InitFlags()
        {
            base.InitFlags();
            showInLevelEditor = true;
            needAnimator = true;
        }


        public override void ShowingInEditor()
        {
            base.ShowingInEditor();

            foreach (AbstractActionData actionData in actionsDatas)
            {
                actionData.ShowingInEditor();
            }
        }

        public override string GetName()
        {
            string name = String.Empty;
            foreach (AbstractActionData actionData in actionsDatas)
            {
                // Concatenates, with no separator, the part of each child's name before its first
                // '+'.
                name += actionData.GetName().Split("+"[0])[0];
            }
            return name;
        }
        public override void SetAnimator(CharacterAnimator _animator)
        {
            base.SetAnimator(_animator);
            if (actionsDatas != null && actionsDatas.Count > 0)
            {
                foreach (AbstractActionData actionData in actionsDatas)
                {
                    actionData.SetAnimator(_animator);
                }
            }
        }

        /// <summary>
        /// Each child is written as a one-entry dictionary keyed by its data class's short name,
        /// e.g. "ActionsGroupData" mapped to its fields, which Deserialize maps back to a type.
        /// </summary>
        public override Dictionary<string, object> Serialize()
        {
            Dictionary<string, object> serialized = base.Serialize();

            serialized.Add("loop", loop);

            List<Dictionary<string, object>> actionsData = new List<Dictionary<string, object>>();

            if (actionsDatas != null)
            {
                foreach (AbstractActionData action in actionsDatas)
                {
                    Dictionary<string, object> actionData = new Dictionary<string, object>();
                    actionData.Add(action.GetType().Name, action.Serialize());
                    actionsData.Add(actionData);
                }
            }

            // Stored as an array to match the cast in Deserialize.
            serialized.Add("actionsDatas", actionsData.ToArray());

            return serialized;
        }

        public override void Deserialize(object jsonData)
        {
            base.Deserialize(jsonData);
            Dictionary<string, object> serializedObjest = (Dictionary<string, object>)jsonData;

            loop = serializedObjest.TryGetValue("loop", false);

            Dictionary<string, object>[] serializedActionDataDict = null;
            // A missing key or a value of another type ends in the empty catch, and the previous
            // actionsDatas is kept.
            try
            {
                serializedActionDataDict = (Dictionary<string, object>[])serializedObjest["actionsDatas"];
            }
            catch (Exception) { }

            if (serializedActionDataDict != null)
            {
                actionsDatas = new List<AbstractActionData>();

                foreach (var actionActionsData in serializedActionDataDict)
                {
                    List<KeyValuePair<string, object>> dataList = actionActionsData.ToList();

                    foreach (KeyValuePair<string, object> key_value in dataList)
                    {
                        string key = key_value.Key;

                        // Rebuilds the nested type name from the key: ActionsGroupData becomes
                        // ActionsGroup+ActionsGroupData. Replace removes every occurrence of
                        // "Data" in the key.
                        string typeName = key.Replace("Data", string.Empty);

                        Type type = Type.GetType(typeName + "+" + key);

                        // A name that does not resolve gives null, and that entry is logged and
                        // skipped.
                        AbstractActionData data = type != null ? (AbstractActionData)Activator.CreateInstance(type) : null;
                        if (data != null)
                        {

                            data.Deserialize(key_value.Value);
                            // InitFlags runs after Deserialize and before the needAnimator check
                            // below.
                            data.InitFlags();

                            if (data.needAnimator)
                            {
                                data.SetAnimator(animtorController);
                            }

                            actionsDatas.Add(data);
                        }
                        else {
                            Debug.LogError("ActionGroups - The type '"+type+"' not found.");
                        }
                    }
                }
            }
        }

        #endregion
    }
    #endregion

}
