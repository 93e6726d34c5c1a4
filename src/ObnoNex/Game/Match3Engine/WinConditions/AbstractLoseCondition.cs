using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A way to lose a board. While some owner holds it locked (Lock/Unlock), reaching the condition
/// is not reported.
/// </summary>
public abstract class AbstractLoseCondition : MonoBehaviour
{
	/// <summary>
	/// Raised each time the condition is checked.
	/// </summary>
	public event Action OnLoseChecked;

	readonly List<object> lockOwners = new List<object>();

	public bool IsLocked
	{
		get { return lockOwners.Count > 0; }
	}

	public virtual void InitComponent()
	{
	}

	public void Lock(object owner)
	{
		if (!lockOwners.Contains(owner))
		{
			lockOwners.Add(owner);
		}
	}

	public void Unlock(object owner)
	{
		lockOwners.Remove(owner);
		if (!IsLocked && Match3Manager.IsInstanceValid && Match3Manager.Instance.logic != null)
		{
			Match3Manager.Instance.logic.TryCheckStableBoard();
		}
	}

	/// <summary>
	/// True when the board is lost (and nothing holds the condition locked).
	/// </summary>
	public bool Check()
	{
		if (OnLoseChecked != null)
		{
			OnLoseChecked();
		}
		return !IsLocked && IsConditionReached();
	}

	protected abstract bool IsConditionReached();
}
