/*
 * Waits, from PlayTutorial on, for MissionsManager to report a completed level-up sequence for the
 * character whose name exactly equals characterName. The handler then unsubscribes and ends the
 * step, and OnDestroy removes it if no match came.
 */
using ObnoNex.Missions;

public class WaitingForCharacterLevelUpTutorialItem : AbstractTutorialItem
{
    public string characterName;
    private bool tutorialFinished;

    protected override void OnDestroy()
    {
        base.OnDestroy();

        MissionsManager.OnCharacterLevelUpCompleteSequence -= HandleOnCharacterLevelUp;
    }

    public override void PlayTutorial()
    {
        MissionsManager.OnCharacterLevelUpCompleteSequence += HandleOnCharacterLevelUp;
    }

    public override bool IsPlayingTutorial()
    {
        return !tutorialFinished;
    }

    private void HandleOnCharacterLevelUp(string characterName)
    {
        if (this.characterName == characterName)
        {
            MissionsManager.OnCharacterLevelUpCompleteSequence -= HandleOnCharacterLevelUp;
            tutorialFinished = true;
        }
    }
}
