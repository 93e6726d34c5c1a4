/*
 * Character behaviour that drives a cage-destroying animation through a small action state
 * machine. DoDestroy and DoAction both enter the action state, which stops hint tiles for this
 * behaviour. The animation side calls OnReyDestroy to switch back to idle, and leaving the action
 * state raises the character-done event.
 */
using System.Collections;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using ObnoNex.Game.WorldRepresentation.Characters.ActorsCoreMemory;

namespace ObnoNex.Game.WorldRepresentation.Characters.Behaviours
{
	public class CageDestroyer : AbstractBaseBehaviour
	{

		public ReyWreckageAnimController animController;

		#region Init
		/// <summary>
		/// Unity calls Reset when the component is added or reset in the editor, and this fills the
		/// animation controller from the same GameObject.
		/// </summary>
		private void Reset()
		{
			animController = GetComponent<ReyWreckageAnimController>();
		}

		public override void InitComponent (Core.Json.Levels.CharactersSerializer.AbstractCharacterSerializer jsonData, int boardNumber)
		{
			base.InitComponent (jsonData, boardNumber);
		}
		
		public override void UpdateFromJson (Core.Json.Levels.CharactersSerializer.AbstractCharacterSerializer jsonData, int boardNumber)
		{
			base.UpdateFromJson(jsonData,boardNumber);
		}
		#endregion

		#region AbstractBaseBehaviour implementation

		protected override void SeekTarget (List<System.Collections.Generic.List<AbstractTile>> candidates)
		{ }
		
		protected override void DoAction ()
		{
			ChangeStateToAction();
		}
		
		#endregion

		#region AbstractActionStateMachine implementation

		protected override void InitActionState ()
		{}
		
		protected override void EnterActionState (Hashtable _parameters)
		{
			Singleton<Match3Manager>.Instance.hintsController.StopHintTiles(this);	
		}
		
		
		protected override void UpdateActionState ()
		{
		}
		
		protected override void ExitActionState (ElmeNex.StatesMachine.FSM.FSMState _nextState)
		{
			myCharacterBehaviour.RaiseOnCharacterDone();

		}
		#endregion

		public void OnReyDestroy()
		{
			ChangeStateToIdle();
		}
		
        public void DoDestroy(CagePanel _cage)
        {
			// The animation starts before the state change, so it is already running when hints
			// are stopped.
			animController.DoDestroy(_cage);
			ChangeStateToAction();
        }
	}
}
