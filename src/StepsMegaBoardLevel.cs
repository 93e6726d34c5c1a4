/*
 * Moves a board through a list of steps as the score rises. Start places the board at the first
 * step and then moves to step 0. After each score update it waits for a stable board, then
 * advances one step if the next step's score threshold is met. The moving state turns input off,
 * limits matchable tiles to the new step's range and slides movingObject to its target. It then
 * returns to idle, which turns input back on.
 */
using UnityEngine;
using System.Collections;
using ElmeNex.Core.Utils;
using ElmeNex.StatesMachine;

public class StepsMegaBoardLevel : MegaBoardLevel 
{
	#region Steps
	[Header("Step Settings")]
	public int currentStepIndex = -1;
	#endregion

	#region FSM
	public MovingToNextStepState movingToNextStepState;

	[System.Serializable]
	public class MovingToNextStepState : FSM.FSMState
	{
		private StepsMegaBoardLevel myOwner;

		public override void Init()
		{
			base.Init();

			// Cached so the state can reach the level's steps and movement settings.
			myOwner = owner as StepsMegaBoardLevel;
		}

		public override void Enter(Hashtable _parameters)
		{
			base.Enter(_parameters);

			Singleton<Match3Manager>.Instance.tileSwitchInput.DisableInput(this);

			// The new step's range is applied as soon as movement begins, so tiles outside it
			// can't be targeted during the slide.
			myOwner.DisableTilesInRange(myOwner.levelSteps[myOwner.currentStepIndex].minMatcheableRow,
				myOwner.levelSteps[myOwner.currentStepIndex].maxMatcheableRow,
				myOwner.levelSteps[myOwner.currentStepIndex].minMatcheableCol,
				myOwner.levelSteps[myOwner.currentStepIndex].maxMatcheableCol);
		}

		public override void Update()
		{
			base.Update();

			// updates the moving board position
			// The board moves at a constant speed of movementSpeed units per second, not with
			// easing.
			myOwner.movingObject.position = Vector3.MoveTowards(myOwner.movingObject.position, myOwner.levelSteps[myOwner.currentStepIndex].positionReference.position, Time.deltaTime * myOwner.movementSpeed);

			// if we're near enough the position we change the state to idle
			if ((myOwner.movingObject.position - myOwner.levelSteps[myOwner.currentStepIndex].positionReference.position).sqrMagnitude < 0.002f)
			{
				// Below a squared distance of 0.002 (about 0.045 units), the position is set
				// exactly onto the target before going idle.
				myOwner.movingObject.position = myOwner.levelSteps[myOwner.currentStepIndex].positionReference.position;
				myOwner.ChangeStateToIdle();
			}
		}

		public override void Exit(FSM.FSMState _next)
		{
			base.Exit(_next);
		}
	}
	#endregion

	protected override void Awake()
	{
		base.Awake();
		// Added after the base Awake has created the FSM and its idle state.
		fsm.AddFSMState(movingToNextStepState);
	}

	protected override void Start()
	{
		base.Start();

		ScoreSystem.OnScoreUpdated += HandleOnScoreUpdated;

		// The board already sits at step 0's position, so the first move finishes on its first
		// Update.
		movingObject.position = levelSteps[0].positionReference.position;

		// We start the process
		MoveToNextStep();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		ScoreSystem.OnScoreUpdated -= HandleOnScoreUpdated;
	}

	void HandleOnScoreUpdated()
	{
		// Each score change waits for a stable board before the threshold is compared.
		StartCoroutine(WaitForStableBoardCoroutine(()=>
            {
				CheckScore();
			}));
	}

	void CheckScore()
	{
		// Compares against the next step's threshold and advances at most one step per check. With
		// thresholds 0, 500 and 1200 at step 0 and a score of 1300, only step 1 is reached; a
		// later score update can advance again.
		if (currentStepIndex < levelSteps.Count - 1 &&
			Singleton<Match3Manager>.Instance.scoreSystem.Score >= levelSteps[currentStepIndex+1].levelStepCondition.score)
		{
			MoveToNextStep();
		}
	}

	protected override void HandleOnTileMovingChanged(AbstractTile tile)
	{
		base.HandleOnTileMovingChanged(tile);

		// Reapplied whenever a tile's moving state changes, so tiles arriving in cells pick up the
		// current step's flags.
		DisableTilesInRange(levelSteps[currentStepIndex].minMatcheableRow, 
			levelSteps[currentStepIndex].maxMatcheableRow, 
			levelSteps[currentStepIndex].minMatcheableCol, 
			levelSteps[currentStepIndex].maxMatcheableCol);
	}

	public bool MoveToNextStep()
	{
		// At the last step this returns false and the state does not change.
		if (currentStepIndex >= levelSteps.Count - 1)
		{
			return false;
		}

		currentStepIndex++;

        ChangeStateToMoving();

		return true;
	}

    public void ChangeStateToMoving(Hashtable hashtable = null)
    {
        fsm.ChangeState(movingToNextStepState, hashtable);
    }
}
