/*
 * Collects Board components from the game objects in Match3Manager's logic.multiLevels and
 * switches which one is active. LoadLevelFromBlackboard waits for the subclass's LoadLevel
 * coroutine, gathers the boards, then activates the first one and raises OnActiveBoardChange.
 * SetCurrentBoard shows only the chosen board, and GetNextLevel steps through the list, wrapping
 * back to the start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public abstract class AbstractMatch3Loader : MonoBehaviour {

	[Header("Board Data")]
	public Board ActiveBoard;

	List<Board> boards;

	public static Action<Board> OnActiveBoardChange;

	private void Awake ()
	{
		if (boards == null) {
			InitBoards ();
		}
	}

	void InitBoards(){
		boards = new List<Board> ();
	}

	public abstract IEnumerator LoadLevel ();

	public bool centerToPosition = true;

	public IEnumerator LoadLevelFromBlackboard(){

		yield return StartCoroutine (LoadLevel ());
		ConvertGameObjectsToLevel (Match3Manager.Instance.logic.multiLevels);

		if(boards != null && boards.Count > 0)
			SetCurrentBoard (boards [0], true);

	}

	/// <summary>
	/// Expects at least one board, since it reads boards[0]. Every board after the first is enabled
	/// and has its renderer set up, but only the first is fully initialized.
	/// </summary>
	public void InitializeAllAvailableBoards(){
		int i = 0;
		foreach (Board b in boards) {
			if (i > 0) {
				b.gameObject.SetActive (true);
				b.boardRenderer.InitializeBoardRenderer ();
			}
			i++;
		}
		Board mainBoard = boards[0];
		mainBoard.gameObject.SetActive (true);
		mainBoard.boardRenderer.InitializeBoardRenderer ();
		mainBoard.Initialize ();

		mainBoard.LockBoardCamera ();
		if (!centerToPosition) {
			mainBoard.transform.localPosition = new Vector3 (1000, 1000, 1000);
		}
		mainBoard.LaunchBoardAudios ();
	}

	public Board GetNextLevel(){
		return GetNextLevelInLevelList ();
	}

	public void SetCurrentBoard(Board board, bool launchEvent = false){
		ActiveBoard = board;
		foreach (Board b in boards) {
			b.gameObject.SetActive (b == board);
		}
		if (OnActiveBoardChange != null && launchEvent)
			OnActiveBoardChange (ActiveBoard);
	}

	/// <summary>
	/// With three boards and the active one at index 2, i wraps to 0. If ActiveBoard is not in the
	/// list, nothing changes and ActiveBoard is returned as it is.
	/// </summary>
	Board GetNextLevelInLevelList(){
		int i = 0;
		Board newBoard = null;
		foreach(Board board in boards){
			if(board == ActiveBoard){
				if(i+1<boards.Count)
					i++;
				else
					i = 0;
				newBoard = boards [i];
				break;
			}
			i++;
		}

		if (newBoard != null) {
			SetCurrentBoard (newBoard, true);
		}
		return ActiveBoard;
	}

	void ConvertGameObjectsToLevel(List<GameObject> goLevels){
		if (boards == null) {
			InitBoards ();
		}
		Board b = null;
		foreach (GameObject goLevel in goLevels) {
			b = goLevel.GetComponent<Board> ();
			// The Contains check keeps a board from being added twice when levels are loaded more
			// than once.
			if (b != null && b.gameObject != null && !boards.Contains(b))
				boards.Add (b);
		}
	}
}
