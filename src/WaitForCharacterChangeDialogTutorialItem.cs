/*
 * Waits, from the moment PlayTutorial subscribes, until CharacterTutorialWindowLogic reports a
 * change to the configured dialogIndex. The handler then unsubscribes and ends the step. Dialog
 * changes before PlayTutorial are not seen, and OnDestroy removes the handler if no match arrived.
 */
using ObnoNex.UI.Windows;

public class WaitForCharacterChangeDialogTutorialItem : AbstractTutorialItem
{
    public int dialogIndex;
    private bool tutorialFinished;

    protected override void OnDestroy()
    {
        base.OnDestroy();

        CharacterTutorialWindowLogic.OnChangeDialog -= HandleOnOnChangeDialog;
    }

    public override void PlayTutorial()
    {
        CharacterTutorialWindowLogic.OnChangeDialog += HandleOnOnChangeDialog;
    }

    public override bool IsPlayingTutorial()
    {
        return !tutorialFinished;
    }

    private void HandleOnOnChangeDialog(int dialogIndex)
    {
        if (dialogIndex == this.dialogIndex)
        {
            CharacterTutorialWindowLogic.OnChangeDialog -= HandleOnOnChangeDialog;
            tutorialFinished = true;
        }
    }
}
