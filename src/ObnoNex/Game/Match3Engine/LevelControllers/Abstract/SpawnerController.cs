/*
 * Base component with no behaviour, holding three public spawn settings set in the inspector.
 */
namespace ObnoNex.Game.Match3Engine.LevelControllers.Abstract
{
    using UnityEngine;

    public abstract class SpawnerController : MonoBehaviour
    {
        public int ammountTilesToSpawn;
        public int maxTilesOnBoard;
        public TileSpawnRule spawnRule;
    }
}
