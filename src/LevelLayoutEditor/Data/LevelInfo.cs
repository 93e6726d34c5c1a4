using System;
using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;

namespace LevelLayoutEditor.Data {

	[System.Serializable]
	public sealed class LevelInfo {

		public List<BoardInfo> boards;

		/// <summary>
		/// Any exception from parsing is logged, and null is returned.
		/// </summary>
		public static LevelInfo CreateLevelFromString(string _data) {
			try {
				return JsonFx.Json.JsonReader.Deserialize<LevelInfo>(_data);
			} catch (System.Exception _e) {
				UnityEngine.Debug.LogError(string.Format("[LevelInfo] - CreateLevelFromString: {0}", _e.Message));
				return null;
			}
		}

		/**
		 * Get the list of prefabs required by this level. The returned array can be empty.
		 * return The array of strings, that might be empty, that contains the names of the prefabs used and supported for this level.
		 */
		public string[] GetRequiredPrefabs(){
			// Names are kept in first-seen order. A List is used for the duplicate check, so each
			// lookup scans the whole list.
			List<string> consumed = new List<string>(); // List of prefabs included already.
			
			// boards must not be null; an empty list gives an empty array.
			foreach ( BoardInfo boardInfo in boards ) {
				// For each board piece:
				foreach ( string prefabName in boardInfo.BoardPiecePrefabNames ) {
					if (string.IsNullOrEmpty(prefabName))
						continue;
					if (!consumed.Contains(prefabName)) {
						consumed.Add(prefabName);
					}
				}
				// For each tile piece:
				foreach ( string prefabName in boardInfo.TilePrefabNames ) {
					// Names containing these markers are filtered out and never loaded as prefabs.
					if (string.IsNullOrEmpty(prefabName) || prefabName.Contains("SWTile_Random") || prefabName.Contains("SWTile_Empty"))
						continue;
					if (!consumed.Contains(prefabName)) {
						consumed.Add(prefabName);
					}
				}
			}
			
			return consumed.ToArray();
		}

		/**
		 * Create a GameObject to represent this level configuration.
		 * @param _levelName The name given to the root GO.
		 * @param _prefabs This is the map of tiles and board pieces prefabs that are used for this level configuration. The key is the prefab name.
		 * @return The GO that represents this level. This is the root GO.
		 */
		public UnityEngine.GameObject ToGameObject (string _levelName, Dictionary<string, UnityEngine.GameObject> _prefabs){

			// The object created here is left in the scene when a later step returns null.
			UnityEngine.GameObject retVal = new UnityEngine.GameObject(_levelName);
			
			if ( retVal == null ) {
				UnityEngine.Debug.LogError(string.Format("[LevelInfo] - ToGameObject: Unable to create the Root GO for level {0}", _levelName));
				return null;
			}
			
			MultiBoardLevel multiLevel = retVal.AddComponent<MultiBoardLevel>();
			
			if ( multiLevel == null ) {
				UnityEngine.Debug.LogError(string.Format("[LLevelInfo] - ToGameObject: Unable to add the MultiBoardLevel component for level {0}", _levelName));
				return null;
			}
			
			List<Board> boardScripts = new List<Board>();
			foreach (BoardInfo boardInfo in this.boards) {
				// The running board count is passed in as each board's index, so boards are
				// numbered in list order from 0.
				UnityEngine.GameObject gameObject = boardInfo.ToGameObject(boardScripts.Count, retVal.transform, _prefabs);
                Board boardScript = gameObject.GetComponent<Board>();
				if (boardScript == null) {
					return null;
				} else {
					boardScripts.Add(boardScript);
				}
			}
			multiLevel.boards = boardScripts.ToArray();
			// The root takes the first board's layer only when there is more than one board.
			if (multiLevel.boards.Length > 1)
				retVal.layer = multiLevel.boards[0].gameObject.layer;
			return retVal;
		}
	}
}
