/*
 * Moves the character to the board cell stored under the shared board-piece temporal key, along a
 * three-point path that starts at its current position. OnEnter clears the moving flag, and the
 * next OnUpdate reads the new target and chooses one of three outcomes: tween along a path, push
 * the character along -z when the target is the (-1,-1) marker, or finish at once when source and
 * target are the same. Tile-switch input is disabled while the path tween runs and re-enabled when
 * it completes. Finish can fire early once normalizedTime of the straight-line distance is
 * covered, and the finished flag stops it from firing twice.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using System;
using ObnoNex.Utils;

public class MoveCharacterAction : AbstractAction {

	#region Getters
	protected MoveCharacterActionData Data {
		get{
			return (MoveCharacterActionData) data;
		}
	}
	#endregion

	//Variables
	#region Override
	public MoveCharacterActionData editorData = new MoveCharacterActionData();
	#endregion

	private bool moving = true;
	/// <summary>
	/// Both positions start as the (-1,-1) marker, so on the first entry the start is read from the
	/// previous-board-piece key instead.
	/// </summary>
	private Vector2 oldBoardPos = new Vector2(-1f, -1f);
	private Vector2 currentBoardPos = new Vector2(-1f, -1f);

	private bool finished;

	public override void InitData () {
		data = new MoveCharacterActionData (editorData);
	}

	public override void InitComponent () {
		base.InitComponent();
		// Characters move between 2 world layers, so we need to make every child be on the "animator" layer
		this.Character.gameObject.SetLayerRecursively(this.Character.Animator.gameObject.layer);
	}

	public override void DestroyComponent () {
		base.DestroyComponent ();
	}

	public override void OnEnter () {
		base.OnEnter();
		moving = false;
	}

	public override void OnUpdate () {
		base.OnUpdate();
		if (!moving) {
			moving = true;
			// currentBoardPos keeps its value across entries, so the last target becomes the next
			// start.
			oldBoardPos = currentBoardPos;
			currentBoardPos = GetTemporalData<Vector2> (AbstractAction.boardPieceKey, new Vector2(-1f, -1f));
			if(oldBoardPos.Equals(new Vector2(-1f, -1f))){
				oldBoardPos = GetTemporalData<Vector2> (AbstractAction.prevBoardPieceKey, new Vector2(-1f, -1f));
			}
			//check if oldBoardPos and currentBoardPos are the same
			if (!oldBoardPos.Equals(currentBoardPos)) {
				//check that currentBoardPos is valid
				if(!currentBoardPos.Equals(new Vector2(-1f, -1f))){

					// The callback can run before the tween ends when normalizedTime is below 1,
					// so the board check can happen while the character is still moving.
					Move (oldBoardPos, currentBoardPos, ()=>{
						RaiseOnFinishAction ();
						Match3Manager.Instance.logic.TryCheckStableBoard();
					});

				} else {
					Vector3 pos = Character.transform.position;
					// With no valid target the character moves 10 units along -z at moveSpeed, and
					// the action finishes when that tween completes.
					pos.z -= 10f;
					Character.transform.DOMove (pos, Data.moveSpeed).SetSpeedBased ().OnComplete(()=>{
							RaiseOnFinishAction ();
					});
				}
			}else {
				RaiseOnFinishAction();
				Match3Manager.Instance.logic.TryCheckStableBoard();
			}
		}
	}

	public override Dictionary<string, object> Serialize () {
		return new Dictionary<string, object> () {
			{GetType ().Name, Data.Serialize ()}
		};
	}

	public override void Deserialize (object jsonData) {
		editorData = new MoveCharacterActionData ();
		editorData.Deserialize (jsonData);
	}

	void Move(Vector2 fromBoardPos, Vector2 toBoardPos, Action onFinish){
		finished = false;
		Camera charLayerCamera = RenneZoUtils.Instance.GetCameraLayer (Character.transform.gameObject.layer);

		Vector3 toPos = RenneZoUtils.Instance.GetBoardPosition (toBoardPos.y, toBoardPos.x);

		// With no known start, the character is placed at x 95 with the target's y and z, and the
		// start is set equal to the target so the arc height computed below is 0.
		if (fromBoardPos.Equals (new Vector2 (-1f, -1f)) && !toBoardPos.Equals(new Vector2 (-1f, -1f))) {
			fromBoardPos = toBoardPos;
			Character.transform.position = new Vector3 (95f, toPos.y, toPos.z);
		}

		float toDistance = (toPos - Character.transform.position).magnitude;
		// Within 1 unit of the target no tween runs and onFinish is called at once.
		if (toDistance > 1f) {
			// Despite the name, this is a quarter of sizeOnBoard. For size (2,2) the target moves
			// 0.5 right and 0.5 down. Building a Vector2 also sets toPos.z to 0.
			Vector2 halfSize = Character.Animator.sizeOnBoard * 0.25f;
			toPos = new Vector2 (toPos.x + halfSize.x, toPos.y - halfSize.y);
			Vector3 tmp = Match3Manager.Instance.gameCamera.WorldToScreenPoint(toPos);

			// The screen point's depth is set to the distance from the character camera, so
			// ScreenToWorldPoint puts finalPos at that distance in the character layer.
			tmp.z = Vector3.Distance(charLayerCamera.transform.position, toPos);
			Vector3 finalPos = charLayerCamera.ScreenToWorldPoint (tmp);

			Vector3 middlePoint = Vector3.Lerp (Character.transform.position, finalPos, 0.5f);
			if (Data.middlePointHeight > 0) {
				// The arc lifts the midpoint along -z in proportion to the distance in board
				// cells: from (0,0) to (3,4) is 5 cells, so with middlePointHeight 0.4 the lift is
				// 2 units.
				float dist = Vector2.Distance (fromBoardPos, toBoardPos) * Data.middlePointHeight;
				middlePoint.z -= dist;
			}

			float allDist = Vector3.Distance (Character.transform.position, finalPos);

			Match3Manager.Instance.tileSwitchInput.DisableInput (this);

			Vector3[] path = {Character.transform.position, middlePoint, finalPos};
			bool speedBased = Data.moveType == MoveCharacterActionData.MoveType.SpeedBased;
			// When moveType is TimeBased, speedBased is false and moveSpeed is the duration in
			// seconds; the path has three points, Linear segments and resolution 10.
			Character.transform.DOPath (path, Data.moveSpeed, PathType.Linear, PathMode.Full3D, 10).SetSpeedBased (speedBased).OnUpdate (()=>{
				float dist = Vector3.Distance(Character.transform.position, finalPos);
				// alpha is the fraction of the straight-line distance covered. With allDist 8 and
				// 2 units left, alpha is 0.75, so normalizedTime 0.75 fires finish at that point.
				float alpha = 1f - dist / allDist;

				if (alpha >= Data.normalizedTime) {
					if (onFinish != null && !finished) {
						onFinish ();
					}
					finished = true;
				}
			}).OnComplete(()=>{
				// Input is re-enabled only here, even when finish already fired early in OnUpdate.
				Match3Manager.Instance.tileSwitchInput.EnableInput (this);
				if (!finished && onFinish != null) {
					onFinish ();
				}
			});
		} else {
			if (onFinish != null) {
				onFinish ();
			}
		}
	}

	//Nested Classes
	#region NestedClasses
	[System.Serializable]
	public class MoveCharacterActionData : AbstractActionData {
		public enum MoveType {
			TimeBased = 0,
			SpeedBased = 1
		}

		public MoveType moveType = MoveType.SpeedBased;
		public float moveSpeed = 10f;
		public float normalizedTime = 1f;
		public float middlePointHeight = 0f;

		public MoveCharacterActionData (MoveCharacterActionData other) : base(other) {
			moveType = other.moveType;
			moveSpeed = other.moveSpeed;
			normalizedTime = other.normalizedTime;
			middlePointHeight = other.middlePointHeight;
		}

		public MoveCharacterActionData () : base() {
			moveType = MoveType.SpeedBased;
			moveSpeed = 10f;
			normalizedTime = 1f;
			middlePointHeight = 0f;
		}

		public override Dictionary<string, object> Serialize () {
			Dictionary<string, object> data = base.Serialize ();
			data.Add ("moveType", (int) moveType);
			data.Add ("moveSpeed", moveSpeed);
			data.Add ("normalizedTime", normalizedTime);
			data.Add ("middlePointHeight", middlePointHeight);

			return data;
		}

		public override void Deserialize (object jsonData) {
			base.Deserialize (jsonData);

			Dictionary<string, object> data = (Dictionary<string, object>) jsonData;
			// Missing keys read as TimeBased and speed 0, not as the constructor defaults
			// SpeedBased and 10.
			moveType = (MoveType) data.TryGetValue<int> ("moveType", 0);
			moveSpeed = data.TryGetValue<float> ("moveSpeed", 0f);
			normalizedTime = data.TryGetValue<float> ("normalizedTime", 1f);
			middlePointHeight = data.TryGetValue<float> ("middlePointHeight", 0f);
		}
	}
	#endregion
}
