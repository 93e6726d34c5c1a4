/*
 * Opens the level info of the map button for a one-based level number. It does nothing when no
 * button exists for that level, and finishes at once.
 */
using ElmeNex.Core.Utils;
using ObnoNex.Maps;
using ObnoNex.Maps.Bases.Abstract;
using UnityEngine;

public class OpenButtonLevelInfoTutorialItem : AbstractTutorialItem
{
    public int levelNumber;

    public override void PlayTutorial()
    {
        // For example, levelNumber 5 looks up index 4.
        AbstractLevelButton levelButton = Singleton<MapFSM>.Instance.pathDrawer.GetBaseFromLevelIndex(levelNumber - 1);

        if (levelButton == null)
        {
            return;
        }

        levelButton.OpenButtonLevelInfo();
    }

    public override bool IsPlayingTutorial()
    {
        return false;
    }
}
