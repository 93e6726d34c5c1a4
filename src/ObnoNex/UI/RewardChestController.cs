/*
 * Drives a reward chest sequence. The Enter, Open and Exit animator triggers advance the chest,
 * while public helpers play or stop the particle effects and the floor for each stage. EnterChest
 * stores a callback that ChestEntered later invokes, so ChestEntered must follow EnterChest for
 * the caller to be notified. Disappear combines the teardown steps into one call.
 */
using System;
using UnityEngine;

namespace ObnoNex.UI
{
    public class RewardChestController : MonoBehaviour
    {
        public Animator chestAnimator;
        public Renderer chestRenderer;
        public Animator fxAnimator;
        public ParticleSystem glowParticle;
        public GameObject floor;

        public ParticleSystem introParticles;
        public ParticleSystem hitFloorParticles;
        public ParticleSystem idleParticles;

        public ParticleSystem openParticles;
        public ParticleSystem disappearParticle;

        /// <summary>
        /// Held from EnterChest until ChestEntered and not cleared after it runs, so a second
        /// ChestEntered call runs the same callback again.
        /// </summary>
        private Action enterChestCallBack;

        public void EnterChest(Action callback)
        {
            this.enterChestCallBack = callback;
            this.chestAnimator.SetTrigger("Enter");
        }

        public void ChestEntered()
        {
            // Nothing happens when no callback has been stored.
            if (this.enterChestCallBack != null)
            {
                this.enterChestCallBack();
            }
        }

        public void OpenChest()
        {
            this.chestAnimator.SetTrigger("Open");
        }

        public void ExitChest()
        {
            this.chestAnimator.SetTrigger("Exit");
        }

        public void PlayIntroParticles()
        {
            if (this.introParticles != null)
            {
                // Passing true also plays particle systems on child objects.
                this.introParticles.Play(true);
            }
        }

        public void PlayHitFloorParticles()
        {
            if (this.hitFloorParticles != null)
            {
                this.hitFloorParticles.Play(true);
            }
        }

        public void PlayIdleParticles()
        {
            if (this.idleParticles != null)
            {
                this.idleParticles.Play(true);
            }
        }

        public void PlayOpenParticles()
        {
            if (this.openParticles != null)
            {
                this.openParticles.Play(true);
            }
        }

        public void StopOpenParticles()
        {
            if (this.openParticles != null)
            {
                // Stops the open effect by deactivating its whole GameObject rather than stopping
                // emission, which also hides particles already emitted.
                this.openParticles.gameObject.SetActive(false);
            }
        }
        public void StopFloor()
        {
            // Unlike the particle helpers, this has no null check, so floor must be assigned.
            this.floor.SetActive(false);
        }

        public void StopGlow()
        {
            if (this.glowParticle != null)
            {
                this.glowParticle.Stop(true);
            }
        }

        public void Disappear()
        {
            // Open particles and floor are hidden first, then the fx animator receives Exit and
            // the disappear particles play; fxAnimator must be assigned.
            this.StopOpenParticles();

            this.StopFloor();

            this.fxAnimator.SetTrigger("Exit");

            if (this.disappearParticle != null)
            {
                this.disappearParticle.Play(true);
            }
        }
    }
}
