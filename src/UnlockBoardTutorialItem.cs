/*
 * Runs the base board item setup, then unlocks the tutorial board and turns power-up input back on
 * through the static flag. It finishes at once.
 */
using ElmeNex.Core.Utils;
using ObnoNex.PowerUps.Abstract;

public class UnlockBoardTutorialItem : AbstractBoardTutorialItem
{
    public override void PlayTutorial()
    {
        base.PlayTutorial();
        Singleton<TutorialBoardController>.Instance.UnLockBoard();
		AbstractPowerUp.isPowerUpsInputEnabled = true;
    }

    public override bool IsPlayingTutorial()
    {
        return false;
    }
}
