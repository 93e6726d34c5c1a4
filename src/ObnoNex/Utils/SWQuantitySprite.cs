/*
 * Serializable data: a quantity string paired with a sprite, and a goal entry holding an id, a
 * title and a list of such pairs.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ObnoNex.Utils
{
    [System.Serializable()]
    public class QuantitySprite
    {
        public string quantity;
        public Sprite sprite;
    }

    [System.Serializable()]
    public class GoalWinConditionData
    {
        public string id;
        public string title;
        public List<QuantitySprite> goals;

        public GoalWinConditionData()
        {
            id = string.Empty;
            title = string.Empty;
            goals = new List<QuantitySprite>();
        }
    }
}
