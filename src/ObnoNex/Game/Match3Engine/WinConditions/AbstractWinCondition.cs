using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A goal of a board. Check tells whether it is reached; the goal panel hears of it through the
/// goal-info events. While some owner holds it locked (Lock/Unlock) the board cannot be won.
/// </summary>
public abstract class AbstractWinCondition : MonoBehaviour
{
	#region Events
	/// <summary>
	/// (condition, text left, change, tile that changed it)
	/// </summary>
	public static event Action<AbstractWinCondition, string, string, AbstractTile> OnUpdateGoalInfo;
	/// <summary>
	/// (condition, text left, the goal flies tiles to the panel, tile goal)
	/// </summary>
	public static event Action<AbstractWinCondition, string, bool, DestroyTilesPair> OnCreateAndInitializeGoalInfo;
	/// <summary>
	/// The number of stars reached so far.
	/// </summary>
	public static event Action<int> OnNewStarReached;
	#endregion

	[NonSerialized]
	public Sprite goalThumbnail;

	readonly List<object> lockOwners = new List<object>();

	#region Properties
	public bool IsLocked
	{
		get { return lockOwners.Count > 0; }
	}

	public virtual string messageError
	{
		get { return string.Empty; }
	}
	#endregion

	#region Public Methods
	public virtual void InitComponent()
	{
		UpdateMinimumWinRequirement();
	}

	public abstract bool Check();

	public virtual bool CheckErrors()
	{
		return false;
	}

	public virtual object[] GetCondition()
	{
		return new object[0];
	}

	public virtual AbstractWinCondition[] GetWinConditions()
	{
		return new AbstractWinCondition[] { this };
	}

	/// <summary>
	/// How much of the goal is done, from 0 to 1.
	/// </summary>
	public virtual float CalculateObjectiveProgress()
	{
		return Check() ? 1f : 0f;
	}

	public virtual int GetObjectivesLeft()
	{
		return Check() ? 0 : 1;
	}

	public virtual Sprite GetThumbnail(int index = 0)
	{
		return goalThumbnail;
	}

	public virtual WinConditionStatusData GetWinConditionStatus()
	{
		WinConditionStatusData status = new WinConditionStatusData(1);
		status.remaining[0] = GetObjectivesLeft();
		return status;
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
		if (!IsLocked)
		{
			CheckWin();
		}
	}

	/// <summary>
	/// Tells the goal panel what the goal starts with.
	/// </summary>
	public void LaunchInitializeGoalInfo()
	{
		InitializeGoalInfo();
	}
	#endregion

	#region Protected Methods
	protected virtual void UpdateMinimumWinRequirement()
	{
	}

	protected virtual void InitializeGoalInfo()
	{
	}

	protected void CreateAndInitializeGoalInfo(Sprite thumbnail, string text, bool usesSendSpecific, DestroyTilesPair tilePair)
	{
		goalThumbnail = thumbnail;
		if (OnCreateAndInitializeGoalInfo != null)
		{
			OnCreateAndInitializeGoalInfo(this, text, usesSendSpecific, tilePair);
		}
	}

	protected void UpdateGoalInfo(AbstractWinCondition winCondition, string text, string change, AbstractTile tile)
	{
		if (OnUpdateGoalInfo != null)
		{
			OnUpdateGoalInfo(winCondition, text, change, tile);
		}
	}

	protected static void RaiseOnNewStarReached(int stars)
	{
		if (OnNewStarReached != null)
		{
			OnNewStarReached(stars);
		}
	}

	/// <summary>
	/// A goal that may just have been reached asks the board to check itself: the board is won
	/// once it is stable with every goal reached.
	/// </summary>
	protected void CheckWin()
	{
		if (!IsLocked && Check() && Match3Manager.IsInstanceValid && Match3Manager.Instance.logic != null)
		{
			Match3Manager.Instance.logic.TryCheckStableBoard();
		}
	}
	#endregion
}
