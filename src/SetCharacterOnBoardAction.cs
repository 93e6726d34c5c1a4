/*
 * Places a character over a board cell and turns it to face another cell, once the cameras have
 * been resized. The resize event sets a flag and places the character at once. After that, OnEnter
 * and OnUpdate repeat the placement on every call, and each placement raises the finish event. The
 * board position is found in game-camera space and then reprojected through the camera that
 * renders the character's layer, so the character appears over that cell on screen.
 */
using System;
using System.Collections.Generic;
using ObnoNex.Utils;
using UnityEngine;

public class SetCharacterOnBoardAction : AbstractAction
{
	/// <summary>
	/// Stays false until ResizeCamera.OnAllCamerasResized fires, so OnEnter and OnUpdate place
	/// nothing before that event.
	/// </summary>
	private bool boardInit;

	public SetCharacterOnBoardAction.SetCharacterOnBoardActionData editorData = new SetCharacterOnBoardAction.SetCharacterOnBoardActionData();

	protected SetCharacterOnBoardAction.SetCharacterOnBoardActionData Data
	{
		get
		{
			return (SetCharacterOnBoardAction.SetCharacterOnBoardActionData)this.data;
		}
	}

	public override void InitData()
	{
		this.data = new SetCharacterOnBoardAction.SetCharacterOnBoardActionData(this.editorData);
	}

	public override void InitComponent()
	{
		base.InitComponent();
		ResizeCamera.OnAllCamerasResized += this.Match3Logic_OnAllCamerasResized;
	}

	public override void DestroyComponent()
	{
		base.DestroyComponent();
		ResizeCamera.OnAllCamerasResized -= this.Match3Logic_OnAllCamerasResized;
	}

	public override void OnEnter()
	{
		base.OnEnter();
		if (this.boardInit)
		{
			this.SetPositionAndRotation();
		}
	}

	public override void OnUpdate()
	{
		base.OnUpdate();
		if (this.boardInit)
		{
			this.SetPositionAndRotation();
		}
	}

	private void Match3Logic_OnAllCamerasResized()
	{
		this.boardInit = true;
		this.SetPositionAndRotation();
	}

	/// <summary>
	/// Position comes before rotation because the facing angle is measured from the character's new
	/// position.
	/// </summary>
	private void SetPositionAndRotation()
	{
		this.SetPosition();
		this.SetRotation();
		base.RaiseOnFinishAction();
	}

	private void SetPosition()
	{
		// Stored as (col,row). Only the pair (-1,-1) skips placement, so a cell with just one
		// index at -1 is still used.
		Vector2 vector = new Vector2((float)this.Data.col, (float)this.Data.row);
		if (!vector.Equals(new Vector2(-1f, -1f)))
		{
			// The same cell is written as both the current and the previous board piece in
			// temporal data.
			this.SetTemporalData(AbstractAction.boardPieceKey, vector);
			this.SetTemporalData(AbstractAction.prevBoardPieceKey, vector);
			Vector3 vector2 = ElmeNex.Core.Utils.Singleton<RenneZoUtils>.Instance.GetBoardPosition(this.Data.row, this.Data.col);
			// Shifts the point right and down by a quarter of the character's board size: a size
			// of (2,2) moves it by +0.5 in x and -0.5 in y.
			Vector2 b = this.Character.Animator.sizeOnBoard * 0.25f;
			vector2 = new Vector2(vector2.x + b.x, vector2.y - b.y);
			Camera cameraLayer = ElmeNex.Core.Utils.Singleton<RenneZoUtils>.Instance.GetCameraLayer(this.Character.transform.gameObject.layer);
			Vector3 vector3 = ElmeNex.Core.Utils.Singleton<Match3Manager>.Instance.gameCamera.WorldToScreenPoint(vector2);
			// The depth for the layer camera is its distance to the board point.
			// ScreenToWorldPoint then puts the character on the screen spot where the game camera
			// shows that point.
			vector3.z = Vector3.Distance(cameraLayer.transform.position, vector2);
			Vector3 position = cameraLayer.ScreenToWorldPoint(vector3);
			this.Character.transform.position = position;
		}
	}

	private void SetRotation()
	{
		// The turn is skipped if either look-at index is -1.
		if (this.Data.lookAtCol != -1 && this.Data.lookAtRow != -1)
		{
			Vector2 vector = new Vector2((float)this.Data.lookAtRow, (float)this.Data.lookAtCol);
			Vector3 boardPosition = ElmeNex.Core.Utils.Singleton<RenneZoUtils>.Instance.GetBoardPosition(vector.x, vector.y);
			Camera cameraLayer = ElmeNex.Core.Utils.Singleton<RenneZoUtils>.Instance.GetCameraLayer(this.Character.gameObject.layer);
			Camera gameCamera = ElmeNex.Core.Utils.Singleton<Match3Manager>.Instance.gameCamera;
			Vector3 vector2 = gameCamera.WorldToScreenPoint(boardPosition);
			// Uses the target's local z in the layer camera as depth, so the target is reprojected
			// into the same space as the character before the angle is taken.
			vector2.z = cameraLayer.transform.InverseTransformPoint(boardPosition).z;
			Vector3 vector3 = cameraLayer.ScreenToWorldPoint(vector2);
			// Gives the angle in degrees (57.29578 is 180/π) of the vector from the character to
			// the target, measured from +x. Adding -90 turns the local +y axis toward the target:
			// a target straight to the right gives 0 - 90 = -90 degrees about z.
			float num = Mathf.Atan2(vector3.y - this.Character.transform.position.y, vector3.x - this.Character.transform.position.x) * 57.29578f;
			float num2 = -90f;
			Vector3 eulerAngles = Quaternion.AngleAxis(num + num2, Vector3.forward).eulerAngles;
			this.Character.transform.rotation = Quaternion.Euler(eulerAngles);
		}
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
		this.editorData = new SetCharacterOnBoardAction.SetCharacterOnBoardActionData();
		this.editorData.Deserialize(jsonData);
	}

	[Serializable]
	public class SetCharacterOnBoardActionData : AbstractAction.AbstractActionData
	{
		public int col = -1;

		public int row = -1;

		public int lookAtCol = -1;

		public int lookAtRow = -1;

		public SetCharacterOnBoardActionData(SetCharacterOnBoardAction.SetCharacterOnBoardActionData other) : base(other)
		{
			this.col = other.col;
			this.row = other.row;
			this.lookAtCol = other.lookAtCol;
			this.lookAtRow = other.lookAtRow;
		}

		public SetCharacterOnBoardActionData() : base()
		{
		}

		public override void InitFlags()
		{
			base.InitFlags();
			this.showInLevelEditor = true;
		}

		public override Dictionary<string, object> Serialize()
		{
			Dictionary<string, object> dictionary = base.Serialize();
			// Column and row are written under the keys x and y, which Deserialize reads back; any
			// missing key defaults to -1.
			dictionary.Add("x", this.col);
			dictionary.Add("y", this.row);
			dictionary.Add("lookAtCol", this.lookAtCol);
			dictionary.Add("lookAtRow", this.lookAtRow);
			return dictionary;
		}

		public override void Deserialize(object jsonData)
		{
			base.Deserialize(jsonData);
			Dictionary<string, object> jsonDictionary = (Dictionary<string, object>)jsonData;
			this.col = RenneZoUtils.TryGetValue<int>(jsonDictionary, "x", -1);
			this.row = RenneZoUtils.TryGetValue<int>(jsonDictionary, "y", -1);
			this.lookAtCol = RenneZoUtils.TryGetValue<int>(jsonDictionary, "lookAtCol", -1);
			this.lookAtRow = RenneZoUtils.TryGetValue<int>(jsonDictionary, "lookAtRow", -1);
		}
	}
}
