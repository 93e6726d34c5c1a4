/*
 * Sets the named character's current destroy-tiles count in the tutorial world representation to
 * destroyTilesNum, and finishes at once.
 */
using ElmeNex.Core.Utils;

public class SetCharacterDestroyTilesTutorialItem : AbstractTutorialItem
{
    public string characterName;
    public int destroyTilesNum = 0;

    public override void PlayTutorial()
    {
        Singleton<TutorialWorldRepresentationController>.Instance.SetCharacterDestroyCurrentTiles(characterName, destroyTilesNum);
    }

    public override bool IsPlayingTutorial()
    {
        return false;
    }
}
