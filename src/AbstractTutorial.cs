/*
 * Base tutorial component: when launchOnStart is set, LoadTutorial queues Tutorial with SWGame to
 * run after the active board's level starts, and Tutorial then calls the subclass's
 * LaunchTutorial.
 */
using UnityEngine;
using ObnoNex.Game.Match3Engine.GameFlow;
using ElmeNex.Core.Utils;

public abstract class AbstractTutorial : MonoBehaviour
{
	public bool launchOnStart = true;
	
	public void LoadTutorial()
	{
		if(launchOnStart)
		{
			Singleton<SWGame>.Instance.Logic.AddActionAfterStartGame(Singleton<Match3Manager>.Instance.ActiveBoard.levelPosition, Tutorial);
		}
	}

	private bool Tutorial()
	{
		LaunchTutorial();
		return false;
	}

	public abstract void LaunchTutorial();
	protected abstract void FinishTutorial();

	public abstract bool IsFinished();
}
