/*
 * Plays the spark particle system, children included, when PlaySparkParticle is called, and skips
 * it when none is assigned.
 */
using ElmeNex.StatesMachine;
using UnityEngine;

namespace ObnoNex.Game.WorldRepresentation.Characters.ActorsCoreMemory {
    public class BB8SparkyActorController : AbstractIdleActorController {

        #region Serializables Fields

        [Header("BB8 Actor References")]
        public ParticleSystem sparkParticle;

        #endregion
        /// <summary>
        /// Calls sparkParticle.Play().
        /// </summary>
        public void PlaySparkParticle() {
            if (sparkParticle != null) {
                sparkParticle.Play(true);
            }
        }
    }
}
