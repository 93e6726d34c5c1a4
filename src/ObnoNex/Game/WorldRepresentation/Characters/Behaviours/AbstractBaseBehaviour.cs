using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ElmeNex.Core.Utils;
using ElmeNex.StatesMachine;
using Core.Json.Levels.CharactersSerializer;
using ObnoNex.Game.Match3Engine.GameFlow;
using ObnoNex.Game.WorldRepresentation.Characters.Behaviours.Abstract;
using ObnoNex.Game.WorldRepresentation.Characters.Conditions.Abstract;

namespace ObnoNex.Game.WorldRepresentation.Characters.Behaviours
{
	/// <summary>
	/// Base of a character's special move. It sits under the character (CharacterBehaviour on the
	/// parent) beside its action controller and counter panel configurator, and runs an FSM with an
	/// idle, an action and a dead state: the controller's turn calls DoAction, the subclass enters
	/// the action state and goes back to idle when its move is over. OnActionStarted and
	/// OnActionFinished are raised around every action. The character dies when its death
	/// condition asks for it (CharacterDeathCondition.OnCharacterDeathNeeded).
	/// </summary>
	public abstract class AbstractBaseBehaviour : MonoBehaviour
	{
		public static event Action<AbstractBaseBehaviour> OnActionStarted;
		public static event Action<AbstractBaseBehaviour> OnActionFinished;

		#region FSM
		[Space(5)]
		[Header("FSM")]
		public IdleState idleState = new IdleState();
		public ActionState actionState = new ActionState();
		public DeadState deadState = new DeadState();

		[NonSerialized]
		public FSM fsm;

		[Serializable]
		public class IdleState : FSM.FSMState
		{
		}

		/// <summary>
		/// The subclass's move: its InitActionState, EnterActionState, UpdateActionState and
		/// ExitActionState, with OnActionStarted raised before it enters and OnActionFinished after it
		/// leaves. Leaving it ends the character's turn in the level director.
		/// </summary>
		[Serializable]
		public class ActionState : FSM.FSMState
		{
			AbstractBaseBehaviour behaviour;

			public override void Init()
			{
				base.Init();
				behaviour = owner as AbstractBaseBehaviour;
				behaviour.InitActionState();
			}

			public override void Enter(Hashtable _parameters)
			{
				base.Enter(_parameters);
				if (OnActionStarted != null)
					OnActionStarted(behaviour);
				behaviour.EnterActionState(_parameters);
			}

			public override void Update()
			{
				base.Update();
				behaviour.UpdateActionState();
			}

			public override void Exit(FSM.FSMState _nextState)
			{
				base.Exit(_nextState);
				behaviour.ExitActionState(_nextState);
				if (OnActionFinished != null)
					OnActionFinished(behaviour);
				if (Singleton<SWGame>.IsInstanceValid && Singleton<SWGame>.Instance.Characters != null)
					Singleton<SWGame>.Instance.Characters.FinishTurn(behaviour);
			}
		}

		/// <summary>
		/// A dead character takes no more turns.
		/// </summary>
		[Serializable]
		public class DeadState : FSM.FSMState
		{
			public override void Enter(Hashtable _parameters)
			{
				base.Enter(_parameters);
				AbstractBaseBehaviour behaviour = owner as AbstractBaseBehaviour;
				if (behaviour.actionController != null)
					behaviour.actionController.Disable();
			}
		}
		#endregion

		[Header("Targets by win condition")]
		public AssetActionForWinCondition actionsForWinCondition;

		public CharacterBehaviour myCharacterBehaviour { get; protected set; }
		public AbstractActionController actionController { get; protected set; }
		public UICounterPanel uiCounterPanel { get; protected set; }

		/// <summary>
		/// The component that animates this character's action, if any; while there is one it holds
		/// the action controller and the counter panel during the action.
		/// </summary>
		public MonoBehaviour animationBehaviour { get; set; }

		protected UICounterPanelConfigurator uICounterPanelConfigurator;
		protected AbstractTile currentTile;

		protected virtual void Awake()
		{
			myCharacterBehaviour = GetComponentInParent<CharacterBehaviour>();
			actionController = GetComponent<AbstractActionController>();
			uICounterPanelConfigurator = GetComponent<UICounterPanelConfigurator>();

			fsm = FSM.CreateFSM(this);
			fsm.fsmName = name + " Behaviour FSM";
			fsm.AddFSMState(idleState, actionState, deadState);

			// The panel is made by the configurator once the UI and the layout are ready.
			UICounterPanelConfigurator.OnUICounterPanelCreated += HandleOnUICounterPanelCreated;
		}

		protected virtual void OnDestroy()
		{
			UICounterPanelConfigurator.OnUICounterPanelCreated -= HandleOnUICounterPanelCreated;
			Unsubscribe();
		}

		/// <summary>
		/// Called by the layout when the character is loaded for the board boardNumber: the turn of
		/// the action controller runs DoAction, the level data is applied, then the counter panel is
		/// asked for and the behaviour starts idle.
		/// </summary>
		public virtual void InitComponent(AbstractCharacterSerializer jsonData, int boardNumber)
		{
			if (actionController != null)
				actionController.DoAction = DoAction;

			UpdateFromJson(jsonData, boardNumber);

			if (uICounterPanelConfigurator != null)
				uICounterPanelConfigurator.InitComponent();

			Subscribe();
			ChangeStateToIdle();
		}

		/// <summary>
		/// Applies the level data that every character has: its turn's priority, whether it acts
		/// alone and whether it waits for a stable board.
		/// </summary>
		public virtual void UpdateFromJson(AbstractCharacterSerializer jsonData, int boardNumber)
		{
			if (actionController != null)
			{
				actionController.priority = jsonData.priority;
				actionController.actsAlone = jsonData.actsAlone;
				actionController.invokeDoActionAfterStableBoard = jsonData.invokeOnStableBoard;
			}
		}

		/// <summary>
		/// The character dies: it no longer listens for its death. Subclasses then play the
		/// character's death and change to the dead state.
		/// </summary>
		public virtual void Die()
		{
			CharacterDeathCondition.OnCharacterDeathNeeded -= HandleOnCharacterDeathNeeded;
		}

		/// <summary>
		/// The behaviour stops taking turns.
		/// </summary>
		public virtual void DisableBehaviour()
		{
			if (actionController != null)
				actionController.Disable();
		}

		protected virtual void Subscribe()
		{
			CharacterDeathCondition.OnCharacterDeathNeeded += HandleOnCharacterDeathNeeded;
		}

		protected virtual void Unsubscribe()
		{
			CharacterDeathCondition.OnCharacterDeathNeeded -= HandleOnCharacterDeathNeeded;
		}

		#region Abstract Methods API
		protected abstract void SeekTarget(List<List<AbstractTile>> candidates);

		protected abstract void DoAction();

		protected abstract void InitActionState();

		protected abstract void EnterActionState(Hashtable _parameters);

		protected abstract void UpdateActionState();

		protected abstract void ExitActionState(FSM.FSMState _nextState);
		#endregion

		#region States
		/// <summary>
		/// A dead character stays dead.
		/// </summary>
		public void ChangeStateToAction(Hashtable hashtable = null)
		{
			if (fsm.GetCurrentState() == deadState)
				return;
			fsm.ChangeState(actionState, hashtable);
		}

		public void ChangeStateToIdle(Hashtable hashtable = null)
		{
			if (fsm.GetCurrentState() == deadState)
				return;
			fsm.ChangeState(idleState, hashtable);
		}

		public void ChangeStateToDead(Hashtable hashtable = null)
		{
			fsm.ChangeState(deadState, hashtable);
		}

		public bool IsIdle()
		{
			return fsm != null && fsm.GetCurrentState() == idleState;
		}
		#endregion

		#region Targets
		/// <summary>
		/// Asks the action that fits the level's win condition for its candidate tiles and lets the
		/// subclass pick currentTile among them.
		/// </summary>
		protected void SelectCandidateTile()
		{
			object arguments;
			string action = GetActionFromWinCondition(out arguments);
			List<List<AbstractTile>> candidates = new List<List<AbstractTile>>();

			if (!string.IsNullOrEmpty(action))
			{
				AbstractActionForWinCondition actionForWinCondition = Activator.CreateInstance(Type.GetType(action)) as AbstractActionForWinCondition;
				candidates = actionForWinCondition.GetTargets(arguments);
			}

			SeekTarget(candidates);
		}

		/// <summary>
		/// Returns the type name of the AbstractActionForWinCondition paired with the first of the
		/// board's win conditions found in actionsForWinCondition, with that win condition's first
		/// condition value (e.g. its DestroyTilesPair[]) as arguments. A pair with no win condition
		/// is the default; with no pair at all the result is empty.
		/// </summary>
		protected string GetActionFromWinCondition(out object arguments)
		{
			arguments = null;
			if (actionsForWinCondition == null)
				return string.Empty;

			return PairWinConditionAction.GetAction(actionsForWinCondition.pairs, out arguments);
		}
		#endregion

		/// <summary>
		/// The character's voice and its animator's "DoAction".
		/// </summary>
		protected void DoAnimation()
		{
			myCharacterBehaviour.DoSound();
			if (myCharacterBehaviour.myAnimator != null)
				myCharacterBehaviour.myAnimator.SetTrigger("DoAction");
		}

		#region Handlers
		void HandleOnCharacterDeathNeeded(GameObject character)
		{
			// The event is static: only this behaviour's own character dies, and only while it
			// still can (not after a free fall or a lost game).
			if (myCharacterBehaviour == null || character != myCharacterBehaviour.gameObject)
				return;
			if (!myCharacterBehaviour.CanDie || fsm.GetCurrentState() == deadState)
				return;

			Die();
		}

		void HandleOnUICounterPanelCreated(GameObject obj, UICounterPanel panel)
		{
			if (obj == gameObject)
				uiCounterPanel = panel;
		}
		#endregion
	}
}
