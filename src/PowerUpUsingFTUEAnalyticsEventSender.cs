/*
 * After the configured board becomes active, counts launches of the power-up whose key equals
 * powerUpName. It sends and stops listening when the count reaches powerUpUsingTimes.
 */
using ObnoNex.PowerUps.Abstract;

public class PowerUpUsingFTUEAnalyticsEventSender : AbstractLevelFTUEAnalyticsEventSender
{
    public string powerUpName;
    public int powerUpUsingTimes = 1;

    private int currentPowerUpUsingTimes;

    protected override void OnDestroy()
    {
        base.OnDestroy();
        AbstractPowerUp.OnLaunchedPowerUp -= HandleOnLaunchedPowerUp;
    }

    protected override void LevelPlayLogic()
    {
        AbstractPowerUp.OnLaunchedPowerUp += HandleOnLaunchedPowerUp;
        currentPowerUpUsingTimes = 0;
    }

    private void HandleOnLaunchedPowerUp(AbstractPowerUp powerUp)
    {
        // Launches of other power-ups do not change the count.
        if (powerUp.powerUpKey == powerUpName)
        {
            currentPowerUpUsingTimes++;
            if (currentPowerUpUsingTimes == powerUpUsingTimes)
            {
                AbstractPowerUp.OnLaunchedPowerUp -= HandleOnLaunchedPowerUp;
                Send();
            }
        }
    }
}
