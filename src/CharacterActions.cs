/*
 * Drives a character's top-level list of actions as an endless cycle and holds the shared
 * key/value store the actions read. InitController subscribes to game events and initialises each
 * action. The first level-loaded event starts the cycle through NextAction, which wraps past the
 * end and starts eligible actions through a coroutine; their finish goes to HandleOnFinishAction.
 * Update works only after the level has loaded and destroys the object once a win or loss has been
 * signalled. Serialize and Deserialize turn the action list into JSON and back, creating one child
 * GameObject per entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening.Plugins.Core.PathCore;
using ElmeNex.Core.Utils;
using JsonFx.Json;
using ObnoNex.Utils;
using UnityEngine;


public class CharacterActions : CharacterController {

	#region CLASS METHODS AND DATA

	/// <summary>
	/// Ordered actions cycled by NextAction; entries are removed at run time when
	/// destroyAfterExecute is set.
	/// </summary>
	public List<AbstractAction> actions;

	/// <summary>
	/// Store behind the Get/SetTemporalData methods, also read by CharacterAnimator; it is created
	/// in InitController, and those methods throw before then.
	/// </summary>
	public Dictionary<string, object> LogicData;

	public bool isChangeStateLock;

	public string CharacterName
	{
		get
		{
			return MyCharacter != null ? MyCharacter.characterName : string.Empty;
		}
	}


    public AbstractAction CurrentAction
	{
		get
		{

			return actions != null && actions.Count > 0 && currentActionIndex >= 0 && currentActionIndex < actions.Count
			   ? actions[currentActionIndex]
			   : null;
		}
	}

    protected int executedLoops = 0;
	/// <summary>
	/// Set when the level has loaded; Update does nothing until then.
	/// </summary>
	private bool initAndReady = false;
	private bool gameEnded = false;
	protected int currentActionIndex = -1;
	/// <summary>
	/// Count of gated actions skipped in a row; once it reaches the list size, the next skip waits
	/// a frame.
	/// </summary>
	private int skippedInRow = 0;
	/// <summary>
	/// Pending one-frame skip, kept so ChangeState can stop it.
	/// </summary>
	private Coroutine skipCoroutine;


	public override void InitController()
    {
        // Game-end handlers are added before the actions are initialised; the level-loaded handler
        // is added last and removes itself on its first call.
        Match3Logic.OnWinGame += Match3Logic_OnEndGame;
        Match3Logic.OnLoseGame += Match3Logic_OnEndGame;

        LogicData = new Dictionary<string, object>();

        foreach (AbstractAction action in actions)
        {
	        action.InitComponent();
        }

		Match3Logic.OnLevelLoaded += Match3Logic_OnLevelLoaded;
    }

    private void Match3Logic_OnLevelLoaded()
    {
	    Match3Logic.OnLevelLoaded -= Match3Logic_OnLevelLoaded;
		initAndReady = true;
	    NextAction();
    }


	public override void DestroyController()
	{
		Match3Logic.OnWinGame -= Match3Logic_OnEndGame;
        Match3Logic.OnLoseGame -= Match3Logic_OnEndGame;

        foreach (AbstractAction action in actions)
        {
	        action.DestroyComponent();
        }

       StopAllCoroutines();
    }

    public void NextAction()
    {
        currentActionIndex++;
        if (currentActionIndex >= actions.Count)
        {
            // Unlike ActionsGroup, the top-level list wraps to 0 and never finishes.
            currentActionIndex = 0;
        }

        // If the key check passes but the action is not IsInitiated, no coroutine or finish
        // handler is set up, and the cycle stays on that action until ChangeState moves it.
        if (CurrentAction != null &&
			(String.IsNullOrEmpty(CurrentAction.data.executeOnKey) || 
			 this.GetTemporalData(CurrentAction.data.executeOnKey, false)))
        {
            if (CurrentAction.data.executeAfterLoops > 0 && executedLoops >= CurrentAction.data.executeAfterLoops)
            {
                HandleOnFinishAction();
            }
            else if (CurrentAction != null  && CurrentAction.IsInitiated)
            {
        	    // A started action ends the skip streak.
        	    skippedInRow = 0;
        	    StartCoroutine(ExecuteNextAction());
            }
        }
        else if (++skippedInRow >= actions.Count) {
	        skippedInRow = 0;
	        skipCoroutine = StartCoroutine(SkipAfterFrame());
        }
        else {
	        HandleOnFinishAction();
        }
    }

    private IEnumerator SkipAfterFrame()
    {
        yield return null;
        // No check on where the cursor is now; ChangeState stops this coroutine through
        // skipCoroutine instead.
        HandleOnFinishAction();
    }

    private IEnumerator ExecuteNextAction(){

        // Polls CanExecute once per frame, then enters the action right away or after
        // enterAfterDelay seconds.
        while (!CurrentAction.CanExecute)
		{
			yield return null;
		}

		// Wait For Delay if any
		Action callback = delegate () {
            // Re-checked after the delay; the handler is attached before OnEnter so an action that
            // finishes inside OnEnter is still handled.
            if (CurrentAction != null)
            {
                CurrentAction.OnFinishAction += HandleOnFinishAction;
                CurrentAction.OnEnter();
            }
		};

		if (CurrentAction.data.enterAfterDelay > 0)
		{
			Singleton<RenneZoUtils>.Instance.DoAfterSeconds(CurrentAction.data.enterAfterDelay, callback);
		}
		else {
			callback();
		}
    }

    private void HandleOnFinishAction()
    {
          // this != null uses Unity's destroyed-object check, so a finish arriving after this
          // component is destroyed does nothing. Removing an action steps the cursor back so the
          // next advance lands on the action that moved into its place.
          if (this != null && CurrentAction != null)
            {
                CurrentAction.OnExit();

                CurrentAction.OnFinishAction -= HandleOnFinishAction;

                if(CurrentAction.data.destroyAfterExecute)
                {
                    CurrentAction.DestroyComponent();
                    actions.Remove(CurrentAction);
                    currentActionIndex--;
                }

                NextAction();
            }
    }


    private void Match3Logic_OnEndGame()
    {
        // Only sets the flag; the next Update destroys the GameObject.
        gameEnded = true;
    }


    public void Update()
    {
	    if(initAndReady)
	    {
		    if (gameEnded)
		    {
			    Destroy(gameObject);
		    }
		    else
		    {

			    // Pressing P jumps straight to the action named ReceiveHit.
			    if (Input.GetKeyUp(KeyCode.P))
			    {
				    ChangeState("ReceiveHit");
			    }

			    // OnUpdate runs whenever CanExecute holds, including while the action is still
			    // waiting out its enter delay.
			    if (CurrentAction != null && CurrentAction.CanExecute)
			    {
				    CurrentAction.OnUpdate();
			    }
		    }
	    }
    }


    #endregion

    #region SERIALIZATION CLASS
    /// <summary>
    /// Produces a JSON array of one-entry objects, each keyed by the action class name that the
    /// action's Serialize writes, and logs it.
    /// </summary>
    public string Serialize()
    {
        List<Dictionary<string, object>> actionsSerialized = new List<Dictionary<string, object>>();


        foreach (AbstractAction action in actions)
        {
            actionsSerialized.Add(action.Serialize());
        }

        string json = JsonWriter.Serialize(actionsSerialized);
        Debug.Log("---     CUSTOM     ---------------------------------------------------------");
        Debug.Log(json);
        Debug.Log("----------------------------------------------------------------------------");
        return json;
    }
    /// <summary>
    /// Replaces the list with new child GameObjects; each key must resolve as a type name through
    /// Type.GetType. The new actions are not initialised here.
    /// </summary>
    public void Deserialize(string json)
    {
        Dictionary<string, object>[] series = (Dictionary<string, object>[])JsonReader.Deserialize(json);

        if (series != null)
        {
            actions = new List<AbstractAction>();
            foreach (var actionData in series)
            {
                List<KeyValuePair<string, object>> dataList = actionData.ToList();

                foreach (KeyValuePair<string, object> key_value in dataList)
                {
                    Type type = Type.GetType(key_value.Key);

                    var actionObj = new GameObject(key_value.Key);
                    AbstractAction action = (AbstractAction)actionObj.AddComponent(type);
                    action.Deserialize(key_value.Value);
                    action.transform.parent = transform;

                    actions.Add(action);
                }
            }
        }
    }
    #endregion

    #region LOGIC DATA METHODS

    /// <summary>
    /// Inserts or overwrites a value; LogicData must already exist.
    /// </summary>
    public void SetTemporalData(string key, object value)
    {
        if (LogicData.ContainsKey(key))
        {
            LogicData[key] = value;
        }
        else {
            LogicData.Add(key, value);
        }
    }


    /// <summary>
    /// Returns null both for a missing key and for a stored null.
    /// </summary>
    public object GetTemporalData(string key)
    {
        object value = null;
        if (LogicData.ContainsKey(key))
        {
            value = LogicData[key];
        }

        return value;
    }

    /// <summary>
    /// Returns the supplied default for a missing key or a stored null; a stored value of another
    /// type throws InvalidCastException. A key holding true read as bool gives true; a missing key
    /// read with default false gives false.
    /// </summary>
    public T GetTemporalData<T>(string key, T value)
    {
        T returnValue = value;
        if (LogicData.ContainsKey(key))
        {
            var validateValue = LogicData[key];
            if (validateValue != null)
            {
                returnValue = (T)validateValue;
            }
        }

        return returnValue;
    }
    #endregion



    #region OTHER METHODS

    public void ChangeState(string stateName)
    {

        // Same jump as the group version: leave the current action, adjust the target index for a
        // removal, and advance onto the target.
        for (int i = 0; i < actions.Count; i++)
        {
            AbstractAction actionToChange = actions[i];
            if (actionToChange != null && actionToChange.data.actionName.Equals(stateName) && CurrentAction != null)
            {
                CurrentAction.OnExit();
                CurrentAction.OnFinishAction -= HandleOnFinishAction;
                CurrentAction.ForcedStateExit();

                if (CurrentAction.data.destroyAfterExecute)
                {
                    if (currentActionIndex < i) i--;
                    CurrentAction.DestroyComponent();
                    actions.Remove(CurrentAction);
                    currentActionIndex--;
                }

                // One before the target so NextAction's increment lands on it.
                currentActionIndex = i - 1;
                // Stops a pending one-frame skip so it cannot advance past the new state.
                if (skipCoroutine != null) StopCoroutine(skipCoroutine);

                NextAction();
                // The action now at the cursor gets ForcedStateEnter; if the target was gated,
                // NextAction may already have moved to a later action.
                CurrentAction.ForcedStateEnter();
            }
        }
    }
    #endregion
}
