using ObnoNex.PowerUps.Abstract;

/// <summary>
/// Plays the tutorial items on the first toggle of any CommonPowerUp, in either direction, then
/// detaches so it runs once.
/// </summary>
public class OnCommonPowerUpPushedTutorialLauncher : AbstractTutorialLauncher
{
    private void Awake()
    {
        CommonPowerUp.OnCommonPowerUpToggled += HandleOnCommonPowerUpToggled;
    }

    private void OnDestroy()
    {
        CommonPowerUp.OnCommonPowerUpToggled -= HandleOnCommonPowerUpToggled;
    }

    private void HandleOnCommonPowerUpToggled(CommonPowerUp obj)
    {
        CommonPowerUp.OnCommonPowerUpToggled -= HandleOnCommonPowerUpToggled;

        PlayTutorialItems();
    }
}
