/*
 * Base for power-up logic components: subclasses implement Activate and Deactivate, then call
 * ActionComplete or ManualPartEnded to notify subscribers.
 */
using System;

using UnityEngine;

public abstract class AbstractPowerUpAction : MonoBehaviour
{
	public event Action OnActionComplete;
	public event Action OnManualPartEnded;

	/// <summary>
	/// When set, the owning power up's completion handler skips its launched step.
	/// </summary>
	[HideInInspector]
	public bool wasDestroyEffectCanceled;

	public abstract void Activate();
	public abstract void Deactivate();

	protected void ActionComplete()
	{
		if (OnActionComplete != null)
		{
			OnActionComplete();
		}
	}

	protected void ManualPartEnded()
	{
		if (OnManualPartEnded != null)
		{
			OnManualPartEnded();
		}
	}
}
