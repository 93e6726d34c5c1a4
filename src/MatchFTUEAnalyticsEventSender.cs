/*
 * After the configured board becomes active, counts player matches and sends on the matchNumber-th
 * one. Before each count it waits until the board is stable, listens for exactly one match, then
 * stops listening. It waits again unless the target count has been reached. Matches fired while
 * the board is settling are therefore not counted.
 */
using System.Collections;
using System.Collections.Generic;
using ElmeNex.Core.Utils;

public class MatchFTUEAnalyticsEventSender : AbstractLevelFTUEAnalyticsEventSender
{
	public int matchNumber;

    private int currentMatchNumber;

    protected override void OnDestroy ()
    {
		base.OnDestroy ();
		Match3Logic.OnDestroyMatch -= HandleOnDestroyMatch;
    }

    protected override void LevelPlayLogic()
    {
        currentMatchNumber = 0;
        StartCoroutine(ManageMatch());
    }

    private IEnumerator ManageMatch()
    {
        if (Singleton<Match3Manager>.IsInstanceValid 
            && Singleton<Match3Manager>.Instance.logic != null)
        {
            // Polls once per frame until the board is stable.
            while (Singleton<Match3Manager>.Instance.logic.IsBoardStable == false)
            {
                yield return null;
            }
        }
        else
        {
            // Wait one frame at least
            yield return null;
        }
        // Subscribes only after the wait, so the next counted match starts from a stable board.
        Match3Logic.OnDestroyMatch += HandleOnDestroyMatch;
    }

	private void HandleOnDestroyMatch (List<AbstractTile> obj)
	{
	    // Removing the listener first means cascades from this match are not counted until
	    // ManageMatch waits again.
	    Match3Logic.OnDestroyMatch -= HandleOnDestroyMatch;
        currentMatchNumber++;
        if (currentMatchNumber == matchNumber)
        {
            Send();
        }
	    else
	    {
	        StartCoroutine(ManageMatch());
	    }
    }
}
