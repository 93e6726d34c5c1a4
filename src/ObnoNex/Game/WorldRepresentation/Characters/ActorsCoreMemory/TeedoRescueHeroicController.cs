/*
 * Drives a rescue character from battle and goal events, and plays its sounds and footstep
 * effects. The turn-change and goal-completed handlers are added before base.InitComponent and
 * removed before base.OnDestroy. The player's turn fires the cutting trigger, a completed goal
 * fires its own trigger, and the enemy's turn calls StopCutting. The yell and footstep methods
 * have a time-based cooldown and fixed diagonal particle pairs.
 */
using UnityEngine;

using ObnoNex.Game.Match3Engine.Tiles.RenneZoTiles;

using static ObnoNex.Game.WorldRepresentation.Tutorial.TypeActor;

namespace ObnoNex.Game.WorldRepresentation.Characters.ActorsCoreMemory
{
    public class TeedoRescueHeroicController : AbstractIdleActorController
    {
        [Header("Teedo Actor References")]
        public GameObject net;

        [Header("Audio Config")]
        [SerializeField] protected string sandOutSoundAudioEvent;
        [SerializeField] protected string introVoiceAudioEvent;
        [SerializeField] protected string[] teedoYellsVoicesAudioEvents;
        [SerializeField] protected string[] footStepSoundsAudioEvents;

        [Header("Particles")]
        public ParticleSystem footStepFrontLeft;
        public ParticleSystem footStepFrontRight;
        public ParticleSystem footStepBackLeft;
        public ParticleSystem footStepBackRight;

        private float timeLastYell = 0f;
        [SerializeField] protected float timeDelayBetweenYells = 8f;



        protected override void InitComponent()
        {
            BattleController.OnTurnChanged += HandleOnTurnChanged;
            GoalFrame.OnGoalCompleted += HandleOnGoalCompleted;

            base.InitComponent();
        }



        protected override void OnDestroy()
        {
            GoalFrame.OnGoalCompleted -= HandleOnGoalCompleted;
            BattleController.OnTurnChanged -= HandleOnTurnChanged;

            base.OnDestroy();
        }



        private void HandleOnGoalCompleted(GoalFrame goalFrame)
        {
            myAnimator.SetTrigger("OnGoalCompleted");
        }

        /// <summary>
        /// Only the player and enemy turn states act; any other state passes through without
        /// effect.
        /// </summary>
        private void HandleOnTurnChanged(BattleController.TurnStates state)
        {
            switch (state)
            {
                case BattleController.TurnStates.playerTurn:
                    StartCutting();
                    break;
                case BattleController.TurnStates.enemyTurn:
                    StopCutting();
                    break;
            }
        }

        protected void StartCutting()
        {
            myAnimator.SetTrigger("isCutting");
        }

        protected void StopCutting()
        {
        }

        public void ShowNet()
        {
            net.SetActive(true);
        }

        public void HideNet()
        {
            net.SetActive(false);
        }

        /// <summary>
        /// Plays a random Teedo Voice, on each move.
        /// </summary>
        public void PlayRandomYell()
        {
            // Cooldown: with an 8-second delay and the last yell at 10.0, the next yell needs
            // level time above 18.0. The first yell needs more than 8 seconds since the level
            // loaded.
            if (Time.timeSinceLevelLoad - timeLastYell > timeDelayBetweenYells)
            {
                // Random.Range with int bounds excludes the upper bound, so every entry can be
                // picked; the array must not be empty.
                AudioEventsBroadcaster.SendAudioEvent(teedoYellsVoicesAudioEvents[Random.Range(0, teedoYellsVoicesAudioEvents.Length)]);
                timeLastYell = Time.timeSinceLevelLoad;
            }
        }

        /// <summary>
        /// Plays a steps sound.
        /// </summary>
        public void PlayStepSound(int index)
        {
            // The index is not checked. The callers in this class pass 0 and 1, so at least two
            // events are needed.
            AudioEventsBroadcaster.SendAudioEvent(footStepSoundsAudioEvents[index]);
        }

        /// <summary>
        /// Call PlayStepSound method from animation
        /// </summary>
        public void EmitFootStepFrontRight()
        {
            // Plays the diagonal pair of front-right and back-left particles with the first step
            // sound.
            footStepFrontRight.Play(true);
            footStepBackLeft.Play(true);
            PlayStepSound(0);
        }

        /// <summary>
        /// Call PlayStepSound method from animation
        /// </summary>
        public void EmitFootStepFrontLeft()
        {
            // Mirrors the right-foot step with the other diagonal pair and the second sound.
            footStepFrontLeft.Play(true);
            footStepBackRight.Play(true);
            PlayStepSound(1);
        }
    }
}
