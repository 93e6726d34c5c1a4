using System;
using System.Collections.Generic;
using ElmeNex.Core.Utils;

/// <summary>
/// After level init, watches tile creation. Plays the items the first time a tile whose type is in
/// tileTypes appears on the matching board, optionally only if the player created it.
/// </summary>
public class OnCreateTileTutorialLauncher : OnInitLevelTutorialLauncher
{

    [TileTypeAttribute]
    public List<int> tileTypes;

    public int levelPosition = -1;

    public Boolean createdByPlayer = true;

    private void OnDestroy()
    {
        Match3TurnDirector.OnTileCreated -= HandleOnTileCreated;
    }

    protected override void ManageTutorialLaunching()
    {
        Match3TurnDirector.OnTileCreated += HandleOnTileCreated;
    }

    private void HandleOnTileCreated(AbstractTile tile)
    {
        // A levelPosition of -1 accepts any active board.
        if (levelPosition == -1 || Singleton<Match3Manager>.Instance.ActiveBoard.levelPosition == levelPosition)
        {
            if (this.tileTypes.Contains(tile.tileType))
            {
                // With createdByPlayer set, a tile the player did not create is skipped while the
                // listener stays attached.
                if (createdByPlayer && !tile.isCreatedByPlayer)
                {
                    return;
                }

                Match3TurnDirector.OnTileCreated -= HandleOnTileCreated;

                PlayTutorialItems();
            }
        }
    }
}
