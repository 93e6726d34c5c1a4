/*
 * Counts the player's moves for one character and runs the controller's action every
 * doActionAfterTurns moves, after an extra initial wait, optionally a limited number of times.
 * Moves arrive through Match3TurnDirector.OnNewMove. When the countdown reaches zero, the turn
 * director is locked in the PreBasic state, and NewMove runs the action and then releases the
 * lock. Character events from AbstractBaseBehaviour can start the counting early and mark when the
 * character is busy. Moves that run the count out while the character acts are caught up in
 * HandleOnActionFinished after a short delay.
 */
using UnityEngine;
using System.Collections;
using ElmeNex.Core.Utils;
using ObnoNex.Game.WorldRepresentation.Characters.Behaviours;

namespace ObnoNex.Game.Match3Engine.LevelControllers
{
    public class TurnActionController : AbstractActionController
    {
        /// <summary>
        /// Limit on how many times the action runs. Zero or less leaves actionsLaunched at -1,
        /// which means no limit.
        /// </summary>
        [Space(5)]
        [Header("Turn Logic")]

		public int repeatActionInvokeMaxTimes;
		
		/// <summary>
		/// Remaining allowed actions, or -1 when unlimited. Each ManageAction lowers it, and at 0
		/// the controller stops listening to moves for good, because EnableOnNewMove refuses to
		/// subscribe again.
		/// </summary>
		private int actionsLaunched = -1;

        //first turns
        public int waitNturnsBeforeFirstActionInvocation;

        [Space(5)]
        [Header("Number of player moves before doing the action")]
        public int doActionAfterTurns;

        /// <summary>
        /// Moves left before the next action. It can go below zero when moves are counted while the
        /// character is still acting.
        /// </summary>
        private int countUntilNextMove;
        private bool isActive;
        private bool hasEarlyActivation;

        private bool isSubscribedToNewMove;
        
        /// <summary>
        /// True between the character's action start and finish events. While it is set, a finished
        /// countdown does not lock the turn.
        /// </summary>
        private bool isCharActing;

        /// <summary>
        /// True from the start of DelayedManageAction until ManageAction runs or the wait ends with
        /// the controller inactive. This stops Enable, NewMove and the action-finished handler from
        /// launching a second action.
        /// </summary>
        private bool isWaitingToManageAction;

        [Space(5)]
        public bool desactivatedOnWinGame = true;

        //defautl values
        protected override void Awake()
        {
            base.Awake();

            // The first action waits for both counts. For example, doActionAfterTurns 3 and
            // waitNturnsBeforeFirstActionInvocation 2 give 5 moves; later cycles add only
            // doActionAfterTurns.
            countUntilNextMove = doActionAfterTurns + waitNturnsBeforeFirstActionInvocation;
            isActive = true;
            hasEarlyActivation = false;
            isCharActing = false;
            isWaitingToManageAction = false;

            if (repeatActionInvokeMaxTimes > 0)
                actionsLaunched = repeatActionInvokeMaxTimes;

            // These are static events, so every instance receives every character's events and
            // filters them by baseBehaviour. The matching removals are in OnDestroy.
            BaseBehaviour.OnInputEnabledEarly += HandleOnInputEnabledEarly;
            AbstractBaseBehaviour.OnActionStarted += HandleOnActionStarted;
            AbstractBaseBehaviour.OnActionFinished += HandleOnActionFinished;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
		
			BaseBehaviour.OnInputEnabledEarly -= HandleOnInputEnabledEarly;
            AbstractBaseBehaviour.OnActionStarted -= HandleOnActionStarted;
            AbstractBaseBehaviour.OnActionFinished -= HandleOnActionFinished;
            DisableOnNewMove();
			
			StopAllCoroutines();
        }
		
		public override void ResetCounterData()
		{
			base.ResetCounterData();
			// Unlike Awake, this reset ignores the initial wait, so the next action comes after
			// doActionAfterTurns moves.
			countUntilNextMove = this.doActionAfterTurns;
		}

        #region Handlers

        private void HandleOnNewMove(AbstractTile arg1, AbstractTile arg2)
        {
            // Counting continues while the character acts or the controller is disabled; only the
            // lock and the action are skipped.
            countUntilNextMove--;

            if (countUntilNextMove <= 0 && !isCharActing)
            {
                // Holding the PreBasic lock keeps the turn from advancing until NewMove has run
                // the action and released the lock.
                Singleton<Match3Manager>.Instance.match3TurnDirector.LockMoveTurn(this, Match3TurnDirector.TurnStates.PreBasic, 0, delegate
                {
                    NewMove();
                });
            }
        }

        private void HandleOnInputEnabledEarly(AbstractBaseBehaviour obj)
        {
            if (obj == baseBehaviour)
            {
                hasEarlyActivation = true;

                // Counting can start here, before Enable, and hasEarlyActivation records that it
                // did.
                EnableOnNewMove();
            }
        }

        private void HandleOnActionStarted(AbstractBaseBehaviour obj)
        {
            if (obj == baseBehaviour)
            {
                // Calling this again is harmless because EnableOnNewMove checks
                // isSubscribedToNewMove.
                EnableOnNewMove();
                
                isCharActing = true;
            }
        }
        
        private void HandleOnActionFinished(AbstractBaseBehaviour obj)
        {
            if(obj == baseBehaviour)
            {
                isCharActing = false;

                // Shows the turns elapsed in the current cycle. For example, doActionAfterTurns 4
                // with 1 move left shows 3.
                baseBehaviour.uiCounterPanel.SetCurrentTurns(this.doActionAfterTurns - countUntilNextMove);

                // A count that ran out while the character was acting did not lock the turn, so
                // the action runs here one second later instead.
                if (countUntilNextMove <= 0 && !isWaitingToManageAction)
                {
                    StartCoroutine(DelayedManageAction(1f));
                }
            }
        }

        private void HandleOnWinGame()
        {
            // Registered only when desactivatedOnWinGame is set. After a win, moves stop being
            // counted and the turn counter UI is blocked.
            DisableOnNewMove();
        }

        #endregion

        public override void Enable()
        {
            if (isEnabled)
                return;

            base.Enable();
            isActive = true;
            
            // Subscription is skipped when the early-input event already made it.
            if (!hasEarlyActivation)
            {
                EnableOnNewMove();
            }
            else
            {
                hasEarlyActivation = true;
            }

            if (desactivatedOnWinGame)
            {
                Match3Logic.OnWinGame += HandleOnWinGame;
            }

            // Covers a countdown that ran out while the controller was disabled.
            if (countUntilNextMove <= 0 && isActive && !isWaitingToManageAction)
            {
                StartCoroutine(DelayedManageAction());
                // delayed for clear
            }
            
            isEnabled = true;
        }

        public override void Disable()
        {
            if (!isEnabled)
                return;

            base.Disable();
            // Disabling keeps the move subscription. Moves still lower the count and NewMove still
            // releases the turn lock, but no action runs until Enable.
            isActive = false;

            if (desactivatedOnWinGame)
            {
                Match3Logic.OnWinGame -= HandleOnWinGame;
            }

            isEnabled = false;
        }

        protected override void ManageAction()
        {
            base.ManageAction();

            isWaitingToManageAction = false;

            // Adding instead of assigning carries over extra moves. For example, with
            // doActionAfterTurns 3, a count of -1 becomes 2 rather than 3.
            countUntilNextMove += doActionAfterTurns;

            // disable if it is the last turn
            if (actionsLaunched > -1)
            {
                // With a limit of 2, the count goes 2, 1, 0, and the second action unsubscribes
                // from moves.
                if (actionsLaunched > 0)
                    actionsLaunched--;
                if (actionsLaunched == 0)
                    DisableOnNewMove();
            }
        }

        public override DestroyTilesPair GetTilePairIfExists()
        {
            AbstractBaseBehaviour behaviour = this.GetComponent<AbstractBaseBehaviour>();

            DestroyTilesPair dtp = behaviour.myCharacterBehaviour.destroyTilesCondition.tilePair;

            // The caller receives a new DestroyTilesPair built from the character condition's
            // values, not the condition's own reference.
            DestroyTilesPair takenPair = new DestroyTilesPair(dtp.tileType, dtp.isByColor, dtp.tileColor, dtp.number, dtp.current, dtp.specificTileThumbnail);

            return takenPair;
        }

        private void NewMove()
        {
            // The conditions are checked again because the controller may have been disabled, or a
            // delayed action queued, between the lock and this callback.
            if (countUntilNextMove <= 0 && isActive && !isWaitingToManageAction)
            {
                ManageAction();
            }

            // Unlocking the move turn state 
            Singleton<Match3Manager>.Instance.match3TurnDirector.UnlockMoveTurn(this, Match3TurnDirector.TurnStates.PreBasic);
        }

        private IEnumerator DelayedManageAction(float delay = 0f)
        {
            isWaitingToManageAction = true;

            // With no delay, the action still waits one frame through yield return null.
            if (delay != 0f)
            {
                yield return new WaitForSeconds(delay);
            }
            else
                yield return null;

            // If the controller was disabled during the wait, the flag is cleared so a later
            // Enable can schedule the action again.
            if (isActive)
            {
                ManageAction();
            }
            else
                isWaitingToManageAction = false;
        }

        //if we pass child number of movements for acting it will act otherwise not
        public void SetTurnsNumber(int turnsNumber)
        {
            // turnsNumber is the number of moves already made in this cycle. For example,
            // doActionAfterTurns 4 and turnsNumber 1 leave 3 moves; a turnsNumber of 4 or more
            // leaves zero or less, so the next move triggers the action.
            this.countUntilNextMove = this.doActionAfterTurns - turnsNumber;
        }

        private void DisableOnNewMove()
        {
            if (isSubscribedToNewMove)
            {
                Match3TurnDirector.OnNewMove -= HandleOnNewMove;

                // Blocking the UI counter shows that moves no longer count. The null checks matter
                // because this also runs from OnDestroy.
                if (baseBehaviour != null && baseBehaviour.uiCounterPanel != null)
                    baseBehaviour.uiCounterPanel.BlockTurnCount();

                isSubscribedToNewMove = false;
            }
        }

        private void EnableOnNewMove()
        {
            // Once the last allowed action has run (actionsLaunched 0), moves are no longer counted.
            if (!isSubscribedToNewMove && actionsLaunched != 0)
            {
                Match3TurnDirector.OnNewMove += HandleOnNewMove;

                if (baseBehaviour != null && baseBehaviour.uiCounterPanel != null)
                    baseBehaviour.uiCounterPanel.UnblockTurnCount();

                isSubscribedToNewMove = true;
            }
        }
    }
}
