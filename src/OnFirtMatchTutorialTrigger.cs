/*
 * Tutorial trigger that fires once, after the first match is destroyed. Prepare subscribes to
 * Match3Logic.OnDestroyMatch, and the handler unsubscribes itself on its first call.
 * IsTimeToLaunch returns true only on the first poll after that.
 */
using System.Collections.Generic;
using UnityEngine;

public class OnFirtMatchTutorialTrigger : AbstractTutorialTrigger
{
	private bool triggerLaunched;
	private bool eventHandled;

	public override void Prepare()
	{
		Match3Logic.OnDestroyMatch += HandleOnDestroyMatch;
	}

	public override void Release()
	{
		Match3Logic.OnDestroyMatch -= HandleOnDestroyMatch;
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

	private void HandleOnDestroyMatch(List<AbstractTile> match)
	{
		Match3Logic.OnDestroyMatch -= HandleOnDestroyMatch;
		eventHandled = true;
	}
}
