/*
 * Final step of the map flow: it clears the win and came-from-game blackboard flags, marks the
 * map's movement as finished, asks the animation state to check its steps and completes. Its
 * condition is always true.
 */
using ObnoNex.blackBoard;
using ElmeNex.Core.Utils;

public class EndPoint : FlowAction
{
    ObnoNex.Maps.MapStates.AnimationMapState animationMapState;

    public EndPoint()
    {
    }

    protected override void Init()
    {
        animationMapState = Singleton<ObnoNex.Maps.MapFSM>.Instance.animationMapState;
    }

    protected override bool CheckCondition()
    {
        return true;
    }

    protected override void Action()
    {
        //Set same state as start
        BlackBoard.Instance.isWin = false;
        BlackBoard.Instance.cameFromGame = false;

        animationMapState.movingWasFinished = true;

        animationMapState.CheckSteps();
        ActionCompleted();
    }
}
