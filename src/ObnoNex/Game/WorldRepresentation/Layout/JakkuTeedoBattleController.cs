/*
 * Runs a one-foe battle on BattleCoreMemController. The enemy turn makes foe 1 attack, the player
 * turn makes player 1 attack, and a win plays only Player1Win. Animation events on each actor call
 * the matching ReceiveHit method to play that actor's hit particle.
 */
using ObnoNex.Utils;

namespace ObnoNex.Game.WorldRepresentation.Layout
{
    public class JakkuTeedoBattleController : BattleCoreMemController
    {
        protected override void HandleOnTurnChanged(BattleController.TurnStates state)
        {
            if (state == BattleController.TurnStates.enemyTurn)
            {
                TeedoAttacks();
            }
            else if (state == BattleController.TurnStates.playerTurn)
            {
                ReyAttacks();
            }
        }

        protected override void HandleOnWin()
        {
            ReyWins();
        }

        private void ReyAttacks()
        {
            Player1Attacks();
        }

        private void TeedoAttacks()
        {
            Foe1Attacks();
        }

		private void ReyAttacksAndWin()
		{
			Player1AttacksAndWin();
		}

		private void ReyWins()
		{
			Player1Win();
		}

		/// <summary>
        /// Rey animator calls this event on the "receive hit" animation
        /// </summary>
		public void ReyReceiveHit()
        {
            player1Controller.PlayHitParticle();
        }

        /// <summary>
        /// FoeOne animator calls this event on the "receive hit" animation
        /// </summary>
        public void FoeReceiveHit(System.Object sender)
        {
            // Only null is rejected; any other sender plays foe1's particle, since there is a
            // single foe to hit.
            if (sender == null)
            {
                Debug.LogError("sender is null");
                return;
            }

            foe1Controller.PlayHitParticle();
        }
    }
}
