/*
 * Tutorial step that asks the game UI controller to activate one power-up, passing the animate and
 * force flags; it never reports itself as still playing.
 */
using ElmeNex.Core.Utils;

public class ActivatePowerUpTutorialItem : AbstractTutorialItem
{
    #region Public members
    public int powerUp = 0;
    public bool force;
    public bool animate = true;
    #endregion

    #region Private members
    private int powerUpIndex;
    #endregion

    #region Base logic methods
    protected override void Awake()
    {
        base.Awake();
        // Converts the one-based value to zero-based: powerUp 1 gives index 0, and the default 0
        // gives -1.
        powerUpIndex = powerUp - 1;
    }

    public override void PlayTutorial()
    {
        Singleton<TutorialGameUIController>.Instance.ActivatePowerUp(powerUpIndex, animate, force);
    }

    public override bool IsPlayingTutorial()
    {
        return false;
    }
    #endregion
}
