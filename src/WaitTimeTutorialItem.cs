/*
 * Locks the map, waits waitTime seconds of scaled time in a coroutine, then unlocks the map and
 * ends the step. With the default of 1, the step lasts about one second.
 */
using System.Collections;
using ElmeNex.Core.Utils;
using UnityEngine;

public class WaitTimeTutorialItem : AbstractTutorialItem
{
    private bool tutorialFinished;

    public float waitTime = 1f;

    public override void PlayTutorial()
    {
        StartCoroutine(WaitTime());
    }

    public override bool IsPlayingTutorial()
    {
        return !tutorialFinished;
    }

    private IEnumerator WaitTime()
    {
        Singleton<TutorialMapController>.Instance.LockMap();
        yield return new WaitForSeconds(waitTime);
        Singleton<TutorialMapController>.Instance.UnlockMap(false);
        tutorialFinished = true;
    }
}
