/*
 * Runs tutorials one at a time, using the trigger components on the same GameObject. InitComponent
 * collects the triggers and calls Prepare on each. On every Update, each trigger's IsTimeToLaunch
 * is polled and triggers that answer true are queued. Once the current tutorial reports finished,
 * its trigger is released and the next queued trigger is launched.
 */
using System.Collections.Generic;
using UnityEngine;


public class TutorialTriggerController : AbstractBoardController
{

	private List<AbstractTutorialTrigger> tutorialTriggers;
    private AbstractTutorialTrigger currentTutorial;

    [Header("Ñapa Add DroidPowerUP")]
    public string droidName;

    public string droidPowerUp;

	[TileType]
	public int collectType;

    public int chargeAmount;

    private Queue<AbstractTutorialTrigger> tutorialRequestsQueue = new Queue<AbstractTutorialTrigger>();

	private void Awake()
	{

	}

	public override void InitComponent()
	{
		AbstractTutorialTrigger[] trigs = GetComponents<AbstractTutorialTrigger>();

		if (trigs == null)
			return;

		tutorialTriggers = new List<AbstractTutorialTrigger>(trigs);
        for (int i = 0; i < tutorialTriggers.Count; i++)
        {
            tutorialTriggers[i].Prepare();
        }
	}

    void Update()
    {
        CheckTutorialTriggerToLaunch();
        ManageTutorialsLaunching();
    }

	#region private mothods
	/// <summary>
	/// Iterate all the requested tutorials and check if one of them must be launched.
	/// </summary>
	private void CheckTutorialTriggerToLaunch()
	{
		if (tutorialTriggers == null)
			return;

		for (int i = 0; i < tutorialTriggers.Count; ++i)
		{
            AbstractTutorialTrigger tutorialTrigger = tutorialTriggers[i];
            // Each trigger is polled every frame, even while it waits in the queue; the Contains
            // check keeps at most one queue entry per trigger.
            if (tutorialTrigger.IsTimeToLaunch() && !tutorialRequestsQueue.Contains(tutorialTrigger))
			{
				tutorialRequestsQueue.Enqueue(tutorialTrigger);
			}
		}
	}

    private void ManageTutorialsLaunching() 
    {
        // A trigger's IsFinished stays false until its tutorial object is instantiated after
        // delayTime, so a freshly launched tutorial holds the queue during the delay.
        if (currentTutorial != null && !currentTutorial.IsFinished())
        {
            return;
        }

        // While the queue is empty, currentTutorial stays set, so Release runs again on each later
        // frame. Removing event handlers that were already removed does nothing.
        if (currentTutorial != null)
        {
            currentTutorial.Release();
        }
        
        if(tutorialRequestsQueue.Count > 0)
        {
            currentTutorial = tutorialRequestsQueue.Dequeue();
            currentTutorial.LaunchTutorial();
        }
    }
	#endregion
}
