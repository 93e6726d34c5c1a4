namespace ObnoNex.Game.Match3Engine.Tiles.RenneZoTiles.Effects
{
    using UnityEngine;
    using ElmeNex.Core.Utils;

    /// <summary>
    /// Class responsable for triggering the particles that simulate the tiles' destruction.
    /// </summary>
    public class HoloTriggerDestroyEffectController : TileDestroyEffect
    {
        #region INSPECTOR_EXPOSED_PROPERTIES
        /// <summary>
        /// Array of the destroy effect prefabs, one per tile color.
        /// </summary>
        public GameObject[] DestroyEffectsPrefabsArray;
        #endregion ---------------------------------------------------------

        #region UNITY_CALLBACKS
        /// <summary>
        /// Called before first frame, after Awake.
        /// Spawns the destroy effect matching the owner tile's color and parents it to the effects pool.
        /// </summary>
        protected override void Start()
        {
            // Without an owner tile no effect is spawned, since both the colour and the spawn
            // position come from it.
            if (this.ownerTile != null)
            {
                // Tile colours are treated as 1-based, so colour 1 uses element 0. The array needs
                // one entry per colour in order, and a colour of 0 or above the array length
                // throws.
                GameObject newHolo = (GameObject)Instantiate(DestroyEffectsPrefabsArray[ownerTile.tileColor - 1], ownerTile.transform.position, ownerTile.transform.rotation);

                // Parenting to the shared effects pool keeps the spawned effect alive and
                // positioned apart from the tile, which may be destroyed right after.
                newHolo.transform.SetParent(Singleton<Match3Manager>.Instance.fxPool);
            }
        }
        #endregion ---------------------------------------------------------
    }
}
