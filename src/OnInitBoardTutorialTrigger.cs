/*
 * Tutorial trigger that fires once the game starts. The OnStartGame handler unsubscribes itself
 * and sets a flag, and IsTimeToLaunch returns true only on the first poll after that.
 */
using UnityEngine;

public class OnInitBoardTutorialTrigger : AbstractTutorialTrigger
{
	private bool triggerLaunched;
	private bool startedGame;

	public override void Prepare()
	{
		Match3Logic.OnStartGame += HandleOnStartGame;
	}

	public override void Release()
	{
		Match3Logic.OnStartGame -= HandleOnStartGame;
	}

	public override bool IsTimeToLaunch()
    {
        if (startedGame && !triggerLaunched)
        {
            triggerLaunched = true;
            return true;
        }

        return false;
    }

	private void HandleOnStartGame(int boardNumber)
	{
		Match3Logic.OnStartGame -= HandleOnStartGame;
		startedGame = true;
	}
}
