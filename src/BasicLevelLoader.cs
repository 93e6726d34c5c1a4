/*
 * Supplies the level for the loader. It finds a MultiBoardLevel in the scene, or instantiates one
 * from Resources under the manager's board container. It then appends each child that holds a
 * Board to logic.multiLevels with a position index, and moves the first listed board to the local
 * origin.
 */
using System.Collections;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using UnityEngine;

public class BasicLevelLoader : AbstractMatch3Loader {

	public override IEnumerator LoadLevel ()
	{
		yield return null;

		MultiBoardLevel level = (MultiBoardLevel)FindObjectOfType (typeof(MultiBoardLevel));

		if (level == null) {
			GameObject levelGO = Instantiate(Resources.Load ("Level/Level_example") as GameObject) as GameObject;
			level = levelGO.GetComponent<MultiBoardLevel> ();
			level.transform.parent = Match3Manager.Instance.boardVisualContainer;
			level.transform.localPosition = Vector3.zero;
		}

		Board board = null;

		GameObject tempLevelGo = null;
		if (level != null) {
			int i = 0;
			for(int j = 0; j< level.transform.childCount; j++){
				tempLevelGo = level.transform.GetChild(j).gameObject;
				if (tempLevelGo != null) {
					board = tempLevelGo.GetComponent<Board> ();
					if (board != null) {
						// i counts only children that have a Board, so children [Board, plain,
						// Board] get positions 0 and 1.
						board.levelPosition = i;

						i++;
						Match3Manager.Instance.logic.multiLevels.Add (tempLevelGo);
					}
				}
			}
		}

		// Normally the first board in the list will be the default and only board active (Boards[0])
		if (Match3Manager.Instance.logic.multiLevels != null && Match3Manager.Instance.logic.multiLevels.Count>0) {
			GameObject boardGO = Match3Manager.Instance.logic.multiLevels[0] as GameObject;
			boardGO.transform.localPosition = Vector3.zero;
		}


	}
}
