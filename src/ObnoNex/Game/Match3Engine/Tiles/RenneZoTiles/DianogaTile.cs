namespace ObnoNex.Game.Match3Engine.Tiles.RenneZoTiles
{
    using UnityEngine;
    using ElmeNex.Core.Utils;
    using System.Collections;
    using ObnoNex.Game.Match3Engine.Tiles.RenneZoTiles.Effects;

    /// <summary>
    /// A DianogaTile is a special tile that overrides some of the basic methods of a special.
    /// It only breaks when forced, and can be destroyed after a delay through DianogaDestroy.
    /// </summary>
    public class DianogaTile : SpecialTile
    {
        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public DianogaTile() { }
        #endregion

        #region Monobehaviour methods
        /// <summary>
        /// Called when first loaded, just after the monobehaviour is enable for the first time.
        /// It is called only ONCE.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
        }

        /// <summary>
        /// Called before the effects in the first Update() method after an object is initially enabled 
        /// i.e. just after the Awake function, is called once for every object.
        /// We use it here to move the tile's model one unit further along Z than its original position,
        /// so the model shows partially behind other tiles and appears to lie ON the grid.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            // Runs after base.Start so the offset is added to whatever position the base setup
            // leaves; every call pushes the model one more unit along Z, so this must stay a
            // one-time step.
            this.tileModelTransform.localPosition = new Vector3(this.tileModelTransform.localPosition.x, this.tileModelTransform.localPosition.y, this.tileModelTransform.localPosition.z + 1.0f);   // add 1 to make it appear underneath
        }

        /// <summary>
        /// Called when this object is destoyed.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Used after a tile has been switched animation beggin.
        /// </summary>
        /// <param name="neighborTile">The neighbor tile itself.</param>
        public override void RaiseEventTileSwitchAnimBegan(AbstractTile neighborTile)
        {
            base.RaiseEventTileSwitchAnimBegan(neighborTile);
        }

        /// <summary>
        /// Used after a tile has been switched animation ended.
        /// </summary>
        /// <param name="neighborTile">The neighbor tile itself.</param>
        public override void RaiseEventTileSwitchAnimEnded(AbstractTile neighborTile)
        {
            base.RaiseEventTileSwitchAnimEnded(neighborTile);
        }
        #endregion

        #region Protected methods
        /// <summary>
        /// Destroys the tile using the base tile behaviour.
        /// </summary>
        /// <param name="useEffect">Bool only create the effect you need as needed.</param>
        /// <param name="usePoints">Bool only creat the points as needed.</param>
        /// <param name="useSound">Bool only play the sound as needed.</param>
        /// <param name="useBulkFxSound">Bool only play the bulk effect sound as needed.</param>
        protected override void TileDestroy(bool useEffect, bool usePoints = true, bool useSound = true, bool useBulkFxSound = true)
        {
            base.TileDestroy(useEffect, usePoints, useSound, useBulkFxSound);
        }
        #endregion

        #region Methods BreakGem
        /// <summary>
        /// Override the virtual Tile.BreakGem method, to avoid "Dianoga" breaking.
        /// </summary>
        public override bool BreakGem(bool isForceBreak)
        {
            // The tile breaks only when the caller forces it; a normal match returns false and
            // leaves it on the board.
            return isForceBreak;
        }
        #endregion
        #region Public Methods
        /// <summary>
        /// Ends destroy after a delay.
        /// </summary>
        /// <param name="timeDelayUntilDestroy"></param>
        /// <returns></returns>
        protected IEnumerator WaitAndDestroy(float timeDelayUntilDestroy)
        {
            // A zero or negative delay still waits until the next frame before destroying, because
            // the yield always suspends once.
            yield return new WaitForSeconds(timeDelayUntilDestroy);
            // Reaches the destroy path with effect and bulk-effect sound on but no points and no
            // ordinary sound, so a delayed removal scores nothing.
            this.Destroy(true, false, false, true);
        }
        /// <summary>
        /// Start destroy after a delay.
        /// </summary>
        /// <param name="timeDelayUntilDestroy"></param>
        public void DianogaDestroy(float timeDelayUntilDestroy)
        {
            // The coroutine is bound to this MonoBehaviour; if the object is disabled or destroyed
            // before the delay ends, the destroy never runs. Calling this twice queues two
            // destroys.
            StartCoroutine(WaitAndDestroy(timeDelayUntilDestroy));
        }
        #endregion
    }
}
