/*
 * Sets the tutorial board extender controller's current tiles to destroyTilesNum, which defaults
 * to zero, and finishes at once.
 */
using ElmeNex.Core.Utils;

public class SetBoardExtenderDestroyTilesTutorialItem : AbstractTutorialItem
{
    public int destroyTilesNum = 0;

    public override void PlayTutorial()
    {
        Singleton<TutorialBoardController>.Instance.SetBoardExtenderControllerCurrentTiles(destroyTilesNum);
    }

    public override bool IsPlayingTutorial()
    {
        return false;
    }
}
