using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Puts in order what the board's listeners do after a move and after each destroyed tile. A
/// handler of OnNewMove reserves a move turn (LockMoveTurn) and ends it with UnlockMoveTurn: move
/// turns run one after the other, by state (PreBasic, Basic, PosBasic), then by priority (higher
/// first), then in the order they were asked for. A handler of OnAnyTileDestroyed reserves a
/// destroy turn (LockDestroyTurn): destroy turns run in the same order at the end of the frame and
/// end by themselves. While turns are pending the board is not stable.
/// </summary>
public class Match3TurnDirector : MonoBehaviour
{
	#region Types
	public enum TurnStates
	{
		PreBasic = 0,
		Basic = 1,
		PosBasic = 2,
	}

	class TurnReservation
	{
		public object owner;
		public TurnStates state;
		public int priority;
		public Action action;
		public int order;
	}
	#endregion

	#region Events
	public static event Action<AbstractTile, AbstractTile> OnNewMove;
	public static event Action<AbstractTile> OnAnyTileDestroyed;
	public static event Action<AbstractTile> OnTileCreated;
	#endregion

	#region Fields
	readonly List<TurnReservation> moveTurns = new List<TurnReservation>();
	readonly List<TurnReservation> destroyTurns = new List<TurnReservation>();
	TurnReservation currentMoveTurn;
	int reservationsCount;
	bool isRunningDestroyTurns;
	#endregion

	#region Properties
	/// <summary>
	/// True while a move turn runs or turns wait to run.
	/// </summary>
	public bool IsBusy
	{
		get { return currentMoveTurn != null || moveTurns.Count > 0 || destroyTurns.Count > 0; }
	}
	#endregion

	#region Static Raisers
	/// <summary>
	/// A move was made (a swap that stays, or a power-up use): the move handlers reserve their turns.
	/// </summary>
	public static void RaiseOnNewMove(AbstractTile tileA, AbstractTile tileB)
	{
		if (OnNewMove != null)
		{
			OnNewMove(tileA, tileB);
		}
		if (Match3Manager.IsInstanceValid && Match3Manager.Instance.match3TurnDirector != null)
		{
			Match3Manager.Instance.match3TurnDirector.RunMoveTurns();
		}
	}

	public static void RaiseOnAnyTileDestroyed(AbstractTile tile)
	{
		if (OnAnyTileDestroyed != null)
		{
			OnAnyTileDestroyed(tile);
		}
	}

	public static void RaiseOnTileCreated(AbstractTile tile)
	{
		if (OnTileCreated != null)
		{
			OnTileCreated(tile);
		}
	}
	#endregion

	#region Public Methods
	public void LockMoveTurn(object owner, TurnStates state, int priority, Action action)
	{
		moveTurns.Add(new TurnReservation { owner = owner, state = state, priority = priority, action = action, order = reservationsCount++ });
	}

	/// <summary>
	/// Ends the owner's move turn of that state (or drops it if it has not run yet); the next turn
	/// runs at once.
	/// </summary>
	public void UnlockMoveTurn(object owner, TurnStates state)
	{
		if (currentMoveTurn != null && Equals(currentMoveTurn.owner, owner) && currentMoveTurn.state == state)
		{
			currentMoveTurn = null;
			RunMoveTurns();
			return;
		}

		for (int i = 0; i < moveTurns.Count; i++)
		{
			if (Equals(moveTurns[i].owner, owner) && moveTurns[i].state == state)
			{
				moveTurns.RemoveAt(i);
				return;
			}
		}
	}

	public void LockDestroyTurn(object owner, TurnStates state, int priority, Action action)
	{
		destroyTurns.Add(new TurnReservation { owner = owner, state = state, priority = priority, action = action, order = reservationsCount++ });
	}
	#endregion

	#region Unity Methods
	void LateUpdate()
	{
		RunDestroyTurns();
		RunMoveTurns();
	}

	void OnDestroy()
	{
		moveTurns.Clear();
		destroyTurns.Clear();
		currentMoveTurn = null;
	}
	#endregion

	#region Private Methods
	/// <summary>
	/// Starts the next move turn when none is running. A turn that unlocks itself at once lets the
	/// next one start in the same call.
	/// </summary>
	void RunMoveTurns()
	{
		while (currentMoveTurn == null && moveTurns.Count > 0)
		{
			TurnReservation next = TakeNext(moveTurns);
			currentMoveTurn = next;
			try
			{
				next.action();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				if (currentMoveTurn == next)
				{
					currentMoveTurn = null;
				}
			}
		}
	}

	/// <summary>
	/// Runs every destroy turn waiting, those added while running included.
	/// </summary>
	void RunDestroyTurns()
	{
		if (isRunningDestroyTurns)
		{
			return;
		}
		isRunningDestroyTurns = true;
		try
		{
			while (destroyTurns.Count > 0)
			{
				TurnReservation next = TakeNext(destroyTurns);
				try
				{
					next.action();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}
		finally
		{
			isRunningDestroyTurns = false;
		}
	}

	static TurnReservation TakeNext(List<TurnReservation> turns)
	{
		int best = 0;
		for (int i = 1; i < turns.Count; i++)
		{
			TurnReservation a = turns[i];
			TurnReservation b = turns[best];
			if (a.state < b.state || (a.state == b.state && (a.priority > b.priority || (a.priority == b.priority && a.order < b.order))))
			{
				best = i;
			}
		}
		TurnReservation next = turns[best];
		turns.RemoveAt(best);
		return next;
	}
	#endregion
}
