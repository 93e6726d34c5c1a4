/*
 * Runs an air battle on BattleCoreMemController with one player ship and two foes, rolling the
 * attacking foe or the player's attack side at random each turn. Every foe attack also fires the
 * player's hit trigger. After HandleOnWin sets haveWon, a shot at a foe no longer plays its hit
 * reaction; instead it spawns a destroy effect and slides the foe sideways with DOTween. The win
 * is chained through two DoAfterSeconds calls: XwingWin defers Player1Win, which fires both
 * attacks and then defers the base win.
 */
using UnityEngine;
using System;
using ElmeNex.Core.Utils;
using ObnoNex.Utils;
using DG.Tweening;
using DG.Tweening.Core;

namespace ObnoNex.Game.WorldRepresentation.Layout
{
    public class TakodanaAirBattleController : BattleCoreMemController
    {
        [Space(5)]
        [Header("Takodana Air Battle")]
        [SerializeField]
        protected string playerAttackLeftTrigger = "AttackLeft";
        [SerializeField]
        protected string playerAttackRightTrigger = "AttackRight";
        [SerializeField]
        protected string playerHitTrigger = "Hit";
        [SerializeField]
        protected string enemyDestroyTrigger = "Destroy";

        /// <summary>
        /// Set once by HandleOnWin. It stops a second delayed win from starting and switches foe
        /// shots from a hit reaction to destruction.
        /// </summary>
        private bool haveWon = false;

        public GameObject dieEffectPrefab;

        private const string explosionAudioEvent = "TieFighterExplosionLayout";

        protected override void HandleOnTurnChanged(BattleController.TurnStates state)
        {
            // Range(-100, 100) gives -100..99, so priority > 0 covers 99 of the 200 outcomes. The
            // same roll picks Tie1 or Tie2 on enemy turns and the left or right attack on player
            // turns.
            int priority = UnityEngine.Random.Range(-100, 100);
			if (state == BattleController.TurnStates.enemyTurn)
            {
                if (priority > 0)
                {
                    Tie1Attacks();
                }
                else
                {
                    Tie2Attacks();
                }
            }
            else if (state == BattleController.TurnStates.playerTurn)
            {
                if (priority > 0)
                {
                    XwingAttacks(true);
                }
                else
                {
                    XwingAttacks(false);
                }
            }
        }

        protected override void HandleOnWin()
        {
            // Without this guard, repeated win notifications would each queue another delayed win.
            if (!haveWon)
            {
                haveWon = true;
                XwingWin();
            }
        }

        private void XwingAttacks(bool left)
        {
            if (left)
            {
                player1Controller.myAnimator.SetTrigger(playerAttackLeftTrigger);
            }
            else
            {
                player1Controller.myAnimator.SetTrigger(playerAttackRightTrigger);
            }
        }

        private void Tie1Attacks()
        {
            Foe1Attacks();
        }

        private void Tie2Attacks()
        {
            Foe2Attacks();
        }

        private void XwingAttacksAndWin()
        {
            Player1AttacksAndWin();
        }

        private void XwingWin()
        {
            // Player1Win is passed to DoAfterSeconds with a delay of 6, and Player1Win passes the
            // base win on with a delay of 3, so the base win comes last in this chain.
            Singleton<RenneZoUtils>.Instance.DoAfterSeconds(6, ()=>
             {
                 Player1Win();
             });
            
        }

        /// <summary>
        /// Each foe attack also triggers the player's hit animation directly, after the base attack
        /// runs.
        /// </summary>
        protected override void Foe1Attacks()
        {
            base.Foe1Attacks();

            player1Controller.myAnimator.SetTrigger(playerHitTrigger);
        }

        protected override void Foe2Attacks()
        {
            base.Foe2Attacks();

            player1Controller.myAnimator.SetTrigger(playerHitTrigger);
        }

        public void OnPlayerShootsFoe1()
        {
            if (!haveWon)
            {
                // Before the win, a shot only plays the foe's hit reaction, using foe1HitTrigger
                // from the base class.
                foe1Controller.myAnimator.SetTrigger(foe1HitTrigger);
            }
            else
            {
                // After the win, the same shot destroys the foe, sending foe 1 to the left with no
                // delay.
                DoTieDestroyEffect(foe1Controller, true, 0);
            }
        }

        public void OnPlayerShootsFoe2()
        {
            if (!haveWon)
            {
                foe2Controller.myAnimator.SetTrigger(foe2HitTrigger);
            }
            else
            {
                DoTieDestroyEffect(foe2Controller, false, 0);
            }
        }

        protected override void Player1Win()
        {
            // Fires both attack triggers to open the win, then hands the base win to
            // DoAfterSeconds with a delay of 3.
            XwingAttacks(true);
            XwingAttacks(false);
            Singleton<RenneZoUtils>.Instance.DoAfterSeconds(3, () =>
                {
                    base.Player1Win();
                });
            
                
        }

        /// <summary>
        /// Overridden with an empty body, so calls to Player2Win do nothing in this battle.
        /// </summary>
        protected override void Player2Win()
        {
            
        }

        private void DoTieDestroyEffect(Characters.ActorsCoreMemory.BattleActorController controller, bool left,
            float delay, System.Action OnFinish = null)
        {
            // A new effect is created for each destroyed foe. Only the first ParticleSystem found
            // in it is reparented under the foe's ParticlesDummy and played, while the rest of the
            // instance stays where it spawned.
            GameObject dieEffect = GameObject.Instantiate(dieEffectPrefab);
            ParticleSystem effectParticles = dieEffect.GetComponentInChildren<ParticleSystem>();

            effectParticles.transform.SetParent(controller.ParticlesDummy);
            effectParticles.transform.localPosition = Vector3.zero;
            // Copying the foe's layer makes the particles visible to the same cameras as the foe.
            effectParticles.gameObject.layer = controller.gameObject.layer;
            effectParticles.Play();

            Vector3 newPosition = controller.gameObject.transform.position;

            // Foe 1 moves 100 units toward -x and foe 2 moves 150 units toward +x, over 5 seconds;
            // e.g. a foe at x = 20 ends at -80 or at 170.
            newPosition.x += (left?-100:150);

            controller.gameObject.transform.DOMove(newPosition, 5)
                .SetDelay(delay)
                .OnStart(()=>
                {
                    // OnStart fires when the tween begins after its delay, so the destroy
                    // animation and explosion sound line up with the movement.
                    controller.myAnimator.SetTrigger(enemyDestroyTrigger);
                    AudioEventsBroadcaster.SendAudioEvent(explosionAudioEvent, MasterSoundManager.EventOption.PLAY);
                }).OnComplete(()=>
                {
                    // OnFinish defaults to null, so it is invoked only when a caller supplies one.
                    if (OnFinish != null)
                    {
                        OnFinish();
                    }
                });
                
        }
    }
}
