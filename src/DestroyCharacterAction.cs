/*
 * Destroys the action's own character once a configured delay has passed after the action is
 * entered. The delay is copied from the editor data at InitData and is the only value this data
 * adds to serialization.
 */
using UnityEngine;
using System.Collections.Generic;


public class DestroyCharacterAction : AbstractAction
{
    /// <summary>
    /// Authoring copy. InitData copies it, so changes to the runtime data leave it untouched.
    /// </summary>
    public DestroyCharacterActionData editorData = new DestroyCharacterActionData();

    protected DestroyCharacterActionData Data { get { return (DestroyCharacterActionData)data; } }

    public override void InitData()
    {
        data = new DestroyCharacterActionData(editorData);
    }

    public override void OnEnter()
    {
        base.OnEnter();
        // The wait is scheduled through the shared RenneZoUtils singleton rather than a coroutine
        // on this component, and ForceDestruction runs when that timer fires.
        ElmeNex.Core.Utils.Singleton<ObnoNex.Utils.RenneZoUtils>.Instance.DoAfterSeconds(Data.delay, delegate {
            Character.ForceDestruction();
        });
    }

    #region Serialization

    public override System.Collections.Generic.Dictionary<string, object> Serialize()
    {
        Dictionary<string, object> jsonData = new Dictionary<string, object>()
        {
            {this.GetType().Name, Data.Serialize()},
        };

        return jsonData;
    }

    public override void Deserialize(object jsonData)
    {
        this.editorData = new DestroyCharacterActionData();
        this.editorData.Deserialize(jsonData);
    }

    [System.Serializable]
    public class DestroyCharacterActionData : AbstractAction.AbstractActionData
    {
        public float delay;

        public DestroyCharacterActionData(DestroyCharacterActionData other) : base(other)
        {
            this.delay = other.delay;
        }
        
        public DestroyCharacterActionData() : base() { }

        #region Serialization

        public override System.Collections.Generic.Dictionary<string, object> Serialize()
        {
            Dictionary<string, object> serializedData = base.Serialize();
            serializedData.Add("delay", this.delay);
            return serializedData;
        }

        public override void Deserialize(object jsonData)
        {
            base.Deserialize(jsonData);
            var data = (Dictionary<string, object>)jsonData;
            // A missing key loads a zero delay.
            this.delay = ObnoNex.Utils.RenneZoUtils.TryGetValue(data, "delay", 0.0f);
        }
        #endregion
    }
    #endregion
}
