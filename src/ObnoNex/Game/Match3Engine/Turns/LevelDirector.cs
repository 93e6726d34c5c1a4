using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ElmeNex.Core.Utils;
using ObnoNex.Game.WorldRepresentation.Characters.Behaviours;

namespace ObnoNex.Game.Turns
{
	/// <summary>
	/// Gives the characters their turns. A character asks for one (AskForTurn); the reservations
	/// waiting in actionsReservedPool act once the board is stable, by priority (higher first), one
	/// at a time: each runs its action and its turn ends when its behaviour reports it (FinishTurn)
	/// or, if it does not, when the board it changed is stable again. While a reservation that
	/// blocks input acts, the player cannot swap.
	/// </summary>
	public class LevelDirector : MonoBehaviour
	{
		public List<ActionReservation> actionsReservedPool = new List<ActionReservation>();

		ActionReservation currentReservation;
		bool currentFinished;

		public bool IsDirecting
		{
			get { return currentReservation != null; }
		}

		void Awake()
		{
			Match3Logic.OnStableBoard += HandleOnStableBoard;
			Match3Logic.OnFreeFall += HandleOnFreeFall;
		}

		void OnDestroy()
		{
			Match3Logic.OnStableBoard -= HandleOnStableBoard;
			Match3Logic.OnFreeFall -= HandleOnFreeFall;
		}

		public void AskForTurn(ActionReservation reservation)
		{
			if (reservation != null && !actionsReservedPool.Contains(reservation))
			{
				actionsReservedPool.Add(reservation);
			}
			// Asked on a board already at rest (a collect counter filled once its tiles have flown to it): it acts now.
			if (currentReservation == null && isActiveAndEnabled && Singleton<Match3Manager>.Instance.logic.IsBoardStable)
			{
				StartCoroutine(DirectTurns());
			}
		}

		/// <summary>
		/// The behaviour's action is over.
		/// </summary>
		public void FinishTurn(MonoBehaviour behaviour)
		{
			if (currentReservation != null && currentReservation.behaviour == behaviour)
			{
				currentFinished = true;
			}
		}

		void HandleOnStableBoard()
		{
			if (currentReservation == null && actionsReservedPool.Count > 0 && isActiveAndEnabled)
			{
				StartCoroutine(DirectTurns());
			}
		}

		void HandleOnFreeFall()
		{
			actionsReservedPool.Clear();
		}

		IEnumerator DirectTurns()
		{
			Match3Manager manager = Singleton<Match3Manager>.Instance;
			while (actionsReservedPool.Count > 0)
			{
				ActionReservation next = actionsReservedPool[0];
				foreach (ActionReservation reservation in actionsReservedPool)
				{
					if (reservation.priority > next.priority)
					{
						next = reservation;
					}
				}
				actionsReservedPool.Remove(next);

				currentReservation = next;
				currentFinished = false;
				if (next.blocksInput && manager.tileSwitchInput != null)
				{
					manager.tileSwitchInput.DisableInput(this);
				}

				if (next.action != null)
				{
					next.action();
				}

				// The action changes the board first; its turn is over once it says so or, while its
				// behaviour is not in its action, once the board is stable again.
				yield return null;
				AbstractBaseBehaviour acting = next.behaviour as AbstractBaseBehaviour;
				while (!currentFinished && (!manager.logic.IsBoardStable
					|| (acting != null && acting.fsm.GetCurrentState() == acting.actionState)))
				{
					yield return null;
				}
				if (next.actsAlone)
				{
					while (!manager.logic.IsBoardStable)
					{
						yield return null;
					}
				}

				if (manager.tileSwitchInput != null)
				{
					manager.tileSwitchInput.EnableInput(this);
				}
			}
			currentReservation = null;
		}
	}
}
