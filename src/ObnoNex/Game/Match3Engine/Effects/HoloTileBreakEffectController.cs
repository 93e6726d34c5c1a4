/*
 * Fades a break effect's sprite to fully transparent over a set time, starting once the object
 * becomes active.
 */
namespace ObnoNex.Game.Match3Engine.Effects
{
    using UnityEngine;
    using DG.Tweening;

    public class HoloTileBreakEffectController : MonoBehaviour
    {
        #region Attributes
        public bool sendToLevelCamera;
        /// <summary>
        /// Length of the fade in seconds.
        /// </summary>
        public float timeForSpriteToFade;
        private SpriteRenderer spriteToFade;
        #endregion

        #region Mono methods
        void Awake() 
        {
            // Takes the first SpriteRenderer found on this object or its children.
            spriteToFade = GetComponentInChildren<SpriteRenderer>();
        }

        // Use this for initialization
        void Start()
        {
            // Tweens the sprite's alpha to zero.
            spriteToFade.DOFade(0, timeForSpriteToFade);
        }
        #endregion
    }
}
