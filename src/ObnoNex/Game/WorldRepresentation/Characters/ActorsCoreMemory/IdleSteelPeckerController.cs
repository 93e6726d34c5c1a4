/*
 * Turns animation trigger indexes, a won game and expandable board pieces waking into particle
 * effects, a peck sound and a scrap break animation; DisableRenderer hides the listed renderers.
 * Each override calls the base handler first, then adds its effects.
 */
using ElmeNex.Core.Utils;
using System.Collections.Generic;
using UnityEngine;

namespace ObnoNex.Game.WorldRepresentation.Characters.ActorsCoreMemory {
    public class IdleSteelPeckerController : InBoardActorController {
        #region Enums

        /// <summary>
        /// The integer passed to LaunchTriggerEvent is cast here: 0 is Peck, 1 is Pluck.
        /// </summary>
        enum AnimationTriggers {
            Peck,
            Pluck
        }

        #endregion
        #region Methods

        /// <summary>
        /// Manages animations.
        /// </summary>
        /// <param name="trigger"></param>
        public override void LaunchTriggerEvent(int trigger) {
            base.LaunchTriggerEvent(trigger);
            // Both particle systems must be assigned. If either is missing, neither particle nor
            // the peck sound plays for any trigger.
            if (peckParticle != null && pluckParticle != null) {
                // Values other than 0 and 1 match no case and add no effect.
                switch ((AnimationTriggers)trigger) {
                    case AnimationTriggers.Peck:
                        peckParticle.Play();
                        MasterSoundManager.Instance.SendSoundEvent(peckAudioEvent, MasterSoundManager.EventOption.PLAY);
                        break;
                    case AnimationTriggers.Pluck:
                        pluckParticle.Play();
                        break;
                }
            }
        }
        /// <summary>
        /// Play pluckParticle.
        /// </summary>
        public override void Handle_OnWinGame() {
            base.Handle_OnWinGame();
            if (pluckParticle != null) {
                pluckParticle.Play();
            }
        }
        /// <summary>
        /// Play breakScrapParticle.
        /// </summary>
        /// <param name="boardPieces"></param>
        public override void HandleOnPreAwakeAllExpandableBoardPieces(List<ExpandableBoardPiece> boardPieces) {
            base.HandleOnPreAwakeAllExpandableBoardPieces(boardPieces);
            if (breakScrapParticle != null) {
                breakScrapParticle.Play();
            }
            // The scrap animator needs a trigger named "Break".
            if (scrapAnimator != null) {
                scrapAnimator.SetTrigger("Break");
            }
        }

        /// <summary>
        /// Hides renderers. An animation event is called.
        /// </summary>
        public void DisableRenderer() {
            foreach (Renderer r in renderers) {
                r.enabled = false;
            }
        }

        #endregion
        // Serializable Fields
        #region Serializables Fields

        [Header("References")]
        public ParticleSystem peckParticle;
        public string peckAudioEvent;
        public ParticleSystem pluckParticle;
        public ParticleSystem breakScrapParticle;
        public Animator scrapAnimator;
        public Renderer[] renderers; 
        #endregion
    }
}
