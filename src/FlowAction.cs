using DebugTools;
using System;

/// <summary>
/// This class encapsulates an action that is aware of its own condition and executes conditional logic. It bubbles up information about what
/// it has done, so that higher level controllers can decide about what further actions (if any) should be taken.
/// 
/// Implementors of MapAction are required to implement three methods:
/// Init()         It gets called before CheckCondition(), and should be used to set up your action.
/// 
/// CheckCondition()  It should return a boolean indicating whether the condition to execute this action is met. In this way, this class
/// encapsulates the evaluation of the action's conditions within itself.
/// 
/// Action()       Conditional execution happens here. All the code that this action should run when CheckCondition() is satisfied goes here.
/// 
/// </summary>
public abstract class FlowAction
{
    /// <summary>
    /// This event is triggered when the action has completed.
    /// 
    /// 1. reference to this FlowAction
    /// 2. class type the next FlowAction action should be. If null, the manager should grab the next FlowAction in the list
    /// 
    /// </summary>
    public event Action<FlowAction, Type> OnActionCompleted;

    /// <summary>
    /// This event is triggered when the precondition of this FlowAction was NOT met. This is useful if you have a FlowAction that specifies a condition for executing an action, and another action you also want to execute
    /// if the condition evaluates to false.
    /// 
    /// 1. reference to this FlowAction
    /// 2. class type the next FlowAction action should be. If null, the manager should grab the next FlowAction in the list
    /// </summary>
    public event Action<FlowAction, Type> OnConditionNotMet;
    public string Group { get; private set; }
    public Type ActionWhenCompleted { get; private set; }
    public Type ActionWhenConditionNotMet { get; private set; }

    /// <summary>
    /// Runs Init, then either Action or ConditionNotMet. Action must call ActionCompleted itself,
    /// which lets a step finish later, after an animation.
    /// </summary>
    public void Evaluate()
    {
        Debugger.LogVerbose("Evaluating MapAction: " + this.GetType());
        Init();

        if (CheckCondition())
        {
            Debugger.LogDebug("MapAction: " + this.GetType() + " condition TRUE. Executing action.");
            Action();
        }
        else
        {
            ConditionNotMet();
        }
    }

    protected abstract void Init();
    protected abstract bool CheckCondition();
    protected abstract void Action();
    /// <summary>
    /// Without this call the flow stops at this step, since no other path raises OnActionCompleted.
    /// </summary>
    protected void ActionCompleted()
    {
        Debugger.LogDebug("MapAction: " + this.GetType() + " Action completed.");
        if (OnActionCompleted != null)
        {
            OnActionCompleted(this, ActionWhenCompleted);
        }
    }

    private void ConditionNotMet()
    {
        Debugger.LogDebug("MapAction: " + this.GetType() + " condition FALSE. Condition not met.");
        if (OnConditionNotMet != null)
        {
            OnConditionNotMet(this, ActionWhenConditionNotMet);
        }
    }

    /// <summary>
    /// A null next type means the manager takes the following action in its list.
    /// </summary>
    protected FlowAction()
    {
        Group = null;
        ActionWhenCompleted = null;
        ActionWhenConditionNotMet = null;
    }

    /// <summary>
    /// Steps sharing a group name are passed to the manager together (e.g. "PathAndMapSync"); which
    /// types to jump to is still left null here.
    /// </summary>
    protected FlowAction(string group)
    {
        Group = group;
    }
    protected FlowAction(string group, Type actionWhenCompleted) : this(group)
    {
        ActionWhenCompleted = actionWhenCompleted;
    }

    protected FlowAction(string group, Type actionWhenCompleted, Type actionWhenConditionNotMet) :
        this(group, actionWhenCompleted)
    {
        ActionWhenConditionNotMet = actionWhenConditionNotMet;
    }
}
