/*
 * Sets the named character's turn number through the tutorial world representation controller and
 * finishes at once.
 */
using ElmeNex.Core.Utils;

public class SetCharacterTurnTutorialItem : AbstractTutorialItem
{
    public string characterName;
    public int turnNum = 0;
    public override void PlayTutorial()
    {
        Singleton<TutorialWorldRepresentationController>.Instance.SetCharacterTurnNumber(characterName, turnNum);
    }
    public override bool IsPlayingTutorial()
    {
        return false;
    }
}
