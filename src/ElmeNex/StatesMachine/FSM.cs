using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ElmeNex.StatesMachine
{
    /// <summary>
    /// A finite state machine owned by a MonoBehaviour. CreateFSM adds it to the owner's GameObject, so it
    /// updates the current state every frame and lets each state clean up when the owner is destroyed.
    /// </summary>
    public class FSM : MonoBehaviour
    {
        public string fsmName;
        public MonoBehaviour owner;

        readonly List<FSMState> states = new List<FSMState>();
        FSMState currentState;
        FSMState previousState;

        public static FSM CreateFSM(MonoBehaviour owner)
        {
            FSM fsm = owner.gameObject.AddComponent<FSM>();
            fsm.owner = owner;
            return fsm;
        }

        /// <summary>
        /// Registers the states with this machine and initialises them.
        /// </summary>
        public void AddFSMState(params FSMState[] newStates)
        {
            foreach (FSMState state in newStates)
            {
                if (state == null || states.Contains(state))
                {
                    continue;
                }
                state.owner = owner;
                state.fsm = this;
                states.Add(state);
                state.Init();
            }
        }

        public FSMState GetCurrentState()
        {
            return currentState;
        }

        public FSMState GetPreviousState()
        {
            return previousState;
        }

        /// <summary>
        /// Exits the current state and enters the given one with the parameters.
        /// </summary>
        public void ChangeState(FSMState nextState, Hashtable parameters)
        {
            if (nextState == null)
            {
                return;
            }
            if (!states.Contains(nextState))
            {
                AddFSMState(nextState);
            }
            FSMState exiting = currentState;
            previousState = exiting;
            currentState = nextState;
            if (exiting != null)
            {
                exiting.Exit(nextState);
            }
            nextState.Enter(parameters ?? new Hashtable());
        }

        public void ChangeState(FSMState nextState)
        {
            ChangeState(nextState, null);
        }

        /// <summary>
        /// Goes back to the state that was current before the last change.
        /// </summary>
        public void RevertToPreviousState()
        {
            if (previousState != null)
            {
                ChangeState(previousState, null);
            }
        }

        void Update()
        {
            if (currentState != null)
            {
                currentState.Update();
            }
        }

        void OnDestroy()
        {
            foreach (FSMState state in states.ToArray())
            {
                state.OnDestroy();
            }
        }

        [System.Serializable]
        public class FSMState
        {
            [System.NonSerialized]
            public MonoBehaviour owner;
            [System.NonSerialized]
            public FSM fsm;

            public virtual void Init()
            {
            }

            public virtual void Enter(Hashtable _parameters)
            {
            }

            public virtual void Exit(FSMState _nextState)
            {
            }

            public virtual void Update()
            {
            }

            public virtual void OnDestroy()
            {
            }
        }
    }
}
