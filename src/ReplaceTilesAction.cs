/*
 * Replaces every tile in a rectangular area around a stored board position with a configured tile
 * type, repeated for a set number of waves. OnEnter chooses the position key (keyForManageData
 * when set, otherwise the shared board-piece key) and the area size: 1x1 when forced, otherwise
 * the stored size or the Animator's sizeOnBoard. It then starts a coroutine. Each wave waits
 * delayBetweenRows, destroys at most one cage panel that covers an affected piece, and spawns the
 * new tile before destroying the old one. The action finishes after the last wave, or at once when
 * no position is stored.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using ObnoNex.Utils;

public class ReplaceTilesAction : AbstractAction {
	protected ReplaceTilesActionData Data {
		get {
			return (ReplaceTilesActionData) data;
		}
	}
	//Variables
	#region Override
	public ReplaceTilesActionData editorData = new ReplaceTilesActionData();
	#endregion

	public override void InitData () {
		data = new ReplaceTilesActionData (editorData);
	}

	public override void InitComponent() {
		base.InitComponent ();
	}

	public override void OnEnter () {
		base.OnEnter();
		string selectBPKey = string.IsNullOrEmpty(Data.keyForManageData) ? AbstractAction.boardPieceKey : Data.keyForManageData;
		object posData = GetTemporalData(selectBPKey);

		// A missing entry becomes the (-1,-1) marker, which makes the action finish below without
		// replacing anything.
		Vector2 boardPos = posData != null ? (Vector2) posData : new Vector2(-1f, -1f);
		Vector2 size = new Vector2 (1, 1);

		// forceSizeOne skips both the stored size and the Animator's size, so only the single cell
		// at boardPos is replaced.
		if (!Data.forceSizeOne) {
			object sizeData = GetTemporalData(AbstractAction.sizeOnBoardKey);
			size = sizeData != null ? (Vector2) sizeData : Character.Animator.sizeOnBoard;
		}

		if (!boardPos.Equals(new Vector2(-1f, -1f))) {
			Debug.Log("REPLACING TILE --> boardPiece: "+boardPos.ToString());

			ReplaceTile(boardPos,size);
		}
		else {
			RaiseOnFinishAction();
		}
	}

	public override Dictionary<string, object> Serialize () {
		return new Dictionary<string, object> () {
			{GetType ().Name, Data.Serialize ()}
		};
	}

	public override void Deserialize (object jsonData) {
		editorData = new ReplaceTilesActionData ();
		editorData.Deserialize (jsonData);
	}

	void ReplaceTile(Vector2 boardPos, Vector2 size){
		StartCoroutine (DoWaveDestroy (boardPos, size));
	}

	IEnumerator DoWaveDestroy(Vector2 boardPos, Vector2 size) {
		// Waves run one after another; the finish event is raised once, after the last wave.
		for (int i = 0; i < Data.waves; i++) {
			// Yielding the nested coroutine waits until that wave is fully done before the next
			// one starts. With waves 0 the finish is raised without replacing anything.
			yield return StartCoroutine(ReplaceTilesAsync(boardPos, size));
		}
		RaiseOnFinishAction ();
	}

	IEnumerator ReplaceTilesAsync(Vector2 boardPos, Vector2 size) {
		BoardData board = Match3Manager.Instance.boardData;
		// The affected pieces are gathered before the delay, so the same set is used after the
		// wait.
		List<AbstractBoardPiece> affectedPieces = RenneZoUtils.Instance.GetBoardPieces (boardPos, size);
		yield return new WaitForSeconds (Data.delayBetweenRows);

		List<CagePanel> cagePanels = CagePanel.allCagePanels;
		// found breaks both loops, so each wave destroys only the first panel, in allCagePanels
		// order, that covers any affected piece.
		bool found = false;
		foreach (CagePanel panel in cagePanels) {
			foreach (AbstractBoardPiece piece in panel.coveredPieces) {
				if (affectedPieces.Contains (piece)) {
					panel.DestroyCagePanel ();
					found = true;
					break;
				}
			}
			if (found) {
				break;
			}
		}

		foreach (AbstractBoardPiece piece in affectedPieces) {
			// Calls the per-piece overload; null pieces and pieces without a tile are skipped
			// there.
			ReplaceTile (piece);
		}
	}

	void ReplaceTile(AbstractBoardPiece piece) {
		if (piece != null) {
			AbstractTile tile = piece.Tile;

			if (tile != null) {
				Match3Manager.Instance.hintsController.StopHintTiles (this, false);
				// The new tile is spawned at the piece's position first, and then the old tile
				// object, still held in tile, is destroyed.
				Match3Manager.Instance.ActiveBoard.boardRenderer.SpawnSpecificTileAt(piece.BoardPosition, Data.tileType.tileType, Data.tileType.tileColor, false);
				tile.DestroyGameObject();
			}
		}
	}

	//Nested Classes
	#region NestedClasses
	[System.Serializable]
	public class ReplaceTilesActionData : AbstractAction.AbstractActionData {
		public bool forceSizeOne = false;
		public TileSpawnInfo tileType = new TileSpawnInfo();
		public int waves = 1;
		public float layersToDestroy = 1f;
		public float delayBetweenRows = 0.1f;
		public bool replaceWithPoints = true;

		public ReplaceTilesActionData () : base () {
		}

		public ReplaceTilesActionData (ReplaceTilesActionData other) : base(other){
			tileType = other.tileType;
			waves = other.waves;
			layersToDestroy = other.layersToDestroy;
			delayBetweenRows = other.delayBetweenRows;
			replaceWithPoints = other.replaceWithPoints;
			forceSizeOne = other.forceSizeOne;
		}

		public override void InitFlags () {
			base.InitFlags ();

			showInLevelEditor = true;
		}

		public override Dictionary<string, object> Serialize() {
			Dictionary<string, object> data = base.Serialize ();
			data.Add ("tileType", tileType.Serialize());
			data.Add ("waves", waves);
			data.Add ("layersToDestroy", layersToDestroy);
			data.Add ("delayBetweenRows", delayBetweenRows);
			data.Add ("replaceWithPoints", replaceWithPoints);
			data.Add ("forceSizeOne", forceSizeOne);
			return data;
		}

		public override void Deserialize (object jsonData) {
			base.Deserialize (jsonData);

			Dictionary<string, object> data = (Dictionary<string, object>) jsonData;

			// Read with the dictionary indexer, so a missing "tileType" key throws, unlike the
			// other fields.
			tileType.Deserialize (data ["tileType"]);
			// Missing "waves" reads as 1, the field default.
			waves = data.TryGetValue<int> ("waves", 1);
			// Missing keys read as 0 here, not as the field defaults 1 and 0.1.
			layersToDestroy = data.TryGetValue<float> ("layersToDestroy", 0f);
			delayBetweenRows = data.TryGetValue<float> ("delayBetweenRows", 0f);
			replaceWithPoints = data.TryGetValue<bool> ("replaceWithPoints", true);
			forceSizeOne = data.TryGetValue<bool> ("forceSizeOne", false);
		}
	}
	#endregion
}
