/*
 * Asks the missions manager to run the reward sequence for the configured missionId, optionally
 * showing the missions popup afterward. The step does not wait for that sequence to finish.
 */
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.UI.Windows;

public class ExecuteRewardsMissionTutorialItem : AbstractTutorialItem
{
    public string missionId;
    public bool showMissionsPopupOnFinish;
    
    public override void PlayTutorial()
    {
        Singleton<DordaTo>.Instance.missionsManager.ExecuteRewardsSequenceForMissionId(missionId,showMissionsPopupOnFinish);
    }

    public override bool IsPlayingTutorial()
    {
        return false;
    }
}
