/*
 * Runs the map missions process when the missions manager has map missions to show, and completes
 * when its static finish event fires. Both the handler and the finalizer remove the subscription.
 */
using System;
using UnityEngine;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.Missions;
using UnityEngine.SceneManagement;

public class ShowMissions : FlowAction
{
    public ShowMissions() : base()
    {
    }

    public ShowMissions(string group) : base(group)
    {

    }

    public ShowMissions(string group, Type jumpToActionWhenCompleted) : base(group, jumpToActionWhenCompleted)
    {

    }

    public ShowMissions(string group, Type jumpToActionWhenCompleted, Type jumpToActionWhenConditionNotMet) : base(group, jumpToActionWhenCompleted, jumpToActionWhenConditionNotMet)
    {

    }
    ~ShowMissions()
    {
        // Removing a handler that is not attached does nothing, so this is harmless after the
        // normal unsubscribe.
        MissionsManager.OnFinishMapMissionsProcess -= OnFinishMapMissionsProcess;
    }


    protected override void Init()
    {
    }

    protected override bool CheckCondition()
    {
        return Singleton<DordaTo>.Instance.missionsManager.HasMapMissionsToShow;
    }

    protected override void Action()
    {
        // Subscribed before starting the process so a finish raised during the call is heard.
        MissionsManager.OnFinishMapMissionsProcess += OnFinishMapMissionsProcess;
        Singleton<DordaTo>.Instance.missionsManager.ExecuteMapMissionsProcess(false);
    }

    private void OnFinishMapMissionsProcess()
    {
        MissionsManager.OnFinishMapMissionsProcess -= OnFinishMapMissionsProcess;
        ActionCompleted();
    }
}
