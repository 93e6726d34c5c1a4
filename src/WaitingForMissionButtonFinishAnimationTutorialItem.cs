/// <summary>
/// Ends the step at the first entry-animation-finished event from MissionButtonController after
/// PlayTutorial subscribes, whatever the mission id. The handler unsubscribes itself, and OnDestroy
/// removes it otherwise.
/// </summary>
public class WaitingForMissionButtonFinishAnimationTutorialItem : AbstractTutorialItem
{
    private bool tutorialFinished;

    protected override void OnDestroy()
    {
        base.OnDestroy();

        MissionButtonController.OnEntryAnimationFinished -= HandleOnEntryAnimationFinished;
    }

    public override void PlayTutorial()
    {
        MissionButtonController.OnEntryAnimationFinished += HandleOnEntryAnimationFinished;
    }

    public override bool IsPlayingTutorial()
    {
        return !tutorialFinished;
    }

    private void HandleOnEntryAnimationFinished(string missionId)
    {
        MissionButtonController.OnEntryAnimationFinished -= HandleOnEntryAnimationFinished;
        tutorialFinished = true;
    }
}
