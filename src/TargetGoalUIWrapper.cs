/*
 * Reads the goals of one board from the BlackBoard singleton and forwards each goal to the
 * TargetGoalUIConfigurator on the same object, converting its quantity entries into QuantitySprite
 * items. The configurator is fetched on every ShowGoals call, and the heading is set from the goal
 * count before any bundle is added.
 */
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using ObnoNex.blackBoard;
using ObnoNex.Utils;
using UnityEngine;


[RequireComponent(typeof(TargetGoalUIConfigurator))]
public class TargetGoalUIWrapper : MonoBehaviour
{
    private const string GOAL_TYPE_SINGLE = "single";
    private const string GOAL_TYPE_MULTI = "multi";

    public bool showGoalsOnAwake = true;
    private TargetGoalUIConfigurator goalsConfigurator;

    private List<int> quantities;
    private int quantityIndex;




    private void Init(int boardIndex)
    {
    }

    public void ShowGoals(int boardIndex = 0)
    {
        this.goalsConfigurator = this.GetComponent<TargetGoalUIConfigurator>();
        if (this.goalsConfigurator == null)
        {
            return;
        }

        // boardIndex selects the board's goal list; more than one goal on it counts as multiple
        // goals.
        this.goalsConfigurator.SetGoalTranslation(Singleton<BlackBoard>.Instance.goals[boardIndex].Count > 1);
        foreach (var goal in Singleton<BlackBoard>.Instance.goals[boardIndex])
        {
            // A new list per goal keeps one goal's entries out of the next bundle.
            List<QuantitySprite> itemsData = new List<QuantitySprite>();
            QuantitySprite quantitySprite;

            foreach (var quantity in goal.goals)
            {
                quantitySprite = new QuantitySprite();
                quantitySprite.quantity = quantity.quantity;
                quantitySprite.sprite = quantity.sprite;
                itemsData.Add(quantitySprite);
            }

            // goal.id picks the bundle prefab, so an id with no matching config leaves that goal
            // off the panel.
            this.goalsConfigurator.AddGoalType(goal.id, goal.title, itemsData);
        }
    }
}
