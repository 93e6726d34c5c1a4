/*
 * Forwards initialization to every action in the actions array, in array order. The parameterless
 * overload passes null promotion data, so each action must accept null.
 */
using UnityEngine;
using Core.Json;

public class InfoConfigurator : MonoBehaviour
{
    public AbstractPromotionAction[] actions;

    public void InitComponent()
    {
        for (int i = 0, count = actions.Length; i < count; i++)
        {
            actions[i].InitComponent(null);
        }
    }

    public void InitComponent(SwrvePromotionJson promotion)
    {
        for (int i = 0, count = actions.Length; i < count; i++)
        {
            actions[i].InitComponent(promotion);
        }
    }
}
