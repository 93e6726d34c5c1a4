/*
 * Builds a row of goal UI items that mirrors the goal objects the game UI already shows, with one
 * item per goal object and a separator between neighbours. InitComponent first flattens the target
 * quantity of every goal entry for the active board's level into one list. It then walks the goal
 * objects in order, and each configured item takes the next list entry through a shared cursor, so
 * the order of the goal objects must line up with the flattened quantities. The item prefab is
 * chosen by how many goal objects there are.
 */
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using ObnoNex.blackBoard;
using ObnoNex.Game.Match3Engine.GameFlow;
using ObnoNex.Utils;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Maps a goal count to the prefab used for every goal item when exactly that many goals are shown.
/// </summary>
[System.Serializable]
public class RemainGoalPrefabByGoalNumConfig
{
	public int goalNum;
	public GameObject goalPrefab;
}

public class RemainGoalUIConfigurator : MonoBehaviour
{
	public RemainGoalPrefabByGoalNumConfig[] goalPrefabConfig;
	public GameObject separatorPrefab;

	public Transform goalsContent;
	public Text goalText;

	private List<int> targetQuantities;
	/// <summary>
	/// Cursor into targetQuantities, reset to zero by InitComponent and advanced once for each
	/// configured goal item.
	/// </summary>
	private int targetQuantityIndex;

	public GameObject appliedGoalPrefab;

	public void InitComponent()
	{
		targetQuantities = new List<int>();

		int parsed;

		var goals = Singleton<BlackBoard>.Instance.goals[Singleton<Match3Manager>.Instance.ActiveBoard.levelPosition];

		for (int i = 0; i < goals.Count; i++)
		{
			foreach (var quantitySprite in goals[i].goals)
			{
				// A quantity that isn't an integer still takes a slot as 0, so positions in the
				// list stay aligned with the goal entries.
				if (int.TryParse(quantitySprite.quantity, out parsed))
				{
					targetQuantities.Add(parsed);
				}
				else
				{
					targetQuantities.Add(0);
				}
			}
		}

		if (goalText != null)
		{
			float goalProgress = Singleton<Match3Manager>.Instance.WinConditions.CalculateObjectiveProgress();

			// The goal text is only ever hidden here, never shown; it is turned off when objective
			// progress is below one half.
			if (goalProgress < 0.5f)
			{
				goalText.gameObject.SetActive(false);
			}
		}

		targetQuantityIndex = 0;

		var goalsGOs = Singleton<SWGame>.Instance.UI.goalsGameObjects;
		
		// Este método no se ejecuta en la misma iteración en que se crean los objetos del juego (GameFlow.SWUI.InitGoals)
		// por esta razón goals.Count siempre da cero
		int _goalNum = goalsGOs.Count;

		appliedGoalPrefab = GetGoalPrefabByGoalNum(_goalNum);

		for (int i = 0; i < goalsGOs.Count; i++)
		{
			AddGoal(goalsGOs[i]);

			// Separators go only between items: three goal objects give three items and two
			// separators.
			if (i != goalsGOs.Count - 1)
			{
				AddSeparator();
			}
		}
	}

	private void AddGoal(GameObject goalGameObject)
	{
		if (goalGameObject == null || appliedGoalPrefab == null || goalsContent == null)
			return;

		GameObject goalUIGO = Instantiate(appliedGoalPrefab);
		goalUIGO.transform.SetParent(goalsContent);
		// SetParent keeps the world transform by default, so the local scale is reset to one to
		// undo the parent's scale.
		goalUIGO.transform.localScale = Vector3.one;

		GoalUIItem goalUIItem = goalUIGO.GetComponent<GoalUIItem>();
		// Without a GoalUIItem the instance is destroyed before any target quantity is taken.
		if(goalUIItem == null)
		{
			Destroy(goalUIGO);
			return;
		}

		GoalFrame goalFrame = goalGameObject.GetComponent<GoalFrame>();
		VersusGoalFrameUI vsGoalFrame = goalGameObject.GetComponent<VersusGoalFrameUI>();

		if (goalFrame != null)
			ConfigureUIItemFromFrame(goalFrame, goalUIItem);
		else if (vsGoalFrame != null)
			ConfigureUIItemFromVersus(vsGoalFrame, goalUIItem);
	}

	private void ConfigureUIItemFromFrame(GoalFrame goalFrame, GoalUIItem uiItem)
	{
		Sprite sprite = goalFrame.image.sprite;

		int remainingCount = 0;
		int.TryParse(goalFrame.label.text, out remainingCount);

		int maxTarget = GetNextTargetQuantity();

		// A remaining count above the target is shown as 0: label "12" with target 10 gives 0 of
		// 10. A label that doesn't parse also gives 0.
		if (remainingCount > maxTarget)
		{
			remainingCount = 0;
		}

		uiItem.Configure(sprite, remainingCount, maxTarget, true);
	}

	private void ConfigureUIItemFromVersus(VersusGoalFrameUI goalFrame, GoalUIItem uiItem)
	{
		Sprite sprite = goalFrame.tileIcon.sprite;

		int remainingCount = int.Parse(goalFrame.playerTilesRemainingCount.text);

		int maxTarget = GetNextTargetQuantity();
		if (remainingCount > maxTarget)
		{
			remainingCount = 0;
		}

		uiItem.Configure(sprite, remainingCount, maxTarget, true);
	}

	private void AddSeparator()
	{
		if(separatorPrefab == null || goalsContent == null)
			return;

		GameObject separatorGO = Instantiate(separatorPrefab);
		separatorGO.transform.SetParent(goalsContent);
		separatorGO.transform.localScale = Vector3.one;
	}

	private int GetNextTargetQuantity()
	{
		int currentIndex = targetQuantities[targetQuantityIndex];
		targetQuantityIndex++;
		return currentIndex;
	}

	/// <summary>
	/// Returns the first entry whose goalNum matches, skipping null entries, or null when none
	/// matches, in which case AddGoal creates nothing.
	/// </summary>
	private GameObject GetGoalPrefabByGoalNum(int goalNum)
	{
		GameObject gameObject = null;

		foreach (var item in goalPrefabConfig)
		{
			if (item == null) continue;

			if (item.goalNum == goalNum)
			{
				gameObject = item.goalPrefab;
				break;
			}
		}

		return gameObject;
	}
}
