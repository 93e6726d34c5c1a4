/*
 * Data holders for editor templates: a tree of named nodes, character templates with an action
 * list, and behavior templates, each with a simple list wrapper. CharacterTemplate keeps actions
 * in two forms. Live AbstractActionData objects are excluded from JSON, and actionsSerialized is a
 * list of one-entry dictionaries keyed by the outer class name. SerializeContent fills the
 * dictionaries from the objects and DeserializeContent rebuilds the objects by reflection. Copying
 * a CharacterTemplate goes through that serialized form, so the source is serialized first.
 */
using System.Collections.Generic;
using JsonFx.Json;

public class TemplateNode
{
    public string               name;
    public List<TemplateNode>    nodes;

    public TemplateNode()
    {
        name = string.Empty;
        nodes = new List<TemplateNode>();
    }

    public TemplateNode(string name):this()
    {
        this.name = name;
    }

    /// <summary>
    /// The new list holds the same child node objects as other, so edits made inside a child are
    /// seen through both copies.
    /// </summary>
    public TemplateNode(TemplateNode other)
    {
        name = other.name;
        nodes = new List<TemplateNode>(other.nodes);
    }

    /// <summary>
    /// Nodes go out as an array of TemplateNode objects; how they are written is left to
    /// JsonWriter.
    /// </summary>
    public Dictionary<string, object> GetData()
    {
        return new Dictionary<string, object>
        {
            {"name", name},
            {"nodes", nodes.ToArray()}
        };
    }

    public string ToJson()
    {
        var obj = GetData();
        var json = JsonWriter.Serialize(obj);
        return json;
    }
}

public class TemplateNodeList
{
    public List<TemplateNode> nodes;

    public TemplateNodeList()
    {
        nodes = new List<TemplateNode>();
    }

    /// <summary>
    /// The given list is stored as is, not copied, so the caller and this object share it; the
    /// empty list built by this() is discarded.
    /// </summary>
    public TemplateNodeList(List<TemplateNode> _nodes):this()
    {
        nodes = _nodes;
    }

    public void Add(TemplateNode _node)
    {
        nodes.Add(_node);
    }
}


public class CharacterTemplate
{
    public string name;
    public string model;
    public int position;
    public string templateName;
    /// <summary>
    /// Excluded from JSON; actionsSerialized is the form that is written and read.
    /// </summary>
    [JsonIgnore] public List<AbstractAction.AbstractActionData> actions;

    public List<Dictionary<string, object>> actionsSerialized;

    public CharacterTemplate()
    {
        name = string.Empty;
        model = string.Empty;
        templateName = string.Empty;
        position = 0;
        actions = new List<AbstractAction.AbstractActionData>();
        actionsSerialized = new List<Dictionary<string, object>>();
    }
    public CharacterTemplate(string name, string modelName, string templateName) : this()
    {
        this.name = name;
        this.model = modelName;
        this.templateName = templateName;
    }
    /// <summary>
    /// Actions are rebuilt from original.actionsSerialized, not original.actions, giving fresh
    /// instances. If original was never serialized the copy has no actions, and the copy's own
    /// actionsSerialized starts empty.
    /// </summary>
    public CharacterTemplate(CharacterTemplate original) : this(original.name, original.model, original.templateName)
    {
        actions = original.GetCopyActions();
    }

    /// <summary>
    /// Clears and rebuilds actionsSerialized from actions. For a nested type whose full name is
    /// "X+XData", splitting on '+' keeps "X", and that becomes the dictionary key.
    /// </summary>
    public void SerializeContent()
    {
        actionsSerialized.Clear();
        foreach (var action in actions)
        {
            var typeInString = action.GetType().ToString();
            var typeSplitted = typeInString.Split('+'); // '+' it's for get classes inside of this class
            var actionName = typeSplitted[0];
            var actionSerialized = new Dictionary<string, object>();
            actionSerialized.Add(actionName, action.Serialize());
            actionsSerialized.Add(actionSerialized);
        }
    }

    /// <summary>
    /// Each key X is turned back into the nested type "X+XData". Results are appended to actions
    /// without clearing it first, so a second call adds the same actions again.
    /// </summary>
    public void DeserializeContent()
    {
        foreach (var actionSerialized in actionsSerialized)
        {
            foreach (var serializedData in actionSerialized)
            {
                string actionTypeName = serializedData.Key;
                // Type.GetType returns null for a name it cannot resolve; CreateInstance then
                // throws, and the entry is logged and skipped.
                var actionType = System.Type.GetType(actionTypeName + "+" + actionTypeName + "Data"); // '+' it's for get classes inside of this class
                AbstractAction.AbstractActionData actionDataInstance = null;
                try
                {
                    actionDataInstance = (AbstractAction.AbstractActionData)System.Activator.CreateInstance(actionType);
                }
                catch (System.Exception e)
                {
                    Debug.LogError("The class named '" + actionTypeName + "' not found on proyect - " + e.Message);
                }

                if (actionDataInstance != null)
                {
                    actionDataInstance.Deserialize(serializedData.Value);
                    actionDataInstance.InitFlags();
                    actions.Add(actionDataInstance);
                }
            }
        }
    }

    /// <summary>
    /// Same reflection path as DeserializeContent, but into a new list, leaving actions untouched.
    /// An entry whose type cannot be created is logged and left out.
    /// </summary>
    public List<AbstractAction.AbstractActionData> GetCopyActions()
    {
        var copyList = new List<AbstractAction.AbstractActionData>();

        foreach (var actionSerialized in actionsSerialized)
        {
            foreach (var serializedData in actionSerialized)
            {
                string actionTypeName = serializedData.Key;
                var actionType = System.Type.GetType(actionTypeName + "+" + actionTypeName + "Data");
                try
                {
                    var actionDataInstance = (AbstractAction.AbstractActionData)System.Activator.CreateInstance(actionType);
                    actionDataInstance.Deserialize(serializedData.Value);
                    actionDataInstance.InitFlags();
                    copyList.Add(actionDataInstance);
                }
                catch
                {
                    Debug.LogError("The class named '" + actionType + "' not found on proyect");
                }
            }
        }
        return copyList;
    }

    public void ResetList()
    {
        actions = new List<AbstractAction.AbstractActionData>();
        actionsSerialized = new List<Dictionary<string, object>>();
    }

    /// <summary>
    /// Drops any serialized data and stores the caller's list by reference.
    /// </summary>
    public void SetActions(List<AbstractAction.AbstractActionData> _actions)
    {
        ResetList();
        actions = _actions;
    }
}

/// <summary>
/// Thin wrapper whose SerializeList and DeserializeList run the per-template step on every template
/// in order.
/// </summary>
public class CharacterTemplateList
{
    public List<CharacterTemplate> templates;

    public CharacterTemplateList()
    {
        templates = new List<CharacterTemplate>();
    }

    /// <summary>
    /// The given list is stored without copying, replacing the one built by this().
    /// </summary>
    public CharacterTemplateList(List<CharacterTemplate> _behaviors):this()
    {
        templates = _behaviors;
    }

    public void Add(CharacterTemplate behavior)
    {
        templates.Add(behavior);
    }

    public void SerializeList()
    {
        foreach (var template in templates)
        {
            template.SerializeContent();
        }
    }

    public void DeserializeList()
    {
        foreach (var template in templates)
        {
            template.DeserializeContent();
        }
    }
}

public class BehaviorsTemplate
{
    public string name;
    public List<string> actions;
    public bool isActionsGroup;

    public BehaviorsTemplate()
    {
        name = string.Empty;
        actions = new List<string>();
        isActionsGroup = false;
    }

    public BehaviorsTemplate(string name):this()
    {
        this.name = name;
    }

    /// <summary>
    /// Copies the action-name list, so later edits to either list do not affect the other.
    /// </summary>
    public BehaviorsTemplate(BehaviorsTemplate other)
    {
        name = other.name;
        actions = new List<string>(other.actions);
        isActionsGroup = other.isActionsGroup;
    }

    /// <summary>
    /// Builds a JSON-like string. With isActionsGroup true and actions ["a","b"] it gives {"name":
    /// ["a","b"]}; otherwise, or with no actions, it gives {"name"}. Quotes inside names are not
    /// escaped, and the result is also logged.
    /// </summary>
    public string ToFormatedString()
    {
        string actionsString = "\"";

        // The quote before the first item comes from the initial value; each pass appends the
        // item, then '",' except after the last item, then the next opening or final closing
        // quote.
        for (int i = 0; i < actions.Count; i++)
        {
            actionsString += actions[i];
            if (i < actions.Count - 1)
            {
                actionsString += "\",";
            }
            actionsString += "\"";
        }

        var actionsPart = isActionsGroup && actions.Count > 0 ? ": [" + actionsString + "]" :  string.Empty;
        string formatedString = "{\"" + name + "\"" + actionsPart + "}";
        Debug.Log(formatedString);
        return formatedString;
    }
}

public class BehaviorsTemplateList
{
    public List<BehaviorsTemplate> behaviors;

    public BehaviorsTemplateList()
    {
        behaviors = new List<BehaviorsTemplate>();
    }

    public BehaviorsTemplateList(List<BehaviorsTemplate> _behaviors):this()
    {
        behaviors = _behaviors;
    }

    public void Add(BehaviorsTemplate behavior)
    {
        behaviors.Add(behavior);
    }
}
