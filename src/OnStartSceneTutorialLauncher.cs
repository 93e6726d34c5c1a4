/*
 * Plays the tutorial items in Start, with no condition.
 */
using ElmeNex.Core.Utils;

public class OnStartSceneTutorialLauncher : AbstractTutorialLauncher
{
    void Start ()
    {
        PlayTutorialItems ();
    }
}
