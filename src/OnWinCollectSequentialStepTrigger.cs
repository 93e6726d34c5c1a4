/*
 * Tutorial trigger that fires once, when a completed goal's win condition is
 * WinCollectTilesSequential.
 */
using UnityEngine;

public class OnWinCollectSequentialStepTrigger : AbstractTutorialTrigger
{
	private bool triggerLaunched;
	private bool eventHandled;
    private bool isFirst;

	public override void Prepare()
	{
		GoalFrame.OnGoalCompleted += GoalFrame_OnGoalCompleted;
        isFirst = true;
    }

	public override void Release()
	{
		GoalFrame.OnGoalCompleted -= GoalFrame_OnGoalCompleted;
	}

	public override bool IsTimeToLaunch()
    {
        if (eventHandled && !triggerLaunched)
        {
            triggerLaunched = true;
            return true;
        }

        return false;
    }


    void GoalFrame_OnGoalCompleted(GoalFrame obj)
    {
        // isFirst is reset only in Prepare, so later sequential-collect completions are ignored.
        // Completions of other goal types leave isFirst set.
        if(isFirst && obj.winCondition is WinCollectTilesSequential)
        {
            isFirst = false;
            eventHandled = true;
        }
    }
}
