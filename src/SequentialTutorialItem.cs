/*
 * Plays direct children one at a time, in list order. PlayTutorial queues them all; from then on,
 * Update waits for the current child to stop, destroys its GameObject, raises OnFinishStep and
 * starts the next child.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SequentialTutorialItem : AbstractCompositeTutorialItem 
{
	/// <summary>
	/// Arguments are this item's ItemId, the finished step number and that child's parentIndex.
	/// </summary>
	public static event Action<string, int, int> OnFinishStep;

	AbstractTutorialItem currentItem;
	Queue<AbstractTutorialItem> pendingItemsQueue = new Queue<AbstractTutorialItem>();
	int step = 0;
	bool initPlaying;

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
			pendingItemsQueue.Enqueue(item);
		}

		initPlaying = true;
	}

	public override bool IsPlayingTutorial()
	{
		if(pendingItemsQueue.Count > 0)
			return true;

		if(currentItem != null && currentItem.IsPlayingTutorial())
			return true;

		return false;
	}

	#region Private Methods

	void ManageTutorialItems()
	{
		if(currentItem != null && currentItem.IsPlayingTutorial())
			return;

		if(currentItem != null)
		{
			DestroyImmediate(currentItem.gameObject);

			if(OnFinishStep != null)
				OnFinishStep(ItemId, step, currentItem.parentIndex);
		}

		if(pendingItemsQueue.Count > 0)
		{
			currentItem = pendingItemsQueue.Dequeue();
			// The step is incremented before the child plays, so the first child reports step 1.
			step++;
			currentItem.PlayTutorial();
		}
		else
			currentItem = null;
	}

	#endregion

}
