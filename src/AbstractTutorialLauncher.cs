/*
 * Launcher that asks the TutorialsManager to play the item whose id is in itemId. It waits while
 * the manager is missing or HasRegisters() is false. An empty itemId may be filled by an enclosing
 * AbstractTutorialItem during its Awake.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class AbstractTutorialLauncher : MonoBehaviour 
{
	[HideInInspector]
	public string itemId;
	public float timeToLaunch;

	/// <summary>
    /// Reproduce el tutorial con el id itemId.
    /// </summary>
    protected void PlayTutorialItems()
    {
		// An empty id makes this call a no-op.
		if(string.IsNullOrEmpty(itemId))
			return;

        StartCoroutine(_PlayTutorialItemsDelayed());
    }

    protected TutorialsManager GetTutorialManager()
    {
        if(ObnoNex.AppManager.DordaTo.IsInstanceValid)
             return ObnoNex.AppManager.DordaTo.Instance.tutorialsManager;

        return null;
    }
    
    IEnumerator _PlayTutorialItemsDelayed()
    {
        var tutorialManager = GetTutorialManager();
        // StartCoroutine runs this coroutine up to its yield at once, so a ready manager plays the
        // item in the same frame.
        if(tutorialManager != null && tutorialManager.HasRegisters())
        {
            tutorialManager.PlayTutorialItemId(itemId);
        }
        else
        { 
            StartCoroutine(_PlayTutorialItems_WaitForTutorialManager());
        }

        yield return null;
    }

    IEnumerator _PlayTutorialItems_WaitForTutorialManager()
    {
        var tutorialManager = GetTutorialManager();
        while (tutorialManager == null || !tutorialManager.HasRegisters())
        {
            tutorialManager = GetTutorialManager();
 
            // Checks once per frame, at the end of the frame, until the manager is ready.
            yield return new WaitForEndOfFrame();
        }
 
        tutorialManager.PlayTutorialItemId(itemId);
    }
}
