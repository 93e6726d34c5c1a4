/*
 * Keeps a shared, ordered list of tile spawn rules for the board, together with the tile spawner
 * behaviors found in the scene. Rules are added at the back, possibly several copies at once, and
 * are only read or removed at the front. The list therefore works as a first-in, first-out queue,
 * where duplicate entries stand for repeated spawns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;

namespace Extensions.Match3Engine.Match3Code.Spawn
{
    public class TileSpawnerController : AbstractBoardController
    {
        public List<TileSpawnerBehavior> spawnersOnBoard;
        public List<TileSpawnRule> commonSpawnList = new List<TileSpawnRule>();

        public List<TileSpawnRule> CommonSpawnList
        {
            get { return commonSpawnList; }
        }

        public override void InitComponent()
        {
            // Captures the spawners present in the scene at the time of the call; spawners created
            // later are not included.
            this.spawnersOnBoard = UnityEngine.Object.FindObjectsOfType<TileSpawnerBehavior>().ToList();
        }

        public void AddCommonTileSpawnRule(TileSpawnRule rule, int number = 1)
        {
            // Rules with a null or empty entry list are ignored, and a number of zero or less adds
            // nothing.
            if (rule != null && rule.ruleEntries != null && rule.ruleEntries.Count > 0)
            {
                string tileTypeName = Match3Manager.Instance.tileTypeAsset.GetNameByIndex(rule.ruleEntries[0].tileToSpawn.tileType);
                for (int i = 0; i < number; i++)
                {
                    this.commonSpawnList.Add(rule);
                }
            }
        }

        public void RemoveFirstTileSpawnRule()
        {
            if (this.commonSpawnList != null && this.commonSpawnList.Count > 0)
            {
                string tileTypeName = Match3Manager.Instance.tileTypeAsset.GetNameByIndex(commonSpawnList[0].ruleEntries[0].tileToSpawn.tileType);
                this.commonSpawnList.RemoveAt(0);
            }
        }

        public TileSpawnRule GetFirstTileSpawnRule()
        {
            // Returns null on an empty list instead of throwing.
            return this.commonSpawnList != null && this.commonSpawnList.Count > 0 ? this.commonSpawnList[0] : null;
        }

        public int GetCommonTileSpawnRuleCount(TileSpawnRule rule)
        {
            int count = 0;
            foreach(TileSpawnRule element in this.commonSpawnList)
            {
                // Matches with Equals, so each copy counts separately; for example, after adding a
                // rule with number 3, this returns 3.
                if (element.Equals(rule))
                {
                    count++;
                }
            }
            return count;
        }
    }
}
