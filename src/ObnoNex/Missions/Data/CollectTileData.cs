/*
 * A serializable record of how many tiles of one type and colour are involved, with an optional
 * icon name.
 */
using System;
using UnityEngine;

namespace ObnoNex.Missions.Data
{
    [Serializable]
    public class CollectTileData
    {
        [TileType]
        public int tileType;
        [Colors]
        public int color;
        public int count;
        public String icon;

        /// <summary>
        /// Color defaults to 0 here, and neither constructor sets icon, so it stays null.
        /// </summary>
        public CollectTileData(int tileType, int count)
        {
            this.tileType = tileType;
            color = 0;
            this.count = count;
        }

        public CollectTileData(int tileType, int color, int count)
        {
            this.tileType = tileType;
            this.color = color;
            this.count = count;
        }
    }
}
