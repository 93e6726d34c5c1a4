using System;
using ElmeNex.Core.Utils;

/// <summary>
/// Plays the tutorial items once, on the first turn update at which the named character's turn
/// count equals turnNumber.
/// </summary>
public class OnCharacterReachedTurnLauncher : AbstractTutorialLauncher
{
    public String characteName;

    public Int32 turnNumber;

    private void Awake()
    {
        UICounterPanel.OnUpdatedCurrentTurn += HandleOnUpdatedCurrentTurn;
    }

    private void OnDestroy()
    {
        UICounterPanel.OnUpdatedCurrentTurn -= HandleOnUpdatedCurrentTurn;
    }

    private void HandleOnUpdatedCurrentTurn(int currentTurn)
    {
        // The panel's currentTurn argument is ignored and the count comes from
        // TutorialWorldRepresentationController. Because the test is equality, a count that skips
        // past turnNumber between updates never fires.
        int number = Singleton<TutorialWorldRepresentationController>.Instance.GetCharacterCurrentTurns(characteName);

        if (number == turnNumber)
        {
            UICounterPanel.OnUpdatedCurrentTurn -= HandleOnUpdatedCurrentTurn;

            PlayTutorialItems();
        }
    }
}
