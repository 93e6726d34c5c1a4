using UnityEngine;

namespace ObnoNex.Game.WorldRepresentation.Characters.ActorsCoreMemory {
    /// <summary>
    /// This ActorController is used in both Boss and "Enemy" battle actors.
    /// </summary>
    public class BattleActorController : AbstractIdleActorController {

        /// <summary>
        /// Returns either particlesDummy or []transform.
        /// </summary>
        public Transform ParticlesDummy {
            get {
                // ?? ignores Unity's overloaded null, so a destroyed but assigned dummy is still
                // returned instead of transform.
                return particlesDummy ?? transform;
            }
        }

        // Serializable
        #region Serializables Fields

        /// <summary>
        /// If exists, all particles are played on this Transform's position.
        /// </summary>
        [SerializeField]
        private Transform particlesDummy;

        [Space(5f)]
        [Header("Fx")]
        /// <summary>
        /// Hit production particle.
        /// </summary>
        [SerializeField]
        protected ParticleSystem hitParticle; 
        #endregion

        /// <summary>
        /// Calls hitParticle.Play().
        /// </summary>
        public void PlayHitParticle() {
            // hitParticle has no null check, so it must be assigned.
            hitParticle.Play();
        }
    }
}
