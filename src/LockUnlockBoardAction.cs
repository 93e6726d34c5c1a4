/*
 * Locks or unlocks a rectangle of board pieces whose origin comes from temporal data and whose
 * size comes from SizeOnBoard, then finishes at once. Locking can mark pieces empty and stop tiles
 * from falling into them. Unlocking passes the same flags to each piece's reset to its cached
 * initial state and can reawaken expandable pieces. When updateRender is set, OnEnter also asks
 * the board renderer to recalculate borders after either path.
 */
using System;
using System.Collections.Generic;
using ObnoNex.Utils;
using ElmeNex.Core.Utils;
using UnityEngine;

public class LockUnlockBoardAction : AbstractAction {

    [Serializable]
    public class LockUnlockBoardActionData : AbstractAction.AbstractActionData 
    {
        public SizeOnBoard size;
        public ActionKey boardPieceKey;
        public bool unlock;
        public bool setAllowFall;
        public bool setEmpty;
        public bool updateRender;

        public LockUnlockBoardActionData(LockUnlockBoardActionData other) : base(other)
        {
            // size is copied into a new SizeOnBoard, so the runtime data does not share it with
            // editorData.
            size = new SizeOnBoard(other.size);
            boardPieceKey = other.boardPieceKey;
            unlock = other.unlock;
            setAllowFall = other.setAllowFall;
            setEmpty = other.setEmpty;
            updateRender = other.updateRender;
        }
        
        public LockUnlockBoardActionData() 
        {
            size = new SizeOnBoard();
            boardPieceKey = ActionKey.currentBoardPiece;
            unlock = false;
            setAllowFall = true;
            setEmpty = false;
            updateRender = true;
        }

        public override Dictionary<string, object> Serialize() {
            Dictionary<string, object> dictionary = base.Serialize();

          
            dictionary.Add("size", size.Serialize());
            dictionary.Add("boardPieceKey", (int)boardPieceKey);
            dictionary.Add("unlock", unlock);
            dictionary.Add("setAllowFall", setAllowFall);
            dictionary.Add("setEmpty", setEmpty);
            dictionary.Add("updateRender", updateRender);

            return dictionary;
        }

        public override void Deserialize(object jsonData) {
            base.Deserialize(jsonData);

            Dictionary<string, object> jsonObject = (Dictionary<string, object>)jsonData;

            boardPieceKey = (ActionKey)RenneZoUtils.TryGetValue<int>(jsonObject, "boardPieceKey", 0);
            unlock = RenneZoUtils.TryGetValue<bool>(jsonObject, "unlock", false);
            // A missing entry loads as false here, while a new instance starts with true.
            setAllowFall = RenneZoUtils.TryGetValue(jsonObject, "setAllowFall", false);
            setEmpty = RenneZoUtils.TryGetValue(jsonObject, "setEmpty", false);
            updateRender = RenneZoUtils.TryGetValue(jsonObject, "updateRender", true);

            size = new SizeOnBoard();
            // Size is handed the whole dictionary and reads the nested "size" entry written by
            // Serialize itself.
            size.Deserialize(jsonData);
        }
    }

    public LockUnlockBoardActionData editorData = new LockUnlockBoardActionData();

    protected LockUnlockBoardActionData Data { get { return (LockUnlockBoardActionData)data; } }

	public override void InitData() {
       data = new LockUnlockBoardActionData(editorData);
    }

    public override void InitComponent()
    {
        base.InitComponent();
        // Gives the runtime size the owning Character before any GetSize call in OnEnter.
        Data.size.SetCharacter(Character);
    }

    public override void DestroyComponent()
    {
        base.DestroyComponent();
    }

    public override void OnEnter()
    {
        base.OnEnter();
        if (Data.unlock)
    	{
	        UnlockBoard();
	    }
        else{
        	LockBoard();
        }

        if (Data.updateRender)
        {
	        // Raised once after all pieces have changed, not once per piece.
	        Match3BoardRenderer.LaunchEventBordersNeedRecalculation();
        }
        RaiseOnFinishAction();
    }
	
    public override Dictionary<string, object> Serialize() {
		return new Dictionary<string, object> { { GetType().Name, Data.Serialize() } };
	}

    public override void Deserialize(object jsonData)
    {
        editorData = new LockUnlockBoardActionData();
        editorData.Deserialize(jsonData);
    }

    void LockBoard()
	{
		// keyForManageData, when set, overrides the key derived from boardPieceKey; UnlockBoard
		// always uses the boardPieceKey key.
		var key = string.IsNullOrEmpty(Data.keyForManageData) ? GetKeyString(Data.boardPieceKey) : Data.keyForManageData;
		// A missing position falls back to (-1, -1).
		Vector2 tempPosition = GetTemporalData(key, new Vector2(-1, -1));
		Vector2 size = Data.size.GetSize();
		
		List<AbstractBoardPiece> boardPieces = Singleton<RenneZoUtils>.Instance.GetBoardPieces(tempPosition, size);

		for (int i = 0; i < boardPieces.Count; i++)
		{
			if (boardPieces[i] != null)
			{
				if (Data.setEmpty)
				{
					((Match3BoardPiece)boardPieces[i]).IsEmpty = true;
				}

				// The flag works inverted on the piece: setAllowFall true turns AllowTileFalling
				// off.
				if (Data.setAllowFall)
				{
					((Match3BoardPiece)boardPieces[i]).AllowTileFalling = false;
				}
			}
		}
	}

	void UnlockBoard()
	{
		var key = GetKeyString(Data.boardPieceKey);
		Vector2 tempPosition = GetTemporalData(key, new Vector2(-1, -1));
		
		Vector2 size = Data.size.GetSize();

		List<AbstractBoardPiece> boardPieces = Singleton<RenneZoUtils>.Instance.GetBoardPieces(tempPosition, size);

		for (int i = 0; i < boardPieces.Count; i++)
		{
			Match3BoardPiece piece = (Match3BoardPiece)boardPieces[i];
			// As in LockBoard, null pieces are skipped.
			if (piece == null)
			{
				continue;
			}
			// setEmpty and setAllowFall are passed as given into the reset.
			piece.ResetToInitialCachedData(Data.setEmpty, false, Data.setAllowFall);

			// Only expandable pieces are reawakened, and only when updateRender is set.
			if (Data.updateRender && boardPieces[i] is ExpandableBoardPiece) {
				//complete render restart
				((ExpandableBoardPiece)boardPieces[i]).AwakeBoardPiece();
			}
		}
	}
}
