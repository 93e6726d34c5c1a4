/*
 * Waits for the player to select a power-up, then finishes. On that selection it can optionally
 * stop the parent tutorial item and hide the power-up cancel button.
 */
using ObnoNex.PowerUps.Abstract;
using ElmeNex.Core.Utils;
using ObnoNex.Game.Match3Engine.GameFlow;

public class PowerUpPushedTutorialItem : AbstractTutorialItem
{
    private bool tutorialFinished = false;

    public bool stopParent = true;
    public bool hideCancelButton = true;

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // The event is static, so it is detached here in case no selection arrived.
        AbstractPowerUp.OnSelectedPowerUp -= HandleOnSelectedPowerUp;
    }

    public override void PlayTutorial()
    {
        AbstractPowerUp.OnSelectedPowerUp += HandleOnSelectedPowerUp;
    }

    public override bool IsPlayingTutorial()
    {
        return !tutorialFinished;
    }

    private void HandleOnSelectedPowerUp(AbstractPowerUp powerUp)
    {
        // Detached first, so only the first selection is handled.
        AbstractPowerUp.OnSelectedPowerUp -= HandleOnSelectedPowerUp;

        if (stopParent) StopParent();
        if (hideCancelButton) Singleton<SWGame>.Instance.UI.HidePowerUpCancelButton();
        tutorialFinished = true;
    }

    private void StopParent()
    {
        // An item without a parent transform has nothing to stop.
        if (transform.parent == null)
        {
            return;
        }

        // Only a parent GameObject that carries an AbstractTutorialItem is stopped.
        AbstractTutorialItem parent = transform.parent.GetComponent<AbstractTutorialItem>();
        if (parent != null)
        {
            parent.StopTutorial();
        }
    }
}
