/*
 * Runs the pending map tutorials when the tutorials manager has any, and completes when its static
 * finish event fires. The constructors only pass group and jump types to FlowAction.
 */
using System;
using UnityEngine;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;

public class ShowTutorial : FlowAction
{
    public ShowTutorial() : base()
    {
    }

    public ShowTutorial(string group) : base(group)
    {

    }

    public ShowTutorial(string group, Type actionWhenCompleted) : base(group, actionWhenCompleted)
    {

    }

    public ShowTutorial(string group, Type actionWhenCompleted, Type actionWhenConditionNotMet) : base(group, actionWhenCompleted, actionWhenConditionNotMet)
    {

    }

    ~ShowTutorial()
    {
        TutorialsManager.OnFinishRunningTutorials -= HandleOnFinishRunningTutorials;
    }

    protected override void Init()
    {

    }

    protected override bool CheckCondition()
    {
        return Singleton<DordaTo>.Instance.tutorialsManager.HasMapTutorialsToShow;
    }

    protected override void Action()
    {
        // Attached before the tutorials start so a finish raised during ExecuteMapTutorials still
        // completes the step; the finalizer's removal does nothing if the handler is already
        // detached.
        TutorialsManager.OnFinishRunningTutorials += HandleOnFinishRunningTutorials;

        Singleton<DordaTo>.Instance.tutorialsManager.ExecuteMapTutorials();
    }

    private void HandleOnFinishRunningTutorials()
    {
        TutorialsManager.OnFinishRunningTutorials -= HandleOnFinishRunningTutorials;
        ActionCompleted();
    }
}
