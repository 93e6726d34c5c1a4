/*
 * Waits until the match-3 board has been shown. On the next update it picks a board size, stores
 * it in the action's temporal data under the shared size key, and finishes. The board-shown
 * handler only sets a flag and OnUpdate does the work, so the value is written no earlier than the
 * frame after the event. The size rule comes from the nested data class: Deserialize loads it into
 * editorData and InitData copies it into the running data.
 */
using System;
using System.Collections.Generic;
using ObnoNex.Game.Match3Engine.GameFlow;
using ObnoNex.Utils;
using UnityEngine;

public class SelectSizeOnBoardAction : AbstractAction
{
	/// <summary>
	/// Set by the board-shown event and never cleared, so if the action runs again later it
	/// finishes on its first update without waiting.
	/// </summary>
	private bool boardInitied;

	public SelectSizeOnBoardAction.SelectSizeOnBoardActionData editorData = new SelectSizeOnBoardAction.SelectSizeOnBoardActionData();

	protected SelectSizeOnBoardAction.SelectSizeOnBoardActionData Data
	{
		get
		{
			return (SelectSizeOnBoardAction.SelectSizeOnBoardActionData)this.data;
		}
	}

	public override void InitData()
	{
		// Copies editorData, so values loaded by Deserialize reach the running action only if
		// InitData runs after Deserialize.
		this.data = new SelectSizeOnBoardAction.SelectSizeOnBoardActionData(this.editorData);
	}

	public override void InitComponent()
	{
		base.InitComponent();
		Match3Logic.OnShowBoard += this.Match3Logic_OnShowBoard;
	}

	public override void DestroyComponent()
	{
		base.DestroyComponent();
		Match3Logic.OnShowBoard -= this.Match3Logic_OnShowBoard;
	}

	public override void OnEnter()
	{
		base.OnEnter();
	}

	public override void OnUpdate()
	{
		base.OnUpdate();
		if (this.boardInitied)
		{
			this.SetSizeOnTemporalData();
			base.RaiseOnFinishAction();
		}
	}

	public override Dictionary<string, object> Serialize()
	{
		// The data is nested under the concrete class name, so each action type's entry is keyed
		// by its own name.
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
		this.editorData = new SelectSizeOnBoardAction.SelectSizeOnBoardActionData();
		this.editorData.Deserialize(jsonData);
	}

	private void Match3Logic_OnShowBoard(float obj1, float obj2)
	{
		this.boardInitied = true;
	}

	private void SetSizeOnTemporalData()
	{
		// Stays (1,1) when type matches none of the three cases, for example an out-of-range
		// integer read by Deserialize. BoardSize gives (numColumns, numRows), so a board of 8
		// columns and 9 rows yields (8,9).
		Vector2 value = new Vector2(1f, 1f);
		SelectSizeOnBoardAction.SelectSizeOnBoardActionData.SelectTypes type = this.Data.type;
		if (type != SelectSizeOnBoardAction.SelectSizeOnBoardActionData.SelectTypes.BoardSize)
		{
			if (type != SelectSizeOnBoardAction.SelectSizeOnBoardActionData.SelectTypes.CharacterSize)
			{
				if (type == SelectSizeOnBoardAction.SelectSizeOnBoardActionData.SelectTypes.SpecificSize)
				{
					value = new Vector2((float)this.Data.xSize, (float)this.Data.ySize);
				}
			}
			else
			{
				value = this.Character.Animator.sizeOnBoard;
			}
		}
		else
		{
			BoardData boardData = ElmeNex.Core.Utils.Singleton<Match3Manager>.Instance.boardData;
			value = new Vector2((float)boardData.numColumns, (float)boardData.numRows);
		}
		this.SetTemporalData(AbstractAction.sizeOnBoardKey, value);
	}

	[Serializable]
	public class SelectSizeOnBoardActionData : AbstractAction.AbstractActionData
	{
		public SelectSizeOnBoardAction.SelectSizeOnBoardActionData.SelectTypes type;

		public int xSize;

		public int ySize;

		/// <summary>
		/// Copies each field, so the running data can change without touching the editor's
		/// instance.
		/// </summary>
		public SelectSizeOnBoardActionData(SelectSizeOnBoardAction.SelectSizeOnBoardActionData other) : base(other)
		{
			this.type = other.type;
			this.xSize = other.xSize;
			this.ySize = other.ySize;
		}

		public SelectSizeOnBoardActionData() : base()
		{
			this.type = SelectSizeOnBoardAction.SelectSizeOnBoardActionData.SelectTypes.BoardSize;
			this.xSize = 0;
			this.ySize = 0;
		}

		public override Dictionary<string, object> Serialize()
		{
			Dictionary<string, object> dictionary = base.Serialize();
			dictionary.Add("type", (int)this.type);
			dictionary.Add("xSize", this.xSize);
			dictionary.Add("ySize", this.ySize);
			return dictionary;
		}

		public override void Deserialize(object jsonData)
		{
			base.Deserialize(jsonData);
			Dictionary<string, object> jsonDictionary = (Dictionary<string, object>)jsonData;
			// A missing key reads as 0, which is BoardSize, and missing sizes read as 0.
			this.type = (SelectSizeOnBoardAction.SelectSizeOnBoardActionData.SelectTypes)RenneZoUtils.TryGetValue<int>(jsonDictionary, "type", 0);
			this.xSize = RenneZoUtils.TryGetValue<int>(jsonDictionary, "xSize", 0);
			this.ySize = RenneZoUtils.TryGetValue<int>(jsonDictionary, "ySize", 0);
		}

		public enum SelectTypes
		{
			BoardSize,
			CharacterSize,
			SpecificSize
		}
	}
}
