/*
 * On a reset request from its own behaviour, resets the counter data of the
 * AbstractActionController on targetBehaviour. It then drops that controller's behaviour from the
 * shared reservation pool.
 */
using ElmeNex;
using ElmeNex.Core.Utils;
using System.Collections.Generic;
using UnityEngine;
using ObnoNex.Game.Match3Engine.GameFlow;
using ObnoNex.Game.Turns;

[RequireComponent(typeof(BaseBehaviour))]
public class ResetTagetUICountBaseBehaviourHelper : AbstractBaseBehaviourHelper
{
	
	public BaseBehaviour targetBehaviour;

	protected override void Awake()
	{
		base.Awake();
		BaseBehaviour.OnResetTargetUICounter += HandleOnResetTargetUICounter;
	}

	void OnDestroy()
	{
		BaseBehaviour.OnResetTargetUICounter -= HandleOnResetTargetUICounter;
	}

	void HandleOnResetTargetUICounter(BaseBehaviour _baseBehaviour)
	{
		// Reacts only to the reset event raised by its own behaviour.
		if (_baseBehaviour != baseBehaviour)
			return;
		ResetTargetCharactersUI();
	}

	private void ResetTargetCharactersUI()
	{
		AbstractActionController actionController = null;

		if(targetBehaviour.GetComponent< AbstractActionController >() != null)
		{
			actionController = targetBehaviour.GetComponent< AbstractActionController >();
			actionController.ResetCounterData();
		}


		// If targetBehaviour has no controller, the loop finds no match and nothing is removed.
		foreach(ActionReservation action in Singleton<SWGame>.Instance.Characters.actionsReservedPool)
		{
			if(action.behaviour!=null)
			{
				if(actionController != null)
				{
					if (action.behaviour == actionController.GetBehaviour() )
					{
						Singleton<SWGame>.Instance.Characters.actionsReservedPool.Remove(action);
						// Only the first matching reservation is removed. Leaving the loop right
						// away also stops enumeration from continuing over the changed pool.
						break;
					}
				}
			}
		}
	}

}
