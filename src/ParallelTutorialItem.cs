/*
 * Plays every direct child at once. IsPlayingTutorial is true while any child plays, and it queues
 * each non-playing child it checks. Once PlayTutorial has run, Update destroys the GameObjects of
 * the queued children every frame.
 */
using System.Collections.Generic;
using UnityEngine;

public class ParallelTutorialItem : AbstractCompositeTutorialItem 
{
	bool initPlaying;

	List<AbstractTutorialItem> stoppedTutorialItems = new List<AbstractTutorialItem>();

	void Update()
	{
		if(!initPlaying)
			return;

		ManageTutorialItems();
	}

	public override void PlayTutorial()
	{
		for(int i = 0; i < items.Count;i++)
		{
			var item = items[i];
			item.PlayTutorial();
		}	

		initPlaying = true;
	}

	public override bool IsPlayingTutorial()
	{
		bool result = false;
		for(int i = 0; i < items.Count;i++)
		{
			var item = items[i];
			var play = item.IsPlayingTutorial();
			if(play)
				result = true;
			else
				stoppedTutorialItems.Add(item);

		}	
		return result;
	}

	#region Private Methods

	void ManageTutorialItems()
	{
		for(int i = 0; i < stoppedTutorialItems.Count;i++)
		{
			var item = stoppedTutorialItems[i];
			if(item == null)
				continue;
			
			// A child queued twice compares equal to null after its first destruction and is
			// skipped.
			DestroyImmediate(item.gameObject);
		}	

		stoppedTutorialItems.Clear();
	}

	#endregion

}
