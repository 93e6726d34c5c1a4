/*
 * Converts a loosely typed dictionary into three lists for a behaviour that throws a graphic at a
 * character: action names parsed into enum values, turn numbers, and x/y/z vector parameters. Each
 * list is filled only when its value has exactly the expected array type, so a mistyped entry
 * leaves just that list empty. Because empty action names are skipped, the lists can end up with
 * different lengths.
 */
using System.Collections.Generic;
using ObnoNex.Utils;

[System.Serializable]
public class ThrowGraphicAtCharacterSerializer
{
    public List<int> turns;
    public List<ThrowGraphicAtCharacterBaseBehaviourActor.Actions> actions;
    public List<ThrowGraphicAtCharacterBaseBehaviourActor.Parameter> parameters;

    public ThrowGraphicAtCharacterSerializer()
    {
        turns = new List<int>();
        actions = new List<ThrowGraphicAtCharacterBaseBehaviourActor.Actions>();
        parameters = new List<ThrowGraphicAtCharacterBaseBehaviourActor.Parameter>();
    }

    public static ThrowGraphicAtCharacterSerializer Deserialize(object throwGraphicObj)
    {
        ThrowGraphicAtCharacterSerializer newThrowSerializer = new ThrowGraphicAtCharacterSerializer();

        Dictionary<string, object> throwDic = throwGraphicObj as Dictionary<string, object>;
        if (throwDic != null)
        {
            if (throwDic["actions"].GetType() == (typeof(string[])))
            {
                // SetOffset is only a starting value. Every element that gets added comes from
                // Enum.Parse, which compares names case-sensitively here and throws
                // ArgumentException for a name that is not a member of Actions.
                ThrowGraphicAtCharacterBaseBehaviourActor.Actions newActionEnum = ThrowGraphicAtCharacterBaseBehaviourActor.Actions.SetOffset;
                for (int i = 0; i < ((string[])throwDic["actions"]).Length; i++)
                {
                    string action = ((string[])throwDic["actions"])[i];
                    if (!string.IsNullOrEmpty(action))
                    {
                        newActionEnum = (ThrowGraphicAtCharacterBaseBehaviourActor.Actions)System.Enum.Parse(typeof(ThrowGraphicAtCharacterBaseBehaviourActor.Actions), action);
                        newThrowSerializer.actions.Add(newActionEnum);
                    }
                    else
                    {
                        // Null or empty names are logged and dropped instead of stopping the loop,
                        // so the actions after them still load. Three names with an empty middle
                        // one, for example, give two actions.
                        UnityEngine.Debug.LogError("[SERIALIZER] Value is null");
                    }
                }
            }

            // Like actions and parameters, the turns key is indexed directly, so it must exist
            // even when its array is empty.
            if (throwDic["turns"].GetType() == (typeof(int[])))
            {
                for (int i = 0; i < ((int[])throwDic["turns"]).Length; i++)
                {
                    // Turns are copied one value at a time in array order, with no range check on
                    // the numbers.
                    newThrowSerializer.turns.Add(((int[])throwDic["turns"])[i]);
                }
            }

            if (throwDic["parameters"].GetType() == (typeof(Dictionary<string, object>[])))
            {
                ThrowGraphicAtCharacterBaseBehaviourActor.Parameter parameter = new ThrowGraphicAtCharacterBaseBehaviourActor.Parameter();
                foreach (Dictionary<string, object> param in (Dictionary<string, object>[])throwDic["parameters"])
                { 
                    parameter = new ThrowGraphicAtCharacterBaseBehaviourActor.Parameter();
                    parameter.vector_x = param.TryGetValue("vector_x", 0f);
                    parameter.vector_y = param.TryGetValue("vector_y", 0f);
                    parameter.vector_z = param.TryGetValue("vector_z", 0f);;
                    newThrowSerializer.parameters.Add(parameter);
                }
            }
        }

        return newThrowSerializer;
    }
}
