/*
 * Turns the character to face a board piece whose position another action stored as temporal data
 * under the configured key, and finishes the action when the rotation tween ends. OnEnter clears
 * the rotating flag, and OnUpdate keeps calling Rotate until Rotate sets it, so the tween starts
 * on the first update after entering. Rotate maps the piece's position from the board camera's
 * screen space into the character layer camera's world space before it computes the angle. Each
 * failure path logs an error and finishes at once.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using ObnoNex.Utils;

public class LookAtCharacterToBoardPieceAction : AbstractAction {

	protected LookAtCharacterToBoardPieceActionData Data {
		get {
			return (LookAtCharacterToBoardPieceActionData) data;
		}
	}

	//Variables
	#region Override
	public LookAtCharacterToBoardPieceActionData editorData = new LookAtCharacterToBoardPieceActionData();
	#endregion

	/// <summary>
	/// Set true only after a valid piece is found and its tween has started, so later updates in
	/// the same entry do not start a second rotation.
	/// </summary>
	bool rotating = false;
	AbstractBoardPiece piece = null;

	public override void InitData () {
		data = new LookAtCharacterToBoardPieceActionData (editorData);
	}

	public override void OnEnter () {
		base.OnEnter();
		rotating = false;
	}

	public override void OnUpdate () {
		base.OnUpdate();
		if (!rotating) {
			Rotate ();
		}
	}

	public override Dictionary<string, object> Serialize () {
		return new Dictionary<string, object> () {
			{GetType ().Name, Data.Serialize ()}
		};
	}

	public override void Deserialize (object jsonData) {
		editorData = new LookAtCharacterToBoardPieceActionData ();
		editorData.Deserialize (jsonData);

	}

	private void Rotate() {
		string key = GetKeyString (Data.boardPieceKey);
		object boardPosData = GetTemporalData (key);

		if (boardPosData != null) {
			Vector2 boardPos = (Vector2) boardPosData;

			// (-1,-1) is the "no position" marker that these actions share, so it is treated like
			// missing data.
			if (!boardPos.Equals (new Vector2(-1f, -1f))) {
				piece = RenneZoUtils.Instance.GetBoardPiece (boardPos);

				if (piece != null) {
					rotating = true;
					Camera charLayerCamera = RenneZoUtils.Instance.GetCameraLayer(Character.gameObject.layer);
					Camera boardLayerCamera = ElmeNex.Core.Utils.Singleton<Match3Manager>.Instance.gameCamera;

					// The piece lives on the board camera's layer, so its screen point from that
					// camera is projected back through the character's camera to get a target in
					// the character's world.
					Vector3 charPos = boardLayerCamera.WorldToScreenPoint(piece.transform.position);
					// The depth is replaced with the piece's depth in the character camera's local
					// space, so ScreenToWorldPoint returns a point at that distance instead of at
					// the board camera's depth.
					charPos.z = charLayerCamera.transform.InverseTransformPoint((piece.transform.position)).z;
					Vector3 pos2 = charLayerCamera.ScreenToWorldPoint(charPos);

					// Angle of the target from the character, in degrees from the +x axis; a
					// target straight above gives 90 and one straight to the left gives 180.
					float angle = Mathf.Atan2(pos2.y-Character.transform.position.y, pos2.x-Character.transform.position.x)*Mathf.Rad2Deg;
					float xy = -90.0f;

					// The -90 offset turns the character's local +y axis toward the target: with
					// angle 90 the z rotation is 0, and with 180 it is 90.
					Vector3 dir = Quaternion.AngleAxis(angle+xy, Vector3.forward).eulerAngles;

					// SetSpeedBased makes the second argument a rate in degrees per second instead
					// of a duration, so the default speed 10 turns at 100 degrees per second.
					Character.transform.DORotate (dir, Data.speed * 10f).SetSpeedBased ().OnComplete(()=>{
						RaiseOnFinishAction();
					});
				} else {
					Debug.LogError("LookAtCharacterToBoardPieceAction - Can not rotate invalid boardPiece");
					RaiseOnFinishAction();
				}
			}else {
				Debug.LogError("LookAtCharacterToBoardPieceAction - Can not rotate temporal data not valid");

				RaiseOnFinishAction();
			}
		} else {
			Debug.LogError("LookAtCharacterToBoardPieceAction - Can not rotate temporal data is empty");

			RaiseOnFinishAction();
		}
	}

	//Nested Classes
	#region NestedClasses
	[System.Serializable]
	public class LookAtCharacterToBoardPieceActionData : AbstractActionData {
		public AbstractActionData.ActionKey boardPieceKey = AbstractActionData.ActionKey.nextBoardPiece;
		public float speed = 10f;

		public int UpAxis = 2;

		public LookAtCharacterToBoardPieceActionData(LookAtCharacterToBoardPieceActionData other) : base(other) {
			boardPieceKey = other.boardPieceKey;
			speed = other.speed;
			UpAxis = other.UpAxis;
		}

		public LookAtCharacterToBoardPieceActionData () : base() {
		}

		public override Dictionary<string, object> Serialize () {
			Dictionary<string, object> data = base.Serialize ();
			data.Add ("boardPieceKey", (int) boardPieceKey);
			data.Add ("speed", speed);
			data.Add ("UpAxis", UpAxis);

			return data;
		}

		public override void Deserialize (object jsonData) {
			base.Deserialize (jsonData);

			Dictionary<string, object> data = (Dictionary<string, object>) jsonData;
			// A missing "boardPieceKey" reads as enum value 0, not as the nextBoardPiece field
			// default.
			boardPieceKey = (AbstractActionData.ActionKey) data.TryGetValue<int> ("boardPieceKey", 0);
			speed = data.TryGetValue<float> ("speed", 10f);
			UpAxis = data.TryGetValue<int> ("UpAxis", 2);
		}
	}
	#endregion
}
