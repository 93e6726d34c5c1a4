/*
 * Disables power-up input in the game UI, passing itself as the caller, and finishes at once. With
 * no valid game instance it only finishes.
 */
using ElmeNex.Core.Utils;
using ObnoNex.Game.Match3Engine.GameFlow;

public class PowerUpsInputLockItem : AbstractTutorialItem
{
    private bool tutorialFinished = false;
    
    public override void PlayTutorial()
    {
        if (Singleton<SWGame>.IsInstanceValid)
        {
            Singleton<SWGame>.Instance.UI.DisablePowerUpsInput(this);
        }
        tutorialFinished = true;
    }
    
    public override bool IsPlayingTutorial()
    {
        return !tutorialFinished;
    }
}
