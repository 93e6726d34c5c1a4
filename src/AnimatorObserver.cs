using UnityEngine;
using ElmeNex.Core.Utils;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using System;
using System.Collections.Generic;

/// <summary>
/// Raises OnStateChange with the state name when the animator on one layer enters one of the listed
/// states.
/// </summary>
public class AnimatorObserver : MonoBehaviour 
{
	[Serializable]
	public class StateChangeEvent : UnityEvent<string>
	{
        //Parameterless Constructor
        public StateChangeEvent() { }
	}

    public Animator animator;
    public int layerIndex;
    public string[] states;


    //Hashes for the indicated states, the hash determines a unique identifier for every state inside an Animator Controller
    Dictionary<int, string> _stateHashes;

    public bool Initialized
    {
        get{ return _initialized;}
    }
    bool _initialized;

    public StateChangeEvent OnStateChange;

    //We want to store the previous and/or current state, these fields do that
    private int _currentStateHash = int.MinValue;
    public string CurrentState
    {
        get { return _currentState; }
    }
    private string _currentState = String.Empty;

    private void Awake()
    {
        if (animator == null)
        {
            Debug.LogWarning("[AnimatorObserver] animator == null", gameObject);
            enabled = false;
        }

        Initialize();
    }

    //Verify that the indicated layer is positive (to avoid unexisting negative layers)
    private void OnValidate()
    {
        if (layerIndex < 0)
            layerIndex = 0;
    }

    private void Initialize()
    {
        //Validate we do have a valid animation, this is REALLY useful for prefab validation
        if (animator == null)
        {
            _initialized = false;
        }
        else
        {
            //Copy the indicated states into a dictionary with keys being the hashes of the indicated states
            //NOTE: we need a dictionary to avoid adding repeated keys, an array would break the algorithim
            if (_stateHashes == null)
                _stateHashes = new Dictionary<int, string>();
            else
                _stateHashes.Clear();
            
            // Duplicate names map to the same hash, so repeated entries simply overwrite each
            // other.
            for (int i = 0; i < states.Length; i++)
                _stateHashes[Animator.StringToHash(states[i])] = states[i];

            // Resetting the hash makes the next Update report the current state again, as long as
            // it is listed.
            _currentStateHash = int.MinValue;
            _currentState = String.Empty;

            _initialized = true;
        }
    }

	private void Update()
	{
        //Several validations to test that all our logic works as expected
        if (animator == null)
        {
            Debug.LogWarning("[AnimatorObserver] Animator == NULL");
            enabled = false;
            return;
        }
    
        //This test is really important as if using a wrong layer index can break the system even if no error Exception is thrown
        if (layerIndex < 0 || layerIndex >= animator.layerCount)
        {
            Debug.LogWarning("[AnimatorObserver] Invalid Layer Index");
            enabled = false;
            return;
        }

        if (_initialized == false)
            Initialize();

        //Get the current information from the animator
        AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(layerIndex);
        
        // Unlisted states still update the stored hash so they are not checked every frame, but no
        // event is raised and CurrentState keeps its last listed value.
        if (_currentStateHash != stateInfo.fullPathHash)
        {
            if (!_stateHashes.ContainsKey(stateInfo.fullPathHash))
            {
                _currentStateHash = stateInfo.fullPathHash;
            }
            else
            {
                //Update state hash
                _currentStateHash = stateInfo.fullPathHash;

                _currentState = _stateHashes[stateInfo.fullPathHash];
                InvokeOnStateChange();
                
            }
        }
    }

    private void InvokeOnStateChange()
    {
        OnStateChange.Invoke(_currentState);
    }
}
