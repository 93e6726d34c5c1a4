/*
 * Runs a list of character state changes, taking one entry each time the action is entered. Every
 * finish moves to the next entry, and the index wraps to the start when loop is set. An entry with
 * no character name changes this action's own character after its delay. A named entry searches
 * the scene for the CharacterActions with that name. A coroutine then waits for a stable board and
 * an unlocked target before it schedules the change and finishes. The data copies, serializes and
 * reloads the entry list and the loop flag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


public class ChangeStateAction : AbstractAction  
{
    /// <summary>
    /// Authoring copy, filled by the inspector or by Deserialize. InitData builds the runtime copy
    /// from it, so the play-time index never moves on this instance.
    /// </summary>
    [SerializeField]
    public ChangeStateActionData editorData;

    protected ChangeStateActionData Data { get { return (ChangeStateActionData)data; } }

    public override void InitComponent()
    {
        base.InitComponent();
    }

    public override void InitData()
    {
        // The copy constructor does not copy index, so each InitData restarts the sequence at the
        // first entry.
        data = new ChangeStateActionData(editorData);
    }

    public override void OnEnter()
    {
        base.OnEnter();

        // A null or empty list, or an entry with an empty state name, finishes at once. That
        // finish still advances the index through RaiseOnFinishAction.
        if (Data.changeState != null && Data.changeState.Count > 0)
        {
            ChangeStateActionData.CharacterState currentState = Data.CurrentChangeState;

            if (currentState != null && !string.IsNullOrEmpty(currentState.stateName))
            {
                ChangeState(currentState);
            }
            else
            {
                RaiseOnFinishAction();
            }
        }
        else
        {
            RaiseOnFinishAction();
        }

    }

    public override void RaiseOnFinishAction()
    {
        // The index is advanced before the base call, so anything reacting to the finish already
        // sees the next entry as current.
        Data.NextChangeState();
        base.RaiseOnFinishAction();
    }

    IEnumerator WaitForOtherCharacter(CharacterActions characterAction, ChangeStateActionData.CharacterState state)
    {
        // Polls once per frame. The change is scheduled only on a frame where the board is stable
        // and the target's change-state lock is clear.
        while (!Match3Manager.Instance.logic.IsBoardStable || characterAction.isChangeStateLock)
        {
            Debug.Log("WAITING FOR OTHER CHARACTER..." + characterAction.CharacterName);
            yield return null;
        }

        // Published on this action's own character under changeStateKey. For example, target "A"
        // and state "idle" give "A-idle".
        string uiStateValue = characterAction.CharacterName + "-" + state.stateName;
        Character.Actions.SetTemporalData(AbstractAction.changeStateKey, uiStateValue);

        ElmeNex.Core.Utils.Singleton<ObnoNex.Utils.RenneZoUtils>.Instance.DoAfterSeconds(state.delay, delegate { 
            Debug.Log("CHANGING STATE FOR OTHER CHARACTER..." + characterAction.CharacterName);
            characterAction.ChangeState(state.stateName);
        });

        // Finish is raised right after scheduling, so with a delay above zero the action completes
        // before the target's state actually changes.
        RaiseOnFinishAction();
    }

    void ChangeState(ChangeStateActionData.CharacterState state)
    {
        // An empty characterName means the entry targets this action's own character. Here state
        // is the current entry, so the delay read below belongs to it.
        if (state != null && string.IsNullOrEmpty(state.characterName))
        {
            ElmeNex.Core.Utils.Singleton<ObnoNex.Utils.RenneZoUtils>.Instance.DoAfterSeconds(Data.CurrentChangeState.delay, delegate { 
                Debug.Log("CHANGING STATE..." + Character.characterName);
                Character.Actions.ChangeState(state.stateName);
            });
        }
        else 
        {
            // Names are compared exactly with Equals. The first match wins and the break ends the
            // search, so later characters with the same name are ignored.
            List<CharacterActions> charactersActions = FindObjectsOfType<CharacterActions>().ToList();
            bool foundCharacter = false;

            if (charactersActions != null && charactersActions.Count > 0)
            {
                foreach (CharacterActions characterAction in charactersActions)
                {
                    if (characterAction.CharacterName.Equals(state.characterName))
                    {
                        foundCharacter = true;
                        StartCoroutine(WaitForOtherCharacter(characterAction, state));
                        break;
                    }
                }
            }

            // If no character matches, including when the scene holds no CharacterActions, the
            // action finishes so the sequence moves on.
            if (!foundCharacter)
            {
                RaiseOnFinishAction();
            }
        }
    }

    #region Serialization
    public override System.Collections.Generic.Dictionary<string, object> Serialize()
    {
        Dictionary<string, object> jsonData = new Dictionary<string, object>()
        {
            {this.GetType().Name, data.Serialize()},
        };

        return jsonData;
    }

    public override void Deserialize(object jsonData)
    {
        // A fresh instance is needed because the data's Deserialize appends to changeState rather
        // than replacing it.
        this.editorData = new ChangeStateActionData();
        this.editorData.Deserialize(jsonData);
    }

    [System.Serializable]
    public class ChangeStateActionData : AbstractAction.AbstractActionData
    {        
        private int index = 0;
        public bool loop = false;
        public List<CharacterState> changeState = new List<CharacterState>();

        public ChangeStateActionData(){ }

        public ChangeStateActionData(ChangeStateActionData other): base(other)
        {
            changeState = new List<CharacterState>(other.changeState);
            loop = other.loop;
        }

        public CharacterState CurrentChangeState
        {
            get
            {
                return (changeState != null && index < changeState.Count) ? changeState[index] : null;
            }
        }

        public override void InitFlags()
        {
            base.InitFlags();
            showInLevelEditor = true;
        }

        public void NextChangeState()
        {
            // With three entries, index 2 becomes 3. With loop set it wraps to 0. Otherwise it
            // stays past the end, and CurrentChangeState returns null from then on.
            index++;

            if (loop && index >= changeState.Count)
            {
                index = 0;
            }
        }

        #region Serialization

        public override System.Collections.Generic.Dictionary<string, object> Serialize()
        {
            Dictionary<string, object> serializedData = base.Serialize();
            // The list itself is stored, not per-entry dictionaries. The else branch of
            // Deserialize reads that form back.
            serializedData.Add("changeStates", this.changeState);
            serializedData.Add("loop", this.loop);
            return serializedData;
        }

        public override void Deserialize(object actionSerializer)
        {
            base.Deserialize(actionSerializer);
            Dictionary<string, object> serializedData = (Dictionary<string, object>) actionSerializer;
            // The array branch handles entries parsed as dictionaries. Missing keys give an empty
            // name, an empty state and a zero delay.
            object[] array = serializedData["changeStates"] as object[];
            
            if ((array != null) && (array.Length > 0))
            {
                Dictionary<string, object>[] changeStatesSerializer = (Dictionary<string, object>[])serializedData["changeStates"];
                if (changeStatesSerializer != null)
                {
                    foreach (Dictionary<string, object> changeState in changeStatesSerializer)
                    {
                        string characterName = ObnoNex.Utils.RenneZoUtils.TryGetValue(changeState, "characterName", string.Empty);
                        string stateName = ObnoNex.Utils.RenneZoUtils.TryGetValue(changeState, "stateName", string.Empty);
                        float delay = ObnoNex.Utils.RenneZoUtils.TryGetValue(changeState, "delay", 0.0f);
                        this.changeState.Add(new CharacterState(characterName, stateName, delay));
                    }
                }
            }
            else
            {
                // Fallback for data produced by Serialize, which holds CharacterState objects.
                // Each one is copied into a new instance.
                List<CharacterState> changeStatesSerializerList = serializedData["changeStates"] as List<CharacterState>;
                if (changeStatesSerializerList != null)
                {
                    foreach (CharacterState changeState in changeStatesSerializerList)
                    {
                        this.changeState.Add(new CharacterState(changeState.characterName, changeState.stateName, changeState.delay));
                    }
                }
            }

            this.loop = ObnoNex.Utils.RenneZoUtils.TryGetValue(serializedData, "loop", false);
        }

        [System.Serializable]
        public class CharacterState
        {
            public float delay;
            public string characterName = string.Empty;
            public string stateName = string.Empty;

            public CharacterState(){ }

            public CharacterState(CharacterState _other)
            {
                this.characterName = _other.characterName;
                this.stateName = _other.stateName;
                this.delay = _other.delay;
            }

            public CharacterState(string _characterName, string _stateName, float _delay = 0)
            {
                this.characterName = _characterName;
                this.stateName = _stateName;
                this.delay = _delay;
            }
        }
        #endregion
    }
    #endregion
}
