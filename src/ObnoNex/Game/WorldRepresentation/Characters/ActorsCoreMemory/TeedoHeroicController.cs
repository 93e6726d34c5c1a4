/*
 * Walks a character from displacementOrigin toward displacementEnd, taking one step for every
 * second board move. Each new move locks the basic turn, runs NewMove and unlocks it. NewMove
 * starts a step on alternate moves, or queues one if a step is already running. A step walks for
 * one walk-clip length through a per-frame coroutine, and StopWalking either ends the walk or
 * consumes a queued step to extend it.
 */
using ElmeNex.Core.Utils;
using ObnoNex.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static ObnoNex.Game.WorldRepresentation.Tutorial.TypeActor;

namespace ObnoNex.Game.WorldRepresentation.Characters.ActorsCoreMemory
{
    public class TeedoHeroicController : AbstractIdleActorController
    {
        [Space(5)]
        [Header("Behaviour")]
        public Transform displacementOrigin;

        public Transform displacementEnd;
        public float speed = 1;
        private bool isWalking;
        /// <summary>
        /// Not assigned in this class, so the turn lock is requested with priority 0.
        /// </summary>
        private int priority;
        /// <summary>
        /// Counts moves that arrived while a step was running; each one extends the walk by another
        /// clip length.
        /// </summary>
        private int queuedSteps;

        [Header("Animation")]
        public Animator teedoAnimator;

        public AnimationClip walkAnimation;
        /// <summary>
        /// Toggled on every move made while idle. Only moves seen while it is true start a step, so
        /// idle moves alternate between step and skip.
        /// </summary>
        private bool stepFlag = true;

        [Header("Particles")]
        public ParticleSystem footStepFrontLeft;

        public ParticleSystem footStepFrontRight;

        public ParticleSystem footStepBackLeft;

        public ParticleSystem footStepBackRight;

        [Header("Sound")]
        public string[] footStepSoundsAudioEvents;

        public string bb8HelpAudioEvent;

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Match3TurnDirector.OnNewMove -= HandleOnNewMove;
            StopAllCoroutines();
            if (Singleton<RenneZoUtils>.IsInstanceValid)
                Singleton<RenneZoUtils>.Instance.CancelInvoke();
        }

        protected override void InitComponent()
        {
            try
            {
                base.InitComponent();
            }
            catch (Exception e)
            {
                // Rethrows as a plain Exception whose message says the base initialisation failed.
                throw new System.Exception("Base.Initcomponent exception: " + e.Message); ;
            }
            try
            {
                Match3TurnDirector.OnNewMove += HandleOnNewMove;
            }
            catch (Exception e)
            {
                throw new System.Exception("TeedoHeroicController.Initcomponent exception: " + e.Message); ;
            }
        }

        private void HandleOnRippleEffectEmit()
        {
            AudioEventsBroadcaster.SendAudioEvent(bb8HelpAudioEvent);
        }

        private void HandleOnNewMove(AbstractTile arg1, AbstractTile arg2)
        {
            // NewMove is passed as the lock's callback and ends by unlocking with the same owner
            // and turn state.
            Singleton<Match3Manager>.Instance.match3TurnDirector.LockMoveTurn(this, Match3TurnDirector.TurnStates.Basic, priority, delegate { NewMove(); });
        }

        private void NewMove()
        {
            if (isWalking) queuedSteps += 1;
            else
            {
                if (stepFlag) DoStep();
                stepFlag = !stepFlag;
            }

            Singleton<Match3Manager>.Instance.match3TurnDirector.UnlockMoveTurn(this, Match3TurnDirector.TurnStates.Basic);
        }

        private void DoStep()
        {
            StartWalking();
            // Ends the step after one walk-clip length through a delayed call on RenneZoUtils;
            // OnDestroy calls CancelInvoke on that same utility.
            Singleton<RenneZoUtils>.Instance.Invoke(this, StopWalking, walkAnimation.length);
        }

        private void StartWalking()
        {
            // A step that begins while already walking, or already at the end, only schedules the
            // stop.
            if (isWalking || IsClose()) return;
            teedoAnimator.SetBool("Walk", true);
            isWalking = true;
            StartCoroutine(Walk());
        }

        private bool IsClose()
        {
            // Being within sqrt(0.5), about 0.71 units, of displacementEnd counts as arrived.
            return (transform.position - displacementEnd.position).sqrMagnitude < 0.5f;
        }

        private IEnumerator Walk()
        {
            // The direction is fixed from origin to end when the walk starts. Because of
            // deltaTime, speed is in units per second.
            Vector3 direction = (displacementEnd.position - displacementOrigin.position).normalized;
            while (isWalking)
            {
                // Yields first, so movement begins on the frame after StartWalking.
                yield return null;
                transform.position = transform.position + direction * speed * Time.deltaTime;
                if (IsClose())
                {
                    StopWalking();
                }
            }
        }

        private void StopWalking()
        {
            // A queued step keeps Walk and isWalking set. For example, two queued steps make the
            // walk last three clip lengths before this branch finally stops it.
            if (isWalking && queuedSteps <= 0)
            {
                teedoAnimator.SetBool("Walk", false);
                isWalking = false;
            }
            if (queuedSteps > 0)
            {
                queuedSteps -= 1;
                DoStep();
            }
        }

        /// <summary>
        /// Call PlayStepSound method from animation
        /// </summary>
        public void EmitFootStepFrontRight()
        {
            footStepFrontRight.Play(true);
            PlayStepSound(0);
        }

        /// <summary>
        /// Call PlayStepSound method from animation
        /// </summary>
        public void EmitFootStepFrontLeft()
        {
            footStepFrontLeft.Play(true);
            PlayStepSound(0);
        }

        public void EmitFootStepBackRight()
        {
            footStepBackRight.Play(true);
        }

        public void EmitFootStepBackLeft()
        {
            footStepBackLeft.Play(true);
        }

        /// <summary>
        /// Plays a steps sound.
        /// </summary>
        protected void PlayStepSound(int index)
        {
            // Clamps the index into the array: with three events, an index of 5 plays the last one
            // and -1 plays the first.
            int idx = Mathf.Clamp(index, 0, footStepSoundsAudioEvents.Length - 1);
            AudioEventsBroadcaster.SendAudioEvent(footStepSoundsAudioEvents[idx]);
        }
    }
}
