/*
 * Sends once when the mission manager finishes a character's level-up sequence for the configured
 * characterName, then stops listening.
 */
using ObnoNex.Missions;
using UnityEngine;

public class MissionCharacterLevelUpCompletedFTUEAnalyticsSender : AbstractFTUEAnalyticsEventSender
{
    public string characterName;

    private void Awake()
    {
        MissionsManager.OnCharacterLevelUpCompleteSequence += HandleOnCharacterLevelUpCompleteSequence;
    }

    private void OnDestroy()
    {
        MissionsManager.OnCharacterLevelUpCompleteSequence -= HandleOnCharacterLevelUpCompleteSequence;
    }

    private void HandleOnCharacterLevelUpCompleteSequence(string characterName)
    {
        if (this.characterName == characterName)
        {
            MissionsManager.OnCharacterLevelUpCompleteSequence -= HandleOnCharacterLevelUpCompleteSequence;
            Send();
        }
    }
}
