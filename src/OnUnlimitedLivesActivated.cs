/*
 * Plays the tutorial items each time unlimited lives are activated while this object exists; the
 * handler never unsubscribes itself.
 */
using ObnoNex.HealthSystem;

public class OnUnlimitedLivesActivated : AbstractTutorialLauncher
{
    void Awake()
    {
        HealthController.OnUnlimitedLivesActivated += UnlimitedLivesActivated;
    }

    void OnDestroy()
    {
        HealthController.OnUnlimitedLivesActivated -= UnlimitedLivesActivated;
    }

    void UnlimitedLivesActivated()
    {
        PlayTutorialItems();
    }
}
