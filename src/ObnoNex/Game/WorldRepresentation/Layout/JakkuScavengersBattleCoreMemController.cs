/*
 * Drives a turn-based battle scene on BattleCoreMemController with two player-side actors and two
 * foes. On each turn change it picks who attacks, and animation events route hit particles to the
 * right actor. On the enemy turn one of the two foes is chosen at random, and the player turn uses
 * Player1Attacks. A win plays both Player1Win and Player2Win.
 */
using ObnoNex.Utils;
using UnityEngine;

namespace ObnoNex.Game.WorldRepresentation.Layout
{
    public class JakkuScavengersBattleCoreMemController : BattleCoreMemController
    {
        protected override void HandleOnTurnChanged(BattleController.TurnStates state)
        {
            // Integer Random.Range excludes the upper bound, so priority runs from -100 to 99. The
            // values 1..99 (99 of 200) pick Henchman1, and -100..0 (101 of 200) pick Henchman2.
            int priority = UnityEngine.Random.Range(-100, 100);
            if (state == BattleController.TurnStates.enemyTurn)
            {
                if (priority > 0)
                {
                    Henchman1Attacks();
                }
                else
                {
                    Henchman2Attacks();
                }
			}
            else if (state == BattleController.TurnStates.playerTurn)
            {
                ReyAttacks();
            }
        }

        protected override void HandleOnWin()
        {
            ReyWins();
            BB8Wins();
        }

        private void ReyAttacks()
        {
            Player1Attacks();
        }

        private void BB8Attacks()
        {

        }

        private void Henchman1Attacks()
        {
            Foe1Attacks();
        }

        private void Henchman2Attacks()
        {
            Foe2Attacks();
        }

		private void ReyAttacksAndWin()
		{
			Player1AttacksAndWin();
		}

		private void BB8AttacksAndWin()
		{
			Player2AttacksAndWin();
		}

		private void ReyWins()
		{
			Player1Win();
		}

		private void BB8Wins()
		{
			Player2Win();
		}


        /// <summary>
        /// Rey animator calls this event on the "receive hit" animation
        /// </summary>

		public void ReyReceiveHit()
        {
            player1Controller.PlayHitParticle();
        }

        /// <summary>
        /// BB8 animator calls this event on the "receive hit" animation
        /// </summary>
        public void BB8ReceiveHit()
        {
            player2Controller.PlayHitParticle();
        }

        /// <summary>
        /// Henchman animator calls this event on the "receive hit" animation
        /// </summary>
        public void HenchmanReceiveHit(object sender)
        {
            // A null sender cannot be matched to either foe, so it is logged and ignored.
            if (sender == null)
            {
                Debug.LogError("sender is null");
                return;
            }
                
			// The sender is cast to Animator and compared with each foe's animator to choose whose
			// hit particle plays. A sender matching neither plays nothing, and a non-Animator
			// object makes the cast throw.
			if ((Animator)sender == foe1Controller.myAnimator)
            {
                foe1Controller.PlayHitParticle();
            }
			else if ((Animator)sender == foe2Controller.myAnimator)
			{
				foe2Controller.PlayHitParticle();
			}
        }

        /// <summary>
        /// Plays foe2's particle directly, with no sender check.
        /// </summary>
        public void Henchman2ReceiveHit()
        {
            foe2Controller.PlayHitParticle();
        }
    }
}
