/*
 * After the configured board becomes active, counts destroyed tiles whose type is in the tileType
 * list. It sends and stops listening when the count reaches tileTypeUsingTimes. Each destroy event
 * is not counted right away but is passed to the turn director as a callback.
 */
using System.Collections.Generic;
using ElmeNex.Core.Utils;

public class TileUsingFTUEAnalyticsEventSender : AbstractLevelFTUEAnalyticsEventSender
{
    [TileType]
    public List<int> tileType;
    public int tileTypeUsingTimes = 1;

    private int currentTileUsingNumber;

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Match3TurnDirector.OnAnyTileDestroyed -= HandleOnAnyTileDestroyed;
    }

    protected override void LevelPlayLogic()
    {
        Match3TurnDirector.OnAnyTileDestroyed += HandleOnAnyTileDestroyed;
        currentTileUsingNumber = 0;
    }

    private void HandleOnAnyTileDestroyed(AbstractTile tile)
    {
        // The tile is captured in the callback, which is registered against the PreBasic turn
        // state, so TileDestroyed runs when the director calls it.
        Singleton<Match3Manager>.Instance.match3TurnDirector.LockDestroyTurn(this, Match3TurnDirector.TurnStates.PreBasic, 0, () =>
        {
            TileDestroyed(tile);
        });
    }

    private void TileDestroyed(AbstractTile tile)
    {
        if (tileType.Contains(tile.tileType))
        {
            currentTileUsingNumber++;
            if (currentTileUsingNumber == tileTypeUsingTimes)
            {
                Match3TurnDirector.OnAnyTileDestroyed -= HandleOnAnyTileDestroyed;
                Send();
            }
        }
    }
}
