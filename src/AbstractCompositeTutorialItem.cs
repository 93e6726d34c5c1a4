/*
 * Composite tutorial item that gathers its direct-child tutorial items, makes them part of itself
 * and forwards stop and parent-id calls to them. Awake fills items before base Awake runs, because
 * the overridden Register reads that list.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class AbstractCompositeTutorialItem : AbstractTutorialItem 
{
	public List<AbstractTutorialItem> items;

	protected override void Awake() 
	{
		SearchChilds();

		base.Awake();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		for(int i = 0; i < items.Count; i++)
		{
			Destroy(items[i]);
		}
	}

	protected override void Register()
	{
		ConfigureChilds();

		base.Register();
	}

	public override void StopTutorial()
	{
		base.StopTutorial();

		for(int i = 0; i < items.Count; i++)
		{
			var item = items[i];
			if(item == null)
				continue;

			item.StopTutorial();
		}
	}

	public override void SetParentItemId(string groupId)
	{
		if(items == null)
			return;

		for(int i = 0; i < items.Count; i++)
		{
			if(items[i] == null)
				continue;

			items[i].SetParentItemId(groupId);
		}

		base.SetParentItemId(groupId);
	}

	void SearchChilds()
	{
		// This also returns this object's own component; the parent check drops it along with any
		// deeper descendants.
		var comps = GetComponentsInChildren<AbstractTutorialItem>();
		if(comps == null)
			return;
		
		items = new List<AbstractTutorialItem>();

		for(int i = 0; i < comps.Length;i++)
		{
			var comp = comps[i];
			if(comp.transform.parent != transform)
				continue;

			items.Add(comp);
		}
	}

	void ConfigureChilds()
	{
		var tutorialManager = GetTutorialManager();
		// Each child is dropped from the manager when one exists, takes this item's ItemId and
		// gets a parentIndex one deeper, for example 0 becomes 1.
		for(int i = 0; i < items.Count; i++)
		{
			var item = items[i];
			if(tutorialManager != null)
			{
				tutorialManager.DropTutorialItem(item);
			}

			item.SetParentItemId(ItemId);
			item.parentIndex = parentIndex + 1;
		}
	}

}
