/*
 * Counts destroyed tiles that match a target type or color, adding each tile's value, and reports
 * every match and every time the target count is reached. Init subscribes to a static event, and
 * Destroy must be called to unsubscribe.
 */
using UnityEngine;
using System;

[Serializable]
public class CheckDestroyTiles
{
    [SerializeField]
    protected DestroyTilesPair tileData;
    public DestroyTilesPair TileData { get { return tileData; } }

    public Action<DestroyTilesPair, AbstractTile> OnTileDestroyed;
    public Action<DestroyTilesPair, AbstractTile> OnFullDestroyed;

    public void Init(DestroyTilesPair _tileData)
    {
        tileData = _tileData;
        Match3TurnDirector.OnAnyTileDestroyed += Match3TurnDirector_OnAnyTileDestroyed;
    }

    public void Destroy()
    {
        Match3TurnDirector.OnAnyTileDestroyed -= Match3TurnDirector_OnAnyTileDestroyed;
    }

    private void Match3TurnDirector_OnAnyTileDestroyed(AbstractTile tile)
    {
        if (tileData.isByColor)
        {
            if (tileData.tileColor == tile.tileColor)
            {
                IncrementCount(tile);
            }
        }
        else
        {
            if (tileData.tileType == tile.tileType)
            {
                IncrementCount(tile);
            }
        }

        // The remainder carries over: with number 5 and current 4, a matching tile worth 3 makes
        // 7, fires OnFullDestroyed and leaves 2. This check runs after every destroyed tile,
        // whether it matched or not.
        if (tileData.current >= tileData.number)
        {
            if (OnFullDestroyed != null)
            {
                OnFullDestroyed(tileData, tile);
            }
            tileData.current -= tileData.number;
        }
    }

    void IncrementCount(AbstractTile tile)
    {
        tileData.current += tile.TileValue;
        if (OnTileDestroyed != null)
        {
            OnTileDestroyed(tileData, tile);
        }
    }

}
