/*
 * A map tutorial launcher whose check always passes, so it always registers.
 */
using ElmeNex.Core.Utils;

public class OnStartMapTutorialLauncher : AbstractMapTutorialLauncher
{
    protected override bool CheckThrowing ()
    {
        return true;
    }
}
