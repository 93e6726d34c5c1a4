/*
 * Sends once when the reward for the mission with the configured missionId is collected, then
 * stops listening to later collections.
 */
using ObnoNex.Missions;
using UnityEngine;

public class MissionCollectRewardFTUEAnalyticsSender : AbstractFTUEAnalyticsEventSender
{
    public string missionId;

    private void Awake()
    {
        MissionsManager.OnCollectReward += HandleOnCollectReward;
    }

    private void OnDestroy()
    {
        MissionsManager.OnCollectReward -= HandleOnCollectReward;
    }

    private void HandleOnCollectReward(string missionId)
    {
        if (this.missionId == missionId)
        {
            MissionsManager.OnCollectReward -= HandleOnCollectReward;
            Send();
        }
    }
}
