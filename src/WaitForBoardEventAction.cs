/*
 * Counts a chosen board event and finishes once it has happened number times, while a UI counter
 * that follows the character shows how many remain. InitComponent subscribes to the game-start or
 * new-move event according to eventType, and DestroyComponent removes the handler for the same
 * type, so eventType must not change in between. The counter is created when the game UI reports
 * it is initialized and starts faded out. It is shown on every entry after the first, and faded
 * and blocked on exit.
 */
using System;
using System.Collections.Generic;
using ObnoNex.Game.Match3Engine.GameFlow;
using ObnoNex.UI;
using ObnoNex.Utils;
using UnityEngine;

public class WaitForBoardEventAction : AbstractAction
{
	private bool eventTriggered;

	/// <summary>
	/// Events counted toward number; reset to 0 when the action finishes.
	/// </summary>
	private int localIterations;

	/// <summary>
	/// Null until the UI-initialized event arrives; every counter update checks for null first.
	/// </summary>
	private UICounter uiCounter;

	public WaitForBoardEventAction.WaitForBoardEventActionData editorData = new WaitForBoardEventAction.WaitForBoardEventActionData();

	/// <summary>
	/// Keeps the counter hidden on the first entry only.
	/// </summary>
	private bool firstExecute = true;

	protected WaitForBoardEventAction.WaitForBoardEventActionData Data
	{
		get
		{
			return (WaitForBoardEventAction.WaitForBoardEventActionData)this.data;
		}
	}

	public override void InitComponent()
	{
		base.InitComponent();
		GameUiController.OnSWUiInitialized += this.OnSWUiInitialized;
		// Reads the running data, so InitData must run before InitComponent. Event types other
		// than these two subscribe to nothing.
		switch (this.Data.eventType)
		{
		case AbstractAction.AbstractActionData.BoardEvents.OnGameStarted:
			Match3Logic.OnStartGame += this.Match3Logic_OnStartGame;
			break;

		case AbstractAction.AbstractActionData.BoardEvents.OnNewMove:
			Match3TurnDirector.OnNewMove += this.Match3TurnDirector_OnNewMove;
			break;
		}
	}

	public override void DestroyComponent()
	{
		base.DestroyComponent();
		GameUiController.OnSWUiInitialized -= this.OnSWUiInitialized;
		switch (this.Data.eventType)
		{
		case AbstractAction.AbstractActionData.BoardEvents.OnGameStarted:
			Match3Logic.OnStartGame -= this.Match3Logic_OnStartGame;
			break;

		case AbstractAction.AbstractActionData.BoardEvents.OnNewMove:
			Match3TurnDirector.OnNewMove -= this.Match3TurnDirector_OnNewMove;
			break;
		}
	}

	public void SetCurrentTurns(int turns)
	{
		// Converts turns remaining into a count of events done. With number 5, turns 2 gives 3 and
		// the counter shows 2; turns above 5 clamps the count to 0, so the counter shows 5.
		this.localIterations = Mathf.Clamp(this.Data.number - turns, 0, this.Data.number);
		this.UpdateUICounter();
	}

	public override void InitData()
	{
		this.data = new WaitForBoardEventAction.WaitForBoardEventActionData(this.editorData);
	}

	public override void OnEnter()
	{
		base.OnEnter();
		if (!this.firstExecute)
		{
			if (this.uiCounter != null)
			{
				this.uiCounter.SetVisible(true);
			}
			this.BlockUI(false);
		}
		this.firstExecute = false;
	}

	public override void OnUpdate()
	{
		base.OnUpdate();
	}

	public override void OnExit()
	{
		base.OnExit();
		this.BlockUI(true);
	}

	private void ManageEvent(AbstractAction.AbstractActionData.BoardEvents eventType)
	{
		// Outside execution the event is only logged and not counted.
		if (base.CanExecute)
		{
			this.localIterations++;
			// With number 3, the third event brings the count to 3: it resets the count, the
			// counter shows 3 again, and the action finishes. A number of 0 or less finishes on
			// every event.
			if (this.Data.number <= this.localIterations)
			{
				this.localIterations = 0;
				this.UpdateUICounter(0, this.Data.number);
				base.RaiseOnFinishAction();
			}
			this.UpdateUICounter();
		}
		else
		{
			Debug.Log("NEW MOVE WITHOUT CAN EXECUTE (NOT PLAYING IN THIS MOMENT)");
		}
	}

	private void Match3Logic_OnStartGame(int obj)
	{
		this.ManageEvent(AbstractAction.AbstractActionData.BoardEvents.OnGameStarted);
	}

	private void Match3TurnDirector_OnNewMove(AbstractTile arg1, AbstractTile arg2)
	{
		this.ManageEvent(AbstractAction.AbstractActionData.BoardEvents.OnNewMove);
	}

	public override Dictionary<string, object> Serialize()
	{
		return new Dictionary<string, object>
		{
			{
				base.GetType().Name,
				this.Data.Serialize()
			}
		};
	}

	public override void Deserialize(object jsonData)
	{
		this.editorData = new WaitForBoardEventAction.WaitForBoardEventActionData();
		this.editorData.Deserialize(jsonData);
	}

	private void OnSWUiInitialized()
	{
		this.CreateUIPanel();
	}

	private void CreateUIPanel()
	{
		// An empty uiPrefab falls back to defaultUI; either one is a Resources path.
		string path = (!string.IsNullOrEmpty(this.Data.uiPrefab)) ? this.Data.uiPrefab : this.Data.defaultUI;
		this.uiCounter = ElmeNex.Core.Utils.Singleton<SWGame>.Instance.UI.CreateNewUICounter(Resources.Load<UICounter>(path));
		this.uiCounter.SetTransformToFollow(this.Character.Animator.UITransform);
		this.uiCounter.SetImage(null);
		// Starts faded out until OnEnter shows it on a later entry.
		this.uiCounter.FadeOut();
		this.UpdateUICounter();
	}

	private void UpdateUICounter()
	{
		this.UpdateUICounter(this.localIterations, this.Data.number);
	}

	private void UpdateUICounter(int current, int number)
	{
		if (this.uiCounter != null)
		{
			// Shows the remaining events, number minus current.
			this.uiCounter.SetText(string.Format("{0}", number - current));
		}
	}

	private void BlockUI(bool val)
	{
		if (this.uiCounter != null)
		{
			if (val)
			{
				this.uiCounter.FadeOut();
			}
			else
			{
				this.uiCounter.FadeIn();
			}
			this.uiCounter.Block(val);
			this.UpdateUICounter();
		}
	}

	[Serializable]
	public class WaitForBoardEventActionData : AbstractAction.AbstractActionData
	{
		public AbstractAction.AbstractActionData.BoardEvents eventType;

		public string defaultUI = "UICounter";

		public int number = 1;

		public string uiPrefab = "UICounter";

		public WaitForBoardEventActionData(WaitForBoardEventAction.WaitForBoardEventActionData other) : base(other)
		{
			this.eventType = other.eventType;
			this.number = other.number;
			this.uiPrefab = other.uiPrefab;
		}

		public WaitForBoardEventActionData() : base()
		{
			this.eventType = AbstractAction.AbstractActionData.BoardEvents.None;
			this.number = 1;
			// uiPrefab starts as defaultUI so a new data object loads the default counter.
			this.uiPrefab = this.defaultUI;
		}

		public override void InitFlags()
		{
			base.InitFlags();
			this.showInLevelEditor = true;
		}

		public override Dictionary<string, object> Serialize()
		{
			Dictionary<string, object> dictionary = base.Serialize();
			dictionary.Add("eventType", (int)this.eventType);
			dictionary.Add("number", this.number);
			dictionary.Add("uiPrefab", this.uiPrefab);
			return dictionary;
		}

		public override void Deserialize(object jsonData)
		{
			base.Deserialize(jsonData);
			Dictionary<string, object> jsonDictionary = (Dictionary<string, object>)jsonData;
			this.eventType = (AbstractAction.AbstractActionData.BoardEvents)RenneZoUtils.TryGetValue<int>(jsonDictionary, "eventType", 0);
			this.number = RenneZoUtils.TryGetValue<int>(jsonDictionary, "number", 0);
			// A missing uiPrefab falls back to defaultUI, while a missing number reads as 0.
			this.uiPrefab = RenneZoUtils.TryGetValue<string>(jsonDictionary, "uiPrefab", this.defaultUI);
		}
	}
}
