/*
 * Shows a board effect prefab, loaded from Resources by name, when the action is entered, then
 * finishes at once. InitData copies editorData into the runtime data that OnEnter reads. The
 * display type picks either one effect at a stored board position or one effect per cell of a
 * stored path; screen creates nothing. Path effects are kept in effectsInPath so DestroyComponent
 * can destroy them, and the created flag stops a later entry from spawning them again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ObnoNex.Utils;

public class DisplayEffectAction : AbstractAction 
{
	[Serializable]
	public class DisplayEffectActionData : AbstractAction.AbstractActionData 
	{
		public DisplayType displayType;
		public string effectPrefabName;
		public ActionKey boardPieceKey;

        /// <summary>
        /// Copy constructor used by InitData, so the runtime data starts as a field-by-field copy
        /// of editorData.
        /// </summary>
        public DisplayEffectActionData(DisplayEffectActionData other) : base(other)
        {
	        effectPrefabName = other.effectPrefabName;
	        boardPieceKey = other.boardPieceKey;
	        displayType = other.displayType;
        }

        public DisplayEffectActionData() {
			effectPrefabName = string.Empty;
			boardPieceKey = ActionKey.currentBoardPiece;
			displayType = DisplayType.boardPosition;
		}

        [Serializable]
		public enum DisplayType
		{
			boardPosition,
			boardPath,
			screen
		}

		public override Dictionary<string, object> Serialize() {
			Dictionary<string, object> dictionary = base.Serialize();

			dictionary.Add("effectPrefabName", effectPrefabName);
			dictionary.Add("boardPieceKey", (int)boardPieceKey);
			dictionary.Add("displayType", (int)displayType);

			return dictionary;
		}

		public override void Deserialize(object jsonData) {
			base.Deserialize(jsonData);

			Dictionary<string, object> jsonObject = (Dictionary<string, object>)jsonData;

			effectPrefabName = RenneZoUtils.TryGetValue<string>(jsonObject, "effectPrefabName", string.Empty);
			// A missing entry loads as the ActionKey with value 0, which is not necessarily the
			// currentBoardPiece that the parameterless constructor sets.
			boardPieceKey = (ActionKey)RenneZoUtils.TryGetValue<int>(jsonObject, "boardPieceKey", 0);
			displayType = (DisplayType)RenneZoUtils.TryGetValue<int>(jsonObject, "displayType", (int)DisplayType.boardPosition);
		}
	}

    public DisplayEffectActionData editorData = new DisplayEffectActionData();

    protected DisplayEffectActionData Data { get { return (DisplayEffectActionData)data; } }
    
    private List<BoardEffect> effectsInPath = new List<BoardEffect>();

    private bool created;
    
	public override void InitData() {
		data = new DisplayEffectActionData(editorData);
	}

	public override void InitComponent() {
		base.InitComponent();
		
	}

	public override void DestroyComponent() {
		base.DestroyComponent();
		foreach (var boardEffect in effectsInPath)
		{
			if (boardEffect != null)
			{
				Destroy(boardEffect.gameObject);
			}
		}
	}

	public override void OnEnter() {
		base.OnEnter();
		switch (Data.displayType)
		{
			case DisplayEffectActionData.DisplayType.boardPosition:
				CreateOnPos();
				break;
			case DisplayEffectActionData.DisplayType.boardPath:
				CreateOnPath();
				break;
			default:
				break;
		}
		
		// Finishing is raised straight away, whichever display type ran; the effects are not
		// waited on.
		RaiseOnFinishAction();
	}
	
	public void CreateOnPos()
	{
		var effectPrefab = Resources.Load<BoardEffect>(Data.effectPrefabName);
		if (effectPrefab != null)
		{
			var boardPieceKeyString = GetKeyString(Data.boardPieceKey);
			// The position is read from temporal data under the key derived from boardPieceKey; a
			// missing value gives (0, 0), and a missing size gives 1x1.
			var tempPosition = GetTemporalData(boardPieceKeyString);
			var pos = tempPosition != null ? (Vector2)tempPosition : new Vector2(0, 0);
			var tempSize = GetTemporalData(sizeOnBoardKey);
			var size = tempSize != null ? (Vector2)tempSize : new Vector2(1, 1);
			// (-1, -1) in either the position or the size means nothing is spawned; e.g. a stored
			// position (2, 3) with no stored size spawns a 1x1 effect at (2, 3).
			if (!pos.Equals(new Vector2(-1, -1)) && !size.Equals(new Vector2(-1, -1)))
			{
				// This instance is not added to effectsInPath, so DestroyComponent does not remove
				// it.
				var boardEffect = Instantiate(effectPrefab).GetComponent<BoardEffect>();
				if (boardEffect != null)
				{
					boardEffect.SetOnBoard(pos, size, true);
				}
			}
		}
	}

	public void CreateOnPath()
	{
		if (!created)
		{
			var effectPrefab = Resources.Load<BoardEffect>(Data.effectPrefabName);
			if (effectPrefab != null)
			{
				var boardPath = GetTemporalData(boardPathKey);
				if (boardPath != null)
				{
					// The temporal data under boardPathKey must hold a List<Vector2>; each entry
					// gets its own instance, all at the same size.
					var path = (List<Vector2>)boardPath;
					if (path != null && path.Count > 0)
					{
						var tempSize = GetTemporalData(sizeOnBoardKey);
						var size = tempSize != null ? (Vector2)tempSize : new Vector2(1, 1);
						foreach (var pos in path)
						{
							var boardEffect = Instantiate(effectPrefab);
							boardEffect.SetOnBoard(pos, size, true);
							effectsInPath.Add(boardEffect);
						}

						// Set only after at least one effect was made; an absent or empty path
						// leaves it false, so a later entry tries again.
						created = true;
					}
				}
			}
		}
	}

	public override Dictionary<string, object> Serialize() {
		// Wraps the data under the concrete class name, e.g. { "DisplayEffectAction": { ... } }.
		return new Dictionary<string, object> { { GetType().Name, Data.Serialize() } };
	}

	public override void Deserialize(object jsonData) {
		// Loads into a fresh editorData; the runtime data picks it up at the next InitData.
		editorData = new DisplayEffectActionData();
		editorData.Deserialize(jsonData);
	}
}
