using System;
using UnityEngine;

namespace ObnoNex.Game.Turns
{
	/// <summary>
	/// A character's wish to act: its action, the behaviour it belongs to, its priority (higher
	/// acts first), whether the player's input waits for it, and whether it acts alone (no other
	/// reservation runs with it).
	/// </summary>
	public class ActionReservation
	{
		public Action action;
		public MonoBehaviour behaviour;
		public int priority;
		public bool blocksInput;
		public bool actsAlone;

		public ActionReservation(Action _action, MonoBehaviour _behaviour, int _priority, bool _blocksInput, bool _actsAlone)
		{
			action = _action;
			behaviour = _behaviour;
			priority = _priority;
			blocksInput = _blocksInput;
			actsAlone = _actsAlone;
		}
	}
}
