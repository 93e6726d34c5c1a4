/*
 * Walks a configured list of board positions, one step each time the action is entered, and
 * publishes the step as temporal data that move actions read. Each entry advances the index,
 * writes the previous, current and next positions under shared keys, and finishes at once. With
 * loop the index wraps to 0, and when random is set the list is reshuffled at each wrap. Without
 * loop, stepping past the end writes the last position as previous and the (-1,-1) marker as
 * current. InitComponent also stores the whole list under the path key.
 */
using System.Collections.Generic;
using UnityEngine;
using ObnoNex.Utils;

public class SelectBoardPieceAction : AbstractAction {

	#region Getters
	protected SelectBoardPieceActionData Data {
		get{
			return (SelectBoardPieceActionData) data;
		}
	}
	#endregion

	//Variables
	#region Override
	public SelectBoardPieceActionData editorData = new SelectBoardPieceActionData();
	#endregion

	/// <summary>
	/// -1 means "before the first step", so the first entry selects index 0. When random is set,
	/// that also reshuffles the list that InitData already shuffled.
	/// </summary>
	protected int currentPositionIndex = -1;

	public override void InitData () {
		data = new SelectBoardPieceActionData (editorData);
		GeneratePositionList ();
	}

	public override void InitComponent () {
		base.InitComponent();
		SetTemporalData (AbstractAction.boardPathKey, Data.positionsOnBoard);
	}

	public override void OnEnter () {
		base.OnEnter();
		SelectNext ();

		RaiseOnFinishAction();
	}

	public override Dictionary<string, object> Serialize () {
		return new Dictionary<string, object> () {
			{GetType ().Name, Data.Serialize ()}
		};
	}

	public override void Deserialize (object jsonData) {
		editorData = new SelectBoardPieceActionData ();
		editorData.Deserialize (jsonData);
	}

	private Vector2 GetBoardPieceInList(int index){

		Vector2 boardPos = new Vector2 (-1f, -1f);
		// Check if the path has anything, else we inmediately finish action with no effect
		if (Data.positionsOnBoard != null && Data.positionsOnBoard.Count > 0 && index >= 0 && index < Data.positionsOnBoard.Count) {
			boardPos = Data.positionsOnBoard [index];
		}
		return boardPos;
	}

	private void GeneratePositionList(){
		if (Data.random) {
			Data.positionsOnBoard.Shuffle ();
		}
	}

	private bool SelectNext () {
		bool success = true;

		currentPositionIndex = GetNextIndex (currentPositionIndex);

		// Index 0 is reached on the first entry and on each loop wrap.
		if (currentPositionIndex == 0) {
			GeneratePositionList ();
		}else if (currentPositionIndex == -1) {
			success = false;
		}

		if (success) {
			// The previous position is written only when a current one already exists, so on the
			// first entry it keeps whatever value it had.
			object currentPos = GetTemporalData (AbstractAction.boardPieceKey);

			if (currentPos != null) {
				Vector2 oldBoardPos = (Vector2)currentPos;
				SetTemporalData (AbstractAction.prevBoardPieceKey, oldBoardPos);
			}

			Vector2 boardPiecePos = GetBoardPieceInList (currentPositionIndex);
			SetTemporalData (AbstractAction.boardPieceKey, boardPiecePos);

			// At the last index without loop the next index is -1, so the next position is the
			// marker; with loop it is element 0.
			Vector2 nextBoardPiecePos = GetBoardPieceInList(GetNextIndex(currentPositionIndex));
			SetTemporalData (AbstractAction.nextBoardPieceKey, nextBoardPiecePos);

		} else {
			// For an empty list Count - 1 is -1, so the previous position also becomes the marker.
			Vector2 boardPos = GetBoardPieceInList (Data.positionsOnBoard.Count - 1);
			SetTemporalData (AbstractAction.prevBoardPieceKey, boardPos);
			SetTemporalData (AbstractAction.boardPieceKey, new Vector2 (-1f, -1f));
		}

		return success;
	}

	private int GetNextIndex(int currentIndex){
		currentIndex++;
		// For a 3-element list, index 2 steps to 3, which becomes 0 with loop and -1 without.
		if (currentIndex >= Data.positionsOnBoard.Count) {
			if (Data.loop) {
				currentIndex = 0;
			} else {
				currentIndex = -1;
			}
		}

		return currentIndex;
	}

	//Nested Classes
	#region NestedClasses
	[System.Serializable]
	public class SelectBoardPieceActionData : AbstractActionData {
		public bool loop = false;
		public bool random = false;
		public List<Vector2> positionsOnBoard;

		public SelectBoardPieceActionData (SelectBoardPieceActionData other) : base(other) {
			if (other.positionsOnBoard != null) {
				positionsOnBoard = new List<Vector2> (other.positionsOnBoard);
			} else {
				positionsOnBoard = new List<Vector2> ();
			}
			loop = other.loop;
			random = other.random;
		}

		public SelectBoardPieceActionData () : base() {
			positionsOnBoard = new List<Vector2> ();
			loop = false;
			random = false;
		}

		public override void InitFlags () {
			base.InitFlags ();

			showInLevelEditor = true;
		}

		public override Dictionary<string, object> Serialize () {
			Dictionary<string, object> data = base.Serialize ();
			data.Add ("loop", loop);
			data.Add ("random", random);

			List<Vector2SerializeData> pos = new List<Vector2SerializeData> ();
			foreach (Vector2 p in positionsOnBoard) {
				pos.Add (new Vector2SerializeData (p));
			}

			// An empty list is written as a single (0,0) entry, and deserializing that gives back
			// one position at (0,0).
			if (pos.Count == 0) {
				pos.Add(new Vector2SerializeData (0, 0));
			}

			data.Add ("positionsOnBoard", pos);

			return data;
		}

		public override void Deserialize (object jsonData) {
			base.Deserialize (jsonData);

			Dictionary<string, object> data = (Dictionary<string, object>) jsonData;
			loop = data.TryGetValue<bool> ("loop", false);
			random = data.TryGetValue<bool> ("random", false);

			// Two shapes are accepted: an array of dictionaries with x and y keys, or the List of
			// Vector2SerializeData that Serialize produces.
			object[] pos = data["positionsOnBoard"] as object[];

			if (pos != null && pos.Length > 0) {
				Dictionary<string, object>[] positions = (Dictionary<string, object>[]) data["positionsOnBoard"];
				if(positions!=null){
					foreach (Dictionary<string, object> p in positions) {
						// Missing x or y read as 1. Positions are appended to the list the
						// parameterless constructor created.
						int x = p.TryGetValue("x", (int)1);
						int y = p.TryGetValue("y", (int)1);
						positionsOnBoard.Add(new Vector2(x,y));
					}
				}
			} else {
				List<Vector2SerializeData> positions = (List<Vector2SerializeData>)data["positionsOnBoard"];
				if (positions != null) {
					foreach (Vector2SerializeData p in positions) {
						positionsOnBoard.Add(new Vector2(p.x,p.y));
					}
				}
			}
		}
	}
	#endregion
}
