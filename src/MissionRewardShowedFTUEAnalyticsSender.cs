/*
 * Sends once when the character reward of the mission with the configured missionId is shown, then
 * removes its listener from the mission manager.
 */
using ObnoNex.Missions;
using UnityEngine;

public class MissionRewardShowedFTUEAnalyticsSender : AbstractFTUEAnalyticsEventSender
{
    public string missionId;

    private void Awake()
    {
        MissionsManager.OnCharacterRewardShowed += HandleOnCharacterRewardShowed;
    }

    private void OnDestroy()
    {
        MissionsManager.OnCharacterRewardShowed -= HandleOnCharacterRewardShowed;
    }

    private void HandleOnCharacterRewardShowed(string missionId)
    {
        if (this.missionId == missionId)
        {
            MissionsManager.OnCharacterRewardShowed -= HandleOnCharacterRewardShowed;
            Send();
        }
    }
}
