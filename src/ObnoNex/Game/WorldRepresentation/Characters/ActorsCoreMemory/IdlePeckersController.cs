using ElmeNex.Core.Utils;
using UnityEngine;

namespace ObnoNex.Game.WorldRepresentation.Characters.ActorsCoreMemory {
    public class IdlePeckersController : AbstractIdleActorController {

        // Methods
        #region Runtime Methods

        /// <summary>
        /// Control de animación
        /// Llamado con eventos de cada una de las animaciones Peck que llevan las particulas
        /// </summary>
        public void PlaySandParticle() {
            // sandParticle has no null check, so it must be assigned.
            sandParticle.Play();
        }
        /// <summary>
        /// Control de animación
        /// Llamado con eventos de cada una de las animaciones Peck que llevan las particulas
        /// En este momento no se llama
        /// </summary>
        public void StopSandParticle() {
            sandParticle.Stop();
        }
        /// <summary>
        /// Control de animación
        /// Llamado con eventos de cada una de las animaciones Peck que llevan las particulas
        /// </summary>
        public void PlaySparkParticle() {
        	// Spark and feathers are optional; empty references make these events do nothing.
        	if (sparkParticle != null) {
        		sparkParticle.Play(true);
        	} 
        }
        /// <summary>
        /// Control de animación
        /// Llamado con eventos de cada una de las animaciones Peck que llevan las particulas
        /// En este momento no se llama
        /// </summary>
        public void StopSparkParticle() {
        	if (sparkParticle != null) {
        		sparkParticle.Stop(true);
        	} 
        }
        /// <summary>
        /// Control de animación
        /// Llamado con un evento de la entrada de idle_happy
        /// </summary>
        public void PlayFeathersParticle() {
        	if (feathersParticle != null) {
        		feathersParticle.Play(true);
        	} 
        }
        #endregion

        #region Serializables Fields

        [SerializeField]
    	protected ParticleSystem sandParticle;
    	[SerializeField]
    	protected ParticleSystem sparkParticle;
    	[SerializeField]
    	protected ParticleSystem feathersParticle; 
    	
    	#endregion
    }
}
